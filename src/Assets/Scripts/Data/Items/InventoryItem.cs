using System;

namespace Assets.Scripts.Data.Items {

  /// <summary>
  /// Represents the items the player is carrying.
  /// </summary>
	[Serializable]
	public class InventoryItem {
    #region Fields
    /// <summary>
    /// The item identifier.
    /// </summary>
    public int ItemId;
    /// <summary>
    /// The quantity.
    /// </summary>
    public int Quantity;
  	#endregion
	}
}
