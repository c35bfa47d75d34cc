namespace Assets.Scripts.Events
{
    /// <summary>
    /// The direction of the Pan Screen event command, as RPG Maker 2003 numbers it.
    /// </summary>
    public enum PanDirection
    {
        PanUp = 0,
        PanRight = 1,
        PanDown = 2,
        PanLeft = 3
    }
}
