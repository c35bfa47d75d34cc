namespace Assets.Scripts.Constants.Text {

  /// <summary>
  /// Text that appears during the battle and results screen.
  /// </summary>
  public sealed class BattleText {
    #region Target Scope Labels
    /// <summary>
    /// The target scope one ally.
    /// </summary>
    public const string TargetScopeOneAlly = "Ally";
    /// <summary>
    /// The target scope all allies.
    /// </summary>
    public const string TargetScopeAllAllies = "All Players";
    /// <summary>
    /// The target scope one enemy.
    /// </summary>
    public const string TargetScopeOneEnemy = "Enemy";
    /// <summary>
    /// The target scope all enemies.
    /// </summary>
    public const string TargetScopeAllEnemies = "All Enemies";
    /// <summary>
    /// The target scope everyone.
    /// </summary>
    public const string TargetScopeEveryone = "Everyone";
    /// <summary>
    /// The no targets available for skill.
    /// </summary>
    public const string NoTargetsAvailableForSkill = "That will affect no one!";
    /// <summary>
    /// The failed to escape.
    /// </summary>
    public const string FailedToEscape = "Failed to escape!";
    #endregion

    #region Player Turn Options
    /// <summary>
    /// The player turn option attack.
    /// </summary>
    public const string PlayerTurnOptionAttack = "Attack";
    /// <summary>
    /// The player turn option skills.
    /// </summary>
    public const string PlayerTurnOptionSkills = "Skills";
    /// <summary>
    /// The player turn option items.
    /// </summary>
    public const string PlayerTurnOptionItems = "Items";
    /// <summary>
    /// The player turn option defend.
    /// </summary>
    public const string PlayerTurnOptionDefend = "Defend";
    /// <summary>
    /// The player turn option escape.
    /// </summary>
    public const string PlayerTurnOptionEscape = "Escape";
    /// <summary>
    /// The player turn option wait.
    /// </summary>
    public const string PlayerTurnOptionWait = "Wait";
    /// <summary>
    /// The status.
    /// </summary>
    public const string PlayerTurnOptionStatus = "Status";
    /// <summary>
    /// The story mode.
    /// </summary>
    public const string PlayerTurnOptionStoryMode = "Story Mode";
    #endregion

    #region Player Turn Prompts
    /// <summary>
    /// The damage type unaspected.
    /// </summary>
    public const string DamageTypeUnaspected = "Unaspected";
    /// <summary>
    /// The damage type physical.
    /// </summary>
    public const string DamageTypePhysical = "Physical";
    /// <summary>
    /// The damage type magical.
    /// </summary>
    public const string DamageTypeMagical = "Magic";
    #endregion

    #region Battle Event Feedback
    /// <summary>
    /// The blocked.
    /// </summary>
    public const string Blocked = "Blocked";
    /// <summary>
    /// The dodge.
    /// </summary>
    public const string Dodge = "Dodge";
    /// <summary>
    /// The resisted.
    /// </summary>
    public const string Resisted = "Resisted";
    /// <summary>
    /// The stunned.
    /// </summary>
    public const string Stunned = "Stunned";
    /// <summary>
    /// The scouted.
    /// </summary>
    public const string Scouted = "Stats Revealed";
    /// <summary>
    /// The rage generated.
    /// </summary>
    public const string RageGenerated = "{0} Rage";
    #endregion

    #region Battle Intro
    /// <summary>
    /// The battle started intro message.
    /// </summary>
    public const string BattleStartedIntroMessage = "COMBAT START";
    #endregion

    #region Results
    /// <summary>
    /// The defeated.
    /// </summary>
    public const string DefeatedMessageCenteredWithSpaces = "                   D E F E A T";
    #endregion

    #region Abyssal Ritual
    /// <summary>
    /// The name for siphon one.
    /// </summary>
    public const string AbyssalOrbSiphonTentacleName1 = "Siphon 1";
    /// <summary>
    /// The name for siphon two.
    /// </summary>
    public const string AbyssalOrbSiphonTentacleName2 = "Siphon 2";
    /// <summary>
    /// The name for siphon three.
    /// </summary>
    public const string AbyssalOrbSiphonTentacleName3 = "Siphon 3";
    /// <summary>
    /// The name for siphon four.
    /// </summary>
    public const string AbyssalOrbSiphonTentacleName4 = "Siphon 4";
    /// <summary>
    /// The name for siphon five.
    /// </summary>
    public const string AbyssalOrbSiphonTentacleName5 = "Siphon 5";
    /// <summary>
    /// The name for siphon six.
    /// </summary>
    public const string AbyssalOrbSiphonTentacleName6 = "Siphon 6";
    #endregion
  }
}
