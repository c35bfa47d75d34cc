namespace Assets.Scripts.Constants.Text {

  /// <summary>
  /// Text that appears during the new game screen.
  /// </summary>
  public sealed class NewGameText {
    #region Constants
    /// <summary>
    /// The instructions.
    /// </summary>
    public const string Instructions = "Select a difficulty:";
    /// <summary>
    /// The difficulty mode story.
    /// </summary>
    public const string DifficultyModeStory = "Story";
    /// <summary>
    /// The difficulty mode normal.
    /// </summary>
    public const string DifficultyModeNormal = "Normal";
    /// <summary>
    /// The difficulty mode hard.
    /// </summary>
    public const string DifficultyModeHard = "Hard";
    /// <summary>
    /// The difficulty mode expert.
    /// </summary>
    public const string DifficultyModeExpert = "Expert";
    #endregion
  }
}
