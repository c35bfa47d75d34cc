using Assets.Scripts.Game;
using System;

namespace Assets.Scripts.Data.GameConfig {

  /// <summary>
  /// Configuration for the Unity game client.
  /// </summary>
  [Serializable]
  public class GameConfiguration {
    #region Fields
    /// <summary>
    /// The path to the original RPG Maker 2003 source game files.
    /// </summary>
    public string RM2k3SourceFolderPath;
    /// <summary>
    /// Whether the game should skip all the normal setup and starting cutscenes and
    /// just start on the boat up to the Vendor village.
    /// </summary>
    public bool StartByVendor;
    /// <summary>
    /// Whether the game should be started with every quest item in the game.
    /// </summary>
    public bool StartWithAllItems;
    /// <summary>
    /// The amount of each item to start with.
    /// </summary>
    public int AmountOfEachItem;
    /// <summary>
    /// Whether the game should be started with quest items from only the active quest.
    /// </summary>
    public bool StartWithAllQuestItems;
    /// <summary>
    /// Whether the game should be started with all skill stones.
    /// </summary>
    public bool StartWithAllSkillStones;
    /// <summary>
    /// Whether the game should be started with every recipe from all vendors.
    /// </summary>
    public bool StartWithAllRecipes;
    /// <summary>
    /// Whether the quests container is populated with every quest in the game.
    /// </summary>
    public bool StartWithAllQuests;
    /// <summary>
    /// Whether to show the tutorial messages.
    /// </summary>
    public bool ShowTutorialMessages;
    /// <summary>
    /// Whether to use polygon culling and backface culling.
    /// </summary>
    public bool CullMapMeshes;
    /// <summary>
    /// Skip the splash screen.
    /// </summary>
    public bool SkipSplashScreen;
    /// <summary>
    /// Skip the title screen.
    /// </summary>
    public bool SkipTitleScreen;
    /// <summary>
    /// The start map identifier to use when starting a new game.  This ovveride
    /// whatever the system data MapId is set to on a new game/level 1 playthrough.
    /// </summary>
    public int StartMapId;
    /// <summary>
    /// The tile X to start on in the start map.
    /// </summary>
    public int StartMapTileX;
    /// <summary>
    /// The tile Y to start on in the start map.
    /// </summary>
    public int StartMapTileY;
    /// <summary>
    /// Whether to enable the quest debugging menu.
    /// </summary>
    public bool DebugQuestMenu;
    /// <summary>
    /// Whether to enable the shop debugging menu.
    /// </summary>
    public bool DebugShopMenu;
    /// <summary>
    /// Whether to enable the crafting debugging menu.
    /// </summary>
    public bool DebugCraftingMenu;
    /// <summary>
    /// Whether to enable the settings debugging menu.
    /// </summary>
    public bool DebugSettingsMenu;
    /// <summary>
    /// Whether to enable the item debugging menu.
    /// </summary>
    public bool DebugItemMenu;
    /// <summary>
    /// Whether to enable the skills debugging menu.
    /// </summary>
    public bool DebugSkillsMenu;
    /// <summary>
    /// Whether to enable the status debugging menu.
    /// </summary>
    public bool DebugStatusMenu;
    /// <summary>
    /// Whether to enable the map debugging menu.
    /// </summary>
    public bool DebugMapMenu;
    /// <summary>
    /// Whether to enable the teleport debugging menu.
    /// </summary>
    public bool DebugTeleportMenu;
    /// <summary>
    /// Whether to enable the party debugging menu.
    /// </summary>
    public bool DebugPartyMenu;
    /// <summary>
    /// Whether to jump straight into a battle against the specified troop.
    /// </summary>
    public bool BattleTest;
    /// <summary>
    /// The difficulty mode to use for the battle test.
    /// </summary>
    public DifficultyMode BattleTestDifficultyMode;
    /// <summary>
    /// Whether to auto-scout everything for the battle test.
    /// </summary>
    public bool BattleAutoScoutEverything;
    /// <summary>
    /// The troop identifier to use for the battle test.
    /// </summary>
    public int BattleTestTroopId;
    /// <summary>
    /// The id of the player presets list to use for a new game.
    /// </summary>
    public int PlayerPresetsId;
    #endregion
  }
}
