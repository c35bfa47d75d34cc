namespace Assets.Scripts.Constants.Text {
  /// <summary>
  /// Text that appears in the item screen.
  /// </summary>
	public sealed class ItemMenuText {
    #region Item Category Tab Labels
    /// <summary>
    /// The tab label all items.
    /// </summary>
    public const string TabLabel_AllItems = "All Items";
    /// <summary>
    /// The tab label potions.
    /// </summary>
    public const string TabLabel_Potions = "Potions";
    /// <summary>
    /// The name of the tab label quest items.
    /// </summary>
    public const string TabLabel_QuestItems = "Quest Items";
    /// <summary>
    /// The tab label equipment.
    /// </summary>
    public const string TabLabel_CraftingMaterials = "Crafting Materials";
    /// <summary>
    /// The tab label legendary gems.
    /// </summary>
    public const string TabLabel_EnchantingMaterials = "Enchanting Materials";
    /// <summary>
    /// The tab label relics.
    /// </summary>
    public const string TabLabel_Relics = "Relics";
    /// <summary>
    /// The tab label treasure.
    /// </summary>
    public const string TabLabel_Treasure = "Treasure";
    /// <summary>
    /// The name of the abbreviated tab label all items.
    /// </summary>
    public const string TabLabel_Abbreviated_AllItems = "All";
    /// <summary>
    /// The abbreviated quest items label.
    /// </summary>
    public const string TabLabel_Abbreviated_QuestItems = "Quest";
    /// <summary>
    /// The name of the abbreviated tab label crafting materials.
    /// </summary>
    public const string TabLabel_Abbreviated_CraftingMaterials = "Crafting";
    /// <summary>
    /// The name of the abbreviated tab label enchanting materials.
    /// </summary>
    public const string TabLabel_Abbreviated_EnchantingMaterials = "Enchanting";
    #endregion

    #region Tier Labels
    /// <summary>
    /// The tier 1 label.
    /// </summary>
    public const string Tier1Label = "Tier l";
    /// <summary>
    /// The tier 2 label.
    /// </summary>
    public const string Tier2Label = "Tier ll";
    /// <summary>
    /// The tier 3 label.
    /// </summary>
    public const string Tier3Label = "Tier lll";
    /// <summary>
    /// The tier 4 label.
    /// </summary>
    public const string Tier4Label = "Tier lV";
    /// <summary>
    /// The tier 5 label.
    /// </summary>
    public const string Tier5Label = "Tier V";
    /// <summary>
    /// The tier 6 label.
    /// </summary>
    public const string Tier6Label = "Tier Vl";
    #endregion
  }
}
