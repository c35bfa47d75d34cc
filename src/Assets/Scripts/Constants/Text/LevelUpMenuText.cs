namespace Assets.Scripts.Constants.Text {

  /// <summary>
  /// Text that appears during the level up screen.
  /// </summary>
  public sealed class LevelUpMenuText {
    #region Level Up Text Constants
    /// <summary>
    /// The level up header.
    /// </summary>
    public const string LevelUpHeader = "LEVEL UP!";
    /// <summary>
    /// The new skill label.
    /// </summary>
    public const string NewSkillHeaderLabel = "Learned Skill:";
    /// <summary>
    /// The remaining points label.
    /// </summary>
    public const string RemainingPointsLabel = "Allocations Remaining: {0}";
    /// <summary>
    /// The level label.
    /// </summary>
    public const string LevelLabel = "Level: {0}";

    /// <summary>
    /// The power per point info.
    /// </summary>
    public const string PowerPerPointInfo = "+1 physical damage, +1 magical damage";
    /// <summary>
    /// The defense per point info.
    /// </summary>
    public const string DefensePerPointInfo = "+1 HP, +0.5 physical defense, +0.5 magical defense";
    /// <summary>
    /// The agility per point info.
    /// </summary>
    public const string AgilityPerPointInfo = "+0.5 speed, +0.3% critical hit chance, +0.1% dodge chance";
    /// <summary>
    /// The wisdom per point info.
    /// </summary>
    public const string WisdomPerPointInfo = "+0.5 MP, +0.1 MP regen, +1% critical damage";
    /// <summary>
    /// The wisdom berserker per point info.
    /// </summary>
    public const string WisdomBerserkerPerPointInfo = "+0.1 rage regen, +1% critical damage";
    #endregion
  }
}
