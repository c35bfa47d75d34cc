namespace Assets.Scripts.Battle
{
    /// <summary>
    /// How a floating battle text moves before it fades.
    /// </summary>
    public enum FloatingTextAnimation
    {
        Bounce,
        Rise,
        Sink,
        Static,
        StaticWithFade
    }
}
