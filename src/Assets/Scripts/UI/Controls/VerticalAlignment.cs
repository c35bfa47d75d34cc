/*
 * Two vertical alignments, top or bottom, with no middle value.
 */
namespace Assets.Scripts.UI.Controls
{
    public enum VerticalAlignment
    {
        Top,
        Bottom
    }
}
