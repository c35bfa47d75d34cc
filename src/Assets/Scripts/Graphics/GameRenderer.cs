namespace Assets.Scripts.Graphics
{
    /// <summary>
    /// Sorting orders shared by the screens.
    /// </summary>
    public static class GameRenderer
    {
        /// <summary>
        /// The base sorting order of a full-screen menu's contents (its save file list sits at 255 above it, as in SaveMenu).
        /// </summary>
        public const int GenericMenuZOrder = 32256;
    }
}
