namespace Assets.Scripts.Graphics
{
    /// <summary>
    /// The screen shapes the camera is fitted to; Automatic lets ForceAspectRatio pick the closest one.
    /// Narrow is the narrowest of them.
    /// </summary>
    public enum AspectRatio
    {
        Automatic = 0,
        Ratio16x9 = 1,
        Ratio16x10 = 2,
        Ratio4x3 = 3,
        Narrow = Ratio4x3
    }
}
