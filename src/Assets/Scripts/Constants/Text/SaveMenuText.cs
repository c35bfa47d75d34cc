namespace Assets.Scripts.Constants.Text {

  /// <summary>
  /// Text that appears during the save screen.
  /// </summary>
  public sealed class SaveMenuText {
    #region Constants
    /// <summary>
    /// The elasped time label.
    /// </summary>
    public const string ElaspedTimeLabel = "Elapsed: {0}";
    /// <summary>
    /// The save file label.
    /// </summary>
    public const string SaveFileLabel = "Save";
    /// <summary>
    /// The autosave file label.
    /// </summary>
    public const string AutosaveFileLabel = "Autosave";
    /// <summary>
    /// The story chapter label.
    /// </summary>
    public const string StoryChapterLabel = "Chapter {0}";
    /// <summary>
    /// The unknown area name.
    /// </summary>
    public const string UnknownAreaName = "Area: Unknown";
    #endregion
  }
}
