namespace Assets.Scripts.Constants.Text {

  /// <summary>
  /// The in-game button tooltip text constants.
  /// </summary>
  public sealed class ButtonTooltipText {
    #region Constants
    /// <summary>
    /// The no.
    /// </summary>
    public const string No = "No";
    /// <summary>
    /// The cancel.
    /// </summary>
    public const string Cancel = "Cancel";
    /// <summary>
    /// The back.
    /// </summary>
    public const string Back = "Back";
    /// <summary>
    /// The yes.
    /// </summary>
    public const string Yes = "Yes";
    /// <summary>
    /// The purchase.
    /// </summary>
    public const string Purchase = "Purchase";
    /// <summary>
    /// The hold to purchase.
    /// </summary>
    public const string HoldToPurchase = "Hold to Purchase";
    /// <summary>
    /// The hold to craft.
    /// </summary>
    public const string HoldToCraft = "Hold to Craft";
    /// <summary>
    /// The purchase item.
    /// </summary>
    public const string PurchaseItem = "Purchase Item";
    /// <summary>
    /// The sell item.
    /// </summary>
    public const string SellItem = "Sell Item";
    /// <summary>
    /// The confirm.
    /// </summary>
    public const string Confirm = "Confirm";
    /// <summary>
    /// The upgrade.
    /// </summary>
    public const string Upgrade = "Upgrade";
    /// <summary>
    /// The craft item.
    /// </summary>
    public const string CraftItem = "Craft Item";
    /// <summary>
    /// The select playthrough.
    /// </summary>
    public const string SelectPlaythrough = "Select Playthrough";
    /// <summary>
    /// The load game.
    /// </summary>
    public const string LoadGame = "Load Game";
    /// <summary>
    /// The save game.
    /// </summary>
    public const string SaveGame = "Save Game";
    /// <summary>
    /// The open menu.
    /// </summary>
    public const string OpenMenu = "Open Menu";
    /// <summary>
    /// The select vampire prophecy painting.
    /// </summary>
    public const string SelectVampireProphecyPainting = "Select Painting";
    /// <summary>
    /// The previous.
    /// </summary>
    public const string Previous = "Previous";
    /// <summary>
    /// The next.
    /// </summary>
    public const string Next = "Next";
    /// <summary>
    /// The previous category.
    /// </summary>
    public const string PreviousCategory = "Previous Category";
    /// <summary>
    /// The next category.
    /// </summary>
    public const string NextCategory = "Next Category";
    /// <summary>
    /// The select.
    /// </summary>
    public const string Select = "Select";
    /// <summary>
    /// The continue.
    /// </summary>
    public const string Continue = "Continue";
    /// <summary>
    /// The view options.
    /// </summary>
    public const string ViewOptions = "View Options";
    /// <summary>
    /// The view crafting materials.
    /// </summary>
    public const string ViewCraftingMaterials = "View Your Materials";
    /// <summary>
    /// The browse items.
    /// </summary>
    public const string BrowseItems = "Browse Items";
    /// <summary>
    /// The more information.
    /// </summary>
    public const string MoreInformation = "More Info";
    /// <summary>
    /// The more information 2.
    /// </summary>
    public const string MoreInformation2 = "More";
    /// <summary>
    /// The less information.
    /// </summary>
    public const string LessInformation = "Less";
    #endregion
  }
}
