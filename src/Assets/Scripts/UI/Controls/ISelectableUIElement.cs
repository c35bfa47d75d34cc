namespace Assets.Scripts.UI.Controls
{
    /// <summary>
    /// A control the player moves the selection onto (Active) and works with the buttons.
    /// </summary>
    public interface ISelectableUIElement : IUIElement
    {
    }
}
