namespace Assets.Scripts
{
    /// <summary>
    /// Where a battler's floating texts stand against their anchor point (saved as numbers in the enemy data).
    /// </summary>
    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }
}
