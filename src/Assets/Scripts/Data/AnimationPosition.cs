namespace Assets.Scripts.Data
{
    /// <summary>
    /// Which part of its target a per-target animation is centred on, as RPG Maker 2003 numbers it in the animation data.
    /// </summary>
    public enum AnimationPosition
    {
        Top = 0,
        Head = Top,
        Center = 1,
        Feet = 2
    }
}
