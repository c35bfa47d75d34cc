/*
 * Three horizontal alignments: left, right, or both sides at once.
 */
namespace Assets.Scripts.UI.Controls
{
    public enum HorizontalAlignment
    {
        Left,
        Right,
        Both
    }
}
