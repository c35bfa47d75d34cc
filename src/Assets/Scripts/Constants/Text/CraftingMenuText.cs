namespace Assets.Scripts.Constants.Text {

  /// <summary>
  /// Text that appears during the crafting menu.
  /// </summary>
  public sealed class CraftingMenuText {
    #region Crafting Menu Text
    /// <summary>
    /// The empty equipment slot label.
    /// </summary>
    public const string EmptyEquipmentSlotLabel = "None";
    /// <summary>
    /// The tier 1 label.
    /// </summary>
    public const string Tier1Label = "l";
    /// <summary>
    /// The tier 2 label.
    /// </summary>
    public const string Tier2Label = "ll";
    /// <summary>
    /// The tier 3 label.
    /// </summary>
    public const string Tier3Label = "lll";
    /// <summary>
    /// The tier 4 label.
    /// </summary>
    public const string Tier4Label = "lV";
    /// <summary>
    /// The tier 5 label.
    /// </summary>
    public const string Tier5Label = "V";
    /// <summary>
    /// The tier 6 label.
    /// </summary>
    public const string Tier6Label = "Vl";

    /// <summary>
    /// The crafting in progress message.
    /// </summary>
    public const string CraftingInProgressMessage = "Crafting...";

    /// <summary>
    /// The enchanting in progress message.
    /// </summary>
    public const string EnchantingInProgressMessage = "Enchanting...";

    /// <summary>
    /// The quantity label.
    /// </summary>
    public const string QuantityLabel = "Quantity:";

    /// <summary>
    /// The apply enchantment confirmation.
    /// </summary>
    public const string ApplyEnchantmentConfirmation = "Enchant with {0}?";
    /// <summary>
    /// The craft item confirmation message.
    /// </summary>
    public const string CraftItemConfirmation = "Craft {0}?";
    #endregion
  }
}
