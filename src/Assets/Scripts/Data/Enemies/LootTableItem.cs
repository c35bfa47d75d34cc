using System;

namespace Assets.Scripts.Data.Enemies {
  /// <summary>
  /// Represents data that defines an item that may drop from an enemy.
  /// </summary>
	[Serializable]
	public class LootTableItem {
    #region Fields
    /// <summary>
    /// The item identifier.
    /// </summary>
		public int ItemId;
    /// <summary>
    /// The minimum amount dropped.
    /// </summary>
    public int MinAmount;
    /// <summary>
    /// The maximum amount dropped.
    /// </summary>
    public int MaxAmount;
    /// <summary>
    /// Chance to drop on a 0-100 scale.
    /// </summary>
    public int DropRate;
    #endregion
  }
}
