namespace Assets.Scripts.UI.Controls
{
    /// <summary>
    /// The look of a menu tab, by the menu it belongs to.
    /// </summary>
    public enum MenuTabStyle
    {
        Item,
        Crafting,
        Shop
    }
}
