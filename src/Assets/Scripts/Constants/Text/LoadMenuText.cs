namespace Assets.Scripts.Constants.Text {

  /// <summary>
  /// Text that appears during the load menu.
  /// </summary>
  public sealed class LoadMenuText {
    #region Load Menu Text
    /// <summary>
    /// The delete playthrough confirmation.
    /// </summary>
    public const string DeletePlaythroughConfirmation1 = "Delete the selected playthrough?";
    /// <summary>
    /// The delete playthrough confirmation 2.
    /// </summary>
    public const string DeletePlaythroughConfirmation2 = "Are you sure?  This cannot be undone!";
    /// <summary>
    /// The delete playthrough confirmation 3.
    /// </summary>
    public const string DeletePlaythroughConfirmation3 = "You are absolutely sure?";
    /// <summary>
    /// The delete label.
    /// </summary>
    public const string DeleteLabel = "Delete";
    /// <summary>
    /// The playthrough label.
    /// </summary>
    public const string PlaythroughLabel = "Playthrough {0}";
    /// <summary>
    /// The date format for save file timestamps.
    /// </summary>
    public const string DateFormatForSaveFileTimestamps = "Date Format for Save File Timestamps";
    #endregion
  }
}
