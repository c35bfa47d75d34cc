namespace Assets.Scripts.Data
{
    /// <summary>
    /// RPG Maker 2003's event page movement types.
    /// </summary>
    public enum MoveType
    {
        Stationary = 0,
        FixedSpot = Stationary,
        Random = 1,
        Vertical = 2,
        Horizontal = 3,
        ApproachPlayer = 4,
        AwayFromPlayer = 5,
        Custom = 6
    }
}
