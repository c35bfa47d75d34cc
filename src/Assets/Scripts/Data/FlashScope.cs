namespace Assets.Scripts.Data
{
    /// <summary>
    /// What an animation frame's flash colours, as RPG Maker 2003 numbers it in the animation data.
    /// </summary>
    public enum FlashScope
    {
        None = 0,
        Target = 1,
        Screen = 2
    }
}
