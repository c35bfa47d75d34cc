using System;
namespace Assets.Scripts.Data.Gathering {
  /// <summary>
  /// Represents a gathering node the player has collected.
  /// </summary>
  [Serializable]
  public class PickedGatheringNode {
    #region Fields
    /// <summary>
    /// The map identifier.
    /// </summary>
    public int MapId;
    /// <summary>
    /// The event identifier.
    /// </summary>
    public int EventId;
    /// <summary>
    /// The gathering node identifier.
    /// </summary>
		public int GatheringNodeId;
    /// <summary>
    /// This should only be true in rare situations where the player collected some
    /// materials from an item, but not enough to fully pick it up.  We should restore
    /// the half picked item and switch it back to the gathering map cell.
    /// </summary>
    public bool HalfPicked;
    #endregion
  }
}
