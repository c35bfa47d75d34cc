namespace Assets.Scripts.Constants.Text {
  /// <summary>
  /// Text that displays in the shop menu.
  /// </summary>
	public sealed class ShopMenuText {
    #region Constants
    /// <summary>
    /// The buy heading.
    /// </summary>
    public const string BuyHeader = "Buy";
    /// <summary>
    /// The sell heading.
    /// </summary>
    public const string SellHeader = "Sell";
    /// <summary>
    /// The buyback header.
    /// </summary>
    public const string BuybackHeader = "Buyback";
    /// <summary>
    /// The coins label.
    /// </summary>
    public const string CoinsLabel = "Coins:";
    /// <summary>
    /// The quantity in stock label.
    /// </summary>
    public const string QuantityInStockLabel = "Stock";
    /// <summary>
    /// The quantity in inventory label.
    /// </summary>
    public const string QuantityInInventoryLabel = "Held";
    /// <summary>
    /// The price per item label.
    /// </summary>
    public const string PricePerItemLabel = "Price";
    /// <summary>
    /// The all items category label.
    /// </summary>
    public const string AllItemsCategoryLabel = "All Items";
    /// <summary>
    /// The quantity label.
    /// </summary>
    public const string QuantityLabel = "Quantity:";
    /// <summary>
    /// The total price label.
    /// </summary>
    public const string TotalPriceLabel = "Total:";
    /// <summary>
    /// The quantity held label.
    /// </summary>
    public const string QuantityHeldLabel = "Held:";
    /// <summary>
    /// The no items in inventory.
    /// </summary>
    public const string NoItemsInInventory = "No Items";
    #endregion
  }
}
