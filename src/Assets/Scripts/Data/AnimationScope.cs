namespace Assets.Scripts.Data
{
    /// <summary>
    /// Where an animation plays, as RPG Maker 2003 numbers it in the animation data.
    /// </summary>
    public enum AnimationScope
    {
        Target = 0,
        Screen = 1
    }
}
