namespace Assets.Scripts.UI.Windows
{
    /// <summary>
    /// How a window's corner is drawn: jewelled, plain, or joined to a neighbouring window across or down.
    /// </summary>
    public enum WindowCorner
    {
        /// <summary>
        /// Every Window corner defaults to Bejeweled.
        /// </summary>
        Bejeweled,
        Plain,
        HorizontalJoint,
        VerticalJoint
    }
}
