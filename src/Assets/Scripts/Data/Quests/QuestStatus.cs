using System;

namespace Assets.Scripts.Data.Quests {

  /// <summary>
  /// Provides information about the current status of a quest.
  /// </summary>
	[Serializable]
	public class QuestStatus {
    #region Fields
    /// <summary>
    /// Equals the current part number of the quest.  We don't need to
    /// keep any other data about it; all other required data may be
    /// gathered from the quest data container.
    /// </summary>
    public int QuestId;
		/// <summary>
		/// The part number.
		/// </summary>
		public int PartNumber;
    /// <summary>
    /// Whether the quest is complete or not.
    /// </summary>
    public bool Completed;
    #endregion

    #region Methods
    /// <summary>
    /// Mark advancement along a quest's path.  If the quest has more parts, the
    /// part number for this status will be incremented.  Otherwise, the quest
    /// status will be marked as completed.
    /// </summary>
    /// <param name="quest">Quest.</param>
    public bool CompletePart(Quest quest) {
      // A quest that is already completed is left unchanged and the call reports false. A true
      // result always means this status changed, either by advancing a part or by completing.
      if (this.Completed) {
        return false;
      }
      // This treats PartNumber as a zero-based index into QuestParts and advances only while a
      // next part exists. With 3 parts, PartNumber 1 moves to 2; at 2, 3 > 3 fails and the quest
      // completes. A quest with no parts completes on the first call, and a null quest throws.
      if (quest.QuestParts.Length > this.PartNumber+1) {
        this.PartNumber++;
      }
      else {
        // PartNumber is not incremented here, so it stays on the last part's index after
        // completion.
        this.Completed = true;
      }
      return true;
    }
    #endregion
	}
}
