namespace Assets.Scripts.Enums
{
    /// <summary>
    /// Sorting orders of the screen's layers; System draws over everything else.
    /// </summary>
    public enum RenderPriority
    {
        System = 32700
    }
}
