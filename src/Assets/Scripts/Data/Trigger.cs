namespace Assets.Scripts.Data
{
    /// <summary>
    /// RPG Maker 2003's event triggers; None is its common events' "call" trigger.
    /// </summary>
    public enum Trigger
    {
        ActionButton = 0,
        PlayerTouch = 1,
        EventTouch = 2,
        Autorun = 3,
        ParallelProcess = 4,
        None = 5
    }
}
