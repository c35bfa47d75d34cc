namespace Assets.Scripts.Constants.Text {

  /// <summary>
  /// Text that appears during the quest screen.
  /// </summary>
  public sealed class QuestMenuText {
    #region Constants
    /// <summary>
    /// The quest name label.
    /// </summary>
    public const string QuestNameLabel = "Quest:";
    /// <summary>
    /// The quest location label.
    /// </summary>
    public const string QuestLocationLabel = "Location:";
    /// <summary>
    /// The quest npc name label.
    /// </summary>
    public const string QuestNpcNameLabel = "QuestNpcNameLabel";
    /// <summary>
    /// The quest status label.
    /// </summary>
    public const string QuestStatusLabel = "Status:";
    /// <summary>
    /// The quest status active.
    /// </summary>
    public const string QuestStatusActive = "Active";
    /// <summary>
    /// The quest status completed.
    /// </summary>
    public const string QuestStatusCompleted = "Completed";
    /// <summary>
    /// The required items list header.
    /// </summary>
    public const string RequiredItemsListHeader = "Required Items";
    #endregion
  }
}
