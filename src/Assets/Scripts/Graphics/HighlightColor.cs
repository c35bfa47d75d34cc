namespace Assets.Scripts.Graphics
{
    /// <summary>
    /// The highlight colours the settings offer, by their index in GameFont's highlight colour table.
    /// </summary>
    public enum HighlightColor
    {
        Blue = 0,
        Green = 1,
        Red = 2,
        Purple = 3
    }
}
