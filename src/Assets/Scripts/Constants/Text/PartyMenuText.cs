namespace Assets.Scripts.Constants.Text {
  /// <summary>
  /// Text that appears in the party menu.
  /// </summary>
	public sealed class PartyMenuText {
    #region Constants
    /// <summary>
    /// The quests menu option.
    /// </summary>
    public const string MenuOptionQuests = "Quests";
    /// <summary>
    /// The item menu option.
    /// </summary>
    public const string MenuOptionItems = "Items";
    /// <summary>
    /// The crafting menu option.
    /// </summary>
    public const string MenuOptionCrafting = "Crafting";
    /// <summary>
    /// The skills menu option.
    /// </summary>
    public const string MenuOptionSkills = "Skills";
    /// <summary>
    /// The status menu option.
    /// </summary>
    public const string MenuOptionStatus = "Status";
    /// <summary>
    /// The map.
    /// </summary>
    public const string MenuOptionMap = "Map";
    /// <summary>
    /// The save text.
    /// </summary>
    public const string MenuOptionSave = "Save";
    /// <summary>
    /// The option.
    /// </summary>
    public const string MenuOptionSettings = "Settings";
    /// <summary>
    /// The quit.
    /// </summary>
    public const string MenuOptionQuit = "Quit";
    /// <summary>
    /// The coins label.
    /// </summary>
    public const string CoinsLabel = "Coins:";
    #endregion
	}
}
