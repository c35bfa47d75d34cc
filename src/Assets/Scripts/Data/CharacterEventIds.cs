namespace Assets.Scripts.Data
{
    /// <summary>
    /// RPG Maker 2003's character ids above the map's events.
    /// </summary>
    public enum CharacterEventIds
    {
        Player = 10001,
        Boat = 10002,
        Ship = 10003,
        Airship = 10004,
        ThisEvent = 10005
    }
}
