namespace Assets.Scripts.Constants.Text {
  /// <summary>
  /// Text that appears during the skill screen.
  /// </summary>
  public sealed class SkillMenuText {
    #region Constants
    /// <summary>
    /// The upgrade instructions.
    /// </summary>
    public const string UpgradeInstructions = "Select an upgrade or augmentation to purchase.";
    /// <summary>
    /// The upgrade label.
    /// </summary>
    public const string UpgradeLabel = "Upgrade:";
    /// <summary>
    /// The cannot be upgraded.
    /// </summary>
    public const string CannotBeUpgraded = "Cannot be upgraded.";
    /// <summary>
    /// The cost label.
    /// </summary>
    public const string CostLabel = "Cost:";
    /// <summary>
    /// The purchased label.
    /// </summary>
    public const string PurchasedLabel = "Purchased";
    /// <summary>
    /// The skill augmentation 1 label.
    /// </summary>
    public const string SkillAugmentation1Label = "Option 1:";
    /// <summary>
    /// The skill augmentation 2 label.
    /// </summary>
    public const string SkillAugmentation2Label = "Option 2:";
    /// <summary>
    /// The class label.
    /// </summary>
    public const string ClassLabel = "Class:";
    /// <summary>
    /// The level label.
    /// </summary>
    public const string LevelLabel = "Level:";
    /// <summary>
    /// The skill upgraded label.
    /// </summary>
    public const string SkillUpgradedLabel = "Upgraded";
    /// <summary>
    /// The potency label.
    /// </summary>
    public const string PotencyLabel = "Potency:";
    /// <summary>
    /// The augmentation label.
    /// </summary>
    public const string AugmentationLabel = "Augmentation:";
    /// <summary>
    /// The MP cost label.
    /// </summary>
    public const string MpCostLabel = "MP Cost:";
    /// <summary>
    /// The target label.
    /// </summary>
    public const string TargetLabel = "Target:";
    /// <summary>
    /// The upgrade unavailable label.
    /// </summary>
    public const string UpgradeUnavailableLabel = "Locked";
    /// <summary>
    /// The learned skill notification.
    /// </summary>
    public const string LearnedSkillNotification = "Learned Skill:  {0}";
    /// <summary>
    /// The skill enhanced notification.
    /// </summary>
    public const string SkillEnhancedNotification = "Skill Enhanced:  {0}";
		#endregion
  }
}
