namespace Assets.Scripts.Data
{
    /// <summary>
    /// RPG Maker 2003's directions; also its move route codes 0-7.
    /// </summary>
    public enum Direction
    {
        Up = 0,
        Right = 1,
        Down = 2,
        Left = 3,
        UpRight = 4,
        DownRight = 5,
        DownLeft = 6,
        UpLeft = 7
    }
}
