/*
 * Credits alignment; None is first, so it is the default value.
 */
namespace Assets.Scripts.UI.ViewModels.Credits
{
    public enum CreditsAlignment
    {
        None,
        UpperLeft,
        BottomRight
    }
}
