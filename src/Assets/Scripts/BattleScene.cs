/*
 * Runs one turn-based battle as a game scene. The constructor picks the battle map ID. Start
 * builds the troop's enemies, the party's player battlers with their HUD windows, the ult bar and
 * the turn queue. Each frame, Update first runs the always-on visual updates, then walks a chain
 * of gates: screen darken, help message, confirmation callback, running event, queued animations,
 * wait timer, round start text, active turn, battle-end check, and then either the next turn or
 * the end of the round. On victory it rolls gold and loot from the recorded dead enemy IDs and
 * shows a victory window; once that window is done, CleanupAndReturnToMap removes the scene. The
 * static Instance lets other code reach the current battle.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.AI.Bosses;
using Assets.Scripts.Graphics;
using Assets.Scripts.UI.Windows.Battle;
using Assets.Scripts.UI.Windows.Chat;
using System.Linq;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.Text;
using Assets.Scripts.Audio;
using Assets.Scripts.Config;
using Assets.Scripts.Models;
using Assets.Scripts.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Enemies;
using Assets.Scripts.Data.Items;
using System.Collections.Generic;
using Assets.Scripts.Data.Quests;
using Rewired;
using System;
using UnityEngine;

namespace Assets.Scripts
{
  public class BattleScene : GameScene
  {
    public const float DELAY_AFTER_TURN = 0.15f;
    private const float BEGIN_ROUND_TEXT_DISPLAY_DURATION = 1f;
    private const float HELP_TEXT_DISPLAY_TIME = 1f;
    private PlayerTurnHandler _playerTurnHandler;
    /// <summary>
    /// Battler whose turn is in progress. While it is non-null, Update calls UpdateTurn every frame
    /// and clears it only once the turn reports IsDone, so no other turn can begin.
    /// </summary>
    private Battler _activeBattlerTurn;
    /// <summary>
    /// Seconds Update counts down before the next turn-loop step. ShowBeginRoundMessage sets it to
    /// 1 so the start text stays on screen that long.
    /// </summary>
    private float _waitTime;
    private ScreenDarkenAnimation _screenDarkenAnimation;
    /// <summary>
    /// Extra gold and experience gathered in EnemyDied from status-effect multipliers.
    /// ShowVictoryWindow adds them to the rewards.
    /// </summary>
    private int _bonusGold;
    private int _bonusExperience;
    /// <summary>
    /// Last applied aspect ratio. Update compares it each frame and pushes a change to the queue,
    /// ult bar and HUD windows.
    /// </summary>
    private AspectRatio _aspectRatio;
    /// <summary>
    /// Set by the constructor, so it always refers to the most recently constructed battle.
    /// </summary>
    public static BattleScene Instance;
    private BattleMap _battleMap;
    private ChatWindow _chatWindow;
    private bool _canEscape;
    private bool _showUltBar;
    private List<PlayerHudWindow> _playerHudWindows;
    private GameObject _playerHudBackground;
    /// <summary>
    /// Animations queued by RunAnimation. While any remain, Update runs them and holds the turn
    /// loop.
    /// </summary>
    private List<IAnimation> _activeAnimations;
    /// <summary>
    /// Experience from dead enemies whose GivesExperience is set. It is the base for the victory
    /// experience before bonuses and the multiplier.
    /// </summary>
    private int _totalExperience;
    /// <summary>
    /// One entry per dead enemy, with duplicates kept, so each kill rolls gold and loot separately
    /// at victory.
    /// </summary>
    private List<int> _disposedEnemyIds;
    private float _helpMessageDisplayTimeRemaining;
    private BattleTextWindow _helpTextWindow;
    /// <summary>
    /// Callback set by ShowHelpMessageWithConfirmation. Update runs it once, after the window is
    /// neither Active nor Visible, then clears it.
    /// </summary>
    private Action _actionToRunAfterHelpMessageConfirmed;
    private Troop _troop;
    private int _battleMapId;
    /// <summary>
    /// Non-null only after victory. From then on the turn loop just drives this window.
    /// </summary>
    private VictoryWindow _victoryWindow;
    /// <summary>
    /// True after Start, so the first idle step of Update shows the combat start text before any
    /// turn.
    /// </summary>
    private bool _beginRoundMessagePending;
    private TextBlock _beginRoundText;
    private GameScreen _screen;

    /// <summary>
    /// Asset packs the base scene loads before starting. The declared array size must match the
    /// number of entries.
    /// </summary>
    protected override string[] RequiredAssetPacks => new string[14]
    {
      "CharSet",
      "Picture",
      "Panorama",
      "Weather",
      "ChipSet",
      "FaceSet",
      "Battle",
      "GameOver",
      "Menus",
      "Menus/GamepadButtons",
      "Icons",
      "Icons/Buttons",
      "Icons/Twitch",
      "Icons/Skills"
    };

    public override GameSceneType GameSceneType => GameSceneType.Battle;
    public bool PlayerSurviveFirstDeath { get; set; }
    public bool StoryModeActive { get; set; }
    public BattleMap BattleMap => _battleMap;
    public UltManager UltManager { get; private set; }
    public bool PlayerHudHidden { get; set; }
    public List<EnemyBattler> Enemies { get; private set; }
    public List<PlayerBattler> Players { get; private set; }
    public TurnOrderQueue TurnQueue { get; private set; }

    protected GameCommonEvent RunningEvent { get; set; }

    /// <summary>
    /// True only while an event is set and its interpreter is running. Update drops RunningEvent as
    /// soon as this turns false.
    /// </summary>
    public bool RunningEventCommands => RunningEvent != null && RunningEvent.InterpreterRunning;

    /// <summary>
    /// Builds a new list on every call: living enemies first, then living players. Untargetable
    /// battlers are included. Start seeds the turn queue from it.
    /// </summary>
    public List<Battler> AllBattlers
    {
      get
      {
        List<Battler> battlerList = new List<Battler>();
        for (int index = 0; index < Enemies.Count; ++index)
        {
          if (!Enemies[index].IsDead)
            battlerList.Add(Enemies[index]);
        }
        for (int index = 0; index < Players.Count; ++index)
        {
          if (!Players[index].IsDead)
            battlerList.Add(Players[index]);
        }
        return battlerList;
      }
    }

    /// <summary>
    /// New list of enemies that are alive and Targetable. Hidden or untargetable enemies are left
    /// out.
    /// </summary>
    public List<Battler> ValidEnemies
    {
      get
      {
        List<Battler> battlerList = new List<Battler>();
        for (int index = 0; index < Enemies.Count; ++index)
        {
          if (!Enemies[index].IsDead && Enemies[index].Targetable)
            battlerList.Add(Enemies[index]);
        }
        return battlerList;
      }
    }

    /// <summary>
    /// New list of players that are alive and Targetable. IncreaseUltBar reads status effects only
    /// from these players.
    /// </summary>
    public List<Battler> ValidPlayers
    {
      get
      {
        List<Battler> battlerList = new List<Battler>();
        for (int index = 0; index < Players.Count; ++index)
        {
          if (!Players[index].IsDead && Players[index].Targetable)
            battlerList.Add(Players[index]);
        }
        return battlerList;
      }
    }

    /// <summary>
    /// Map ID precedence: the explicit override first, then the troop's MapId if it is positive,
    /// then the current map's BattleMapId setting, else 0, which is logged and replaced with 150.
    /// Example: troop MapId 0 and map settings BattleMapId 42 give 42.
    /// </summary>
    public BattleScene(Troop troop, bool? canEscapeOverride = null, int? battleMapIdOverride = null)
    {
      BattleScene.Instance = this;
      _canEscape = canEscapeOverride ?? !troop.DisallowEscape;
      _troop = troop;
      _activeAnimations = new List<IAnimation>();
      // Null when there is no map instance or no settings entry matches its ID. Either case falls
      // through to 0 in the next step.
      MapSettings mapSettings = GameMap.Instance == null ? null : Models.Database.MapSettings.FirstOrDefault(x => x.Id == GameMap.Instance.MapId);
      _battleMapId = battleMapIdOverride ?? (troop.MapId <= 0 ? (mapSettings == null ? 0 : mapSettings.BattleMapId) : troop.MapId);
      if (_battleMapId == 0)
      {
        Logging.LogError("Map and troop do not have a battle map ID!  Using map with ID 150 instead.");
        _battleMapId = 150;
      }
      // Map 155 is swapped for 356 only when switch 404 is on. Every other case returns here
      // unchanged.
      if (_battleMapId != 155 || !MainData.GetSwitch(404))
        return;
      _battleMapId = 356;
    }

    /// <summary>
    /// Order matters here. _playerTurnHandler must exist before enemies are added, because AddEnemy
    /// calls CreateMissingEnemyCursors. TurnQueue is still null while the troop's enemies are
    /// added, so AddEnemy skips queueing them, and the queue is then built once from AllBattlers.
    /// </summary>
    public override void Start()
    {
      base.Start();
      if (!CanStart)
        return;
      _screen = GameScreen.Instance;
      _playerTurnHandler = new PlayerTurnHandler(this, _canEscape);
      PlayerSurviveFirstDeath = MainData.PlayerData.HasRelicCodex;
      TransitionManager.InstantlyHideErasedScreen();
      AudioInterface.PauseAllAmbient();
      _chatWindow = new ChatWindow(220);
      GameScreen.MapScreen.HideTint();
      GameScreen.MapScreen.HidePictures();
      GameScreen.MapScreen.ClearFlash();
      GameScreen.MapScreen.ClearNotifications();
      _screen.ResetTint();
      _screen.ClearNotifications();
      // The x lambda centres the text on a 320-wide screen: a width of 100 gives x = 160 - 50 =
      // 110. Z 32500 sits one above the HUD's 32499.
      _beginRoundText = new TextBlock(s => 160 - GameFont.MeasureStringWidth(s, GameFontType.BattleRoundStartText, false) / 2, 50, 32500, "COMBAT START", new UnityEngine.Color(1f, 1f, 1f, 1f), GameFontType.BattleRoundStartText)
      {
        Visible = false
      };
      _battleMap = new BattleMap(_battleMapId);
      AudioInterface.CacheCurrentAmbient();
      AudioInterface.CacheCurrentMusic();
      AudioInterface.FadeAmbient(1000);
      if (MainData.SaveData.System.BattleMusic != null && MainData.SaveData.System.BattleMusic.name != "(OFF)")
        AudioInterface.PlayMusic(MainData.SaveData.System.BattleMusic);
      _helpTextWindow = new BattleTextWindow(0, 0, 320, 28, 5)
      {
        Visible = false
      };
      _disposedEnemyIds = new List<int>();
      Enemies = new List<EnemyBattler>();
      // When the troop asks to shrink for a small party and the party is below ExpectedPartySize,
      // the count comes from a random range between ExpectedPartySize - 1 and ExpectedPartySize,
      // with a floor of 1. Otherwise every troop enemy is added. The count indexes _troop.Enemies,
      // so it must not exceed that array's length.
      int enemyCount = _troop.ReduceEnemiesBasedOnPartySize && MainData.PlayerData.Party.Length < _troop.ExpectedPartySize ? Mathf.Max(1, UnityEngine.Random.Range(_troop.ExpectedPartySize - 1, _troop.ExpectedPartySize)) : _troop.Enemies.Length;
      for (int index = 0; index < enemyCount; ++index)
        AddEnemy(_troop.Enemies[index].EnemyId, false, fixedX: new int?(), fixedY: new int?(), fixedZ: new int?());
      // HUD windows sit at top 183 and z 32499. The background sprite goes one z below them.
      int fixedTop = 183;
      int hudZ = 32499;
      GameActor[] party = MainData.PlayerData.Party;
      Players = new List<PlayerBattler>();
      _playerHudWindows = new List<PlayerHudWindow>();
      _aspectRatio = CustomSettings.CurrentAspectRatio;
      for (int y = 0; y < party.Length; ++y)
      {
        GameActor actor = party[y];
        // The slot is chosen by base class, and setting Occupant keeps later calls from returning
        // the same slot.
        BattleMapPosition emptyPositionForClass = _battleMap.GetPositionForBattler(actor.BaseClass);
        PlayerBattler playerBattler = new PlayerBattler(actor, emptyPositionForClass.X, emptyPositionForClass.Y, emptyPositionForClass.Z);
        emptyPositionForClass.Occupant = playerBattler;
        PlayerHudWindow playerHudWindow = new PlayerHudWindow(playerBattler, y, fixedTop, hudZ);
        playerBattler.SetHud(playerHudWindow);
        Players.Add(playerBattler);
        _playerHudWindows.Add(playerHudWindow);
      }
      // Players is re-sorted by Y, but _playerHudWindows keeps party order (each window got index
      // y). The same index may therefore refer to different actors in the two lists.
      Players = Players.OrderBy(p => p.Y).ToList();
      UltManager = new UltManager(_screen);
      // The ult bar is shown only if some player has an ultimate skill.
      _showUltBar = Players.Any(p => p.Skills.Any(s => s.IsUltimate));
      UltManager.Visible = _showUltBar;
      UnityEngine.Texture2D texture2D = ResourceUtility.LoadTexture("Menus", "HudBackground");
      // The background is bottom-aligned: y = 240 minus the texture height, starting at the
      // leftmost possible screen x.
      _playerHudBackground = SpriteUtility.CreateSprite(GameScreen.MinPossibleScreenX, 240 - texture2D.height, hudZ - 1, texture2D, null, "");
      _screenDarkenAnimation = new ScreenDarkenAnimation();
      // Built only after every enemy and player exists, so the first round includes all living
      // battlers.
      TurnQueue = new TurnOrderQueue(AllBattlers);
      TurnQueue.Initialize();
      _beginRoundMessagePending = true;
      // Tutorials are only shown when a map instance exists. The ult tutorial also needs the bar
      // shown and a Mage in the party.
      if (GameMap.Instance != null)
      {
        GameMap.Instance.ShowTutorial(Tutorials.Combat);
        if (_showUltBar)
        {
          if (Players.Any(x => x.Actor.BaseClass == CharacterBaseClass.Mage))
            GameMap.Instance.ShowTutorial(Tutorials.Ults);
        }
      }
      // Player cursors are created here because Players is only filled above. Enemy cursors were
      // already made by each AddEnemy call.
      _playerTurnHandler.CreateMissingPlayerCursors();
    }

    /// <summary>
    /// Replaces any event already running. Update then steps it every frame and pauses the turn
    /// loop until its interpreter stops.
    /// </summary>
    public void RunCommonEvent(GameCommonEvent commonEvent)
    {
      RunningEvent = commonEvent;
      commonEvent.Run();
      UpdateHudVisibility();
    }

    /// <summary>
    /// Looks the enemy up by ID. A missing ID is logged and returns null, so callers must handle
    /// null. isSummon defaults to true; Start passes false.
    /// </summary>
    public EnemyBattler AddEnemy(
      int enemyId,
      bool isSummon = true,
      int? fixedX = null,
      int? fixedY = null,
      int? fixedZ = null)
    {
      EnemyInfo enemyInfo = Models.Database.Enemies.FirstOrDefault(e => e.Id == enemyId);
      if (enemyInfo == null)
      {
        Logging.LogError(string.Format("Failed to load enemy with ID {0} in troop ID {1}.  Skipping enemy.", enemyId, _troop.Id));
        return null;
      }
      return AddEnemy(enemyInfo, isSummon, fixedX, fixedY, fixedZ, excludeFromNextRound: false);
    }

    /// <summary>
    /// Builds the enemy's stats, optionally scaled to the party, picks a position, adds it to
    /// Enemies sorted by Y, registers it with the turn queue when one exists, and creates any
    /// missing cursors.
    /// </summary>
    public EnemyBattler AddEnemy(
      EnemyInfo enemyInfo,
      bool isSummon,
      int? fixedX = null,
      int? fixedY = null,
      int? fixedZ = null,
      bool dontRecenterFixedPositions = false,
      bool excludeFromNextRound = false)
    {
      EnemyStats stats = new EnemyStats
      {
        BaseAgility = enemyInfo.BaseAgility,
        BasePower = enemyInfo.BasePower,
        BaseDefense = enemyInfo.BaseDefense,
        BaseWisdom = enemyInfo.BaseWisdom,
        HpPerDefensePoint = 0,
        BaseMaxHpOffset = enemyInfo.MaxHp,
        Experience = enemyInfo.Experience,
        Level = enemyInfo.Level
      };
      // The row index is the highest party level clamped to [DynamicScalingMinLevel,
      // DynamicScalingMaxLevel], then capped at the table's last row. Example: party max 7 with
      // min 10 and max 20 uses row 10. The row's first four entries feed the formulas below, and
      // the fifth gives experience, times 12 for bosses.
      if (enemyInfo.DynamicallyScale)
      {
        int level = Enumerable.Max<GameActor>(MainData.PlayerData.Party, x => x.Level);
        int index = level >= enemyInfo.DynamicScalingMaxLevel ? enemyInfo.DynamicScalingMaxLevel : (level <= enemyInfo.DynamicScalingMinLevel ? enemyInfo.DynamicScalingMinLevel : level);
        if (index >= EnemyInfo.ANTICIPATED_PLAYER_STAT_TABLE.Length)
          index = EnemyInfo.ANTICIPATED_PLAYER_STAT_TABLE.Length - 1;
        int index1 = EnemyInfo.ANTICIPATED_PLAYER_STAT_TABLE[index][0];
        int index2 = EnemyInfo.ANTICIPATED_PLAYER_STAT_TABLE[index][1];
        int index3 = EnemyInfo.ANTICIPATED_PLAYER_STAT_TABLE[index][2];
        int index4 = EnemyInfo.ANTICIPATED_PLAYER_STAT_TABLE[index][3];
        int num1 = 5;
        float num2 = index1 * (index4 / 10f);
        // Defense is solved from ScalingGoalPlayerAttackDamage against the row's values, then
        // offset by -30.
        stats.BaseDefense = (int) ((index1 + 30.0) / (2.0 * (enemyInfo.ScalingGoalPlayerAttackDamage * index4 / 10.0) / num2)) - 30;
        float num3 = num2 * Mathf.Min(1f, (float) (index1 + 30) / 2f / (stats.BaseDefense + 30f));
        // Truncating half and doubling rounds HP down to an even number: 57.8 becomes 28 * 2 = 56.
        // HP uses the undoubled defense, because defense is doubled only on the next line.
        stats.BaseMaxHpOffset = (int) (num3 * enemyInfo.ScalingGoalHitsToKillEnemy / 2.0) * 2;
        stats.BaseDefense *= 2;
        // This is the positive root of p² + 30p - k = 0, where k = 2·index3·(index2 + 30) / (0.5 ·
        // ScalingGoalHitsToKillPlayer), since 0.1 × 5 = 0.5.
        stats.BasePower = (int) ((-30f + Mathf.Sqrt((float) (900f + 4f * (2f * index3 * (index2 + 30f) / (0.1f * num1 * enemyInfo.ScalingGoalHitsToKillPlayer))))) / 2f);
        stats.Experience = EnemyInfo.ANTICIPATED_PLAYER_STAT_TABLE[index][4] * (enemyInfo.AIType == AIType.Boss ? 12 : 1);
        stats.Level = index;
      }
      // Explicit arguments win. Otherwise the enemy's own fixed coordinates are used, and a value
      // of 0 counts as none.
      if (!fixedX.HasValue && enemyInfo.FixedPositionX != 0)
        fixedX = new int?(enemyInfo.FixedPositionX);
      if (!fixedY.HasValue && enemyInfo.FixedPositionY != 0)
        fixedY = new int?(enemyInfo.FixedPositionY);
      if (!fixedZ.HasValue && enemyInfo.FixedPositionZ != 0)
        fixedZ = new int?(enemyInfo.FixedPositionZ);
      stats.Hp = stats.MaxHp;
      stats.Mp = stats.MaxMp;
      bool isBoss = enemyInfo.AIType == AIType.Boss;
      // An enemy counts as large if either animation cell dimension exceeds 50.
      bool isLarge = enemyInfo.AnimationCellWidth > 50 || enemyInfo.AnimationCellHeight > 50;
      BattleMapPosition emptyPositionForEnemy = _battleMap.GetPositionForBattler(isBoss, isLarge);
      // Unless dontRecenterFixedPositions is set, fixed coordinates are shifted by the sprite
      // size. With fixedX 100 and width 64, x = 100 + 32 - 8 = 124. With fixedY 100 and height 64,
      // y = 100 - 32 - 8 = 60.
      int x = fixedX.HasValue && !dontRecenterFixedPositions ? fixedX.Value + enemyInfo.AnimationCellWidth / 2 - 8 : (fixedX.HasValue ? fixedX.Value : emptyPositionForEnemy.X);
      int y = fixedY.HasValue && !dontRecenterFixedPositions ? fixedY.Value - enemyInfo.AnimationCellHeight / 2 - 8 : (fixedY.HasValue ? fixedY.Value : emptyPositionForEnemy.Y);
      int z = fixedZ.HasValue ? fixedZ.Value : emptyPositionForEnemy.Z;
      EnemyBattler enemyBattler = new EnemyBattler(stats, enemyInfo, x, y, z, isSummon);
      // The slot is claimed only when no fixed coordinate was used. With any fixed coordinate, the
      // chosen slot stays free for other battlers.
      if (!fixedX.HasValue && !fixedY.HasValue && !fixedZ.HasValue)
        emptyPositionForEnemy.Occupant = enemyBattler;
      Enemies.Add(enemyBattler);
      // ToList replaces the Enemies list object, so references to the earlier list do not see this
      // enemy.
      Enemies = Enemies.OrderBy(e => e.Y).ToList();
      // Set before the battler is handed to the queue.
      enemyBattler.ExcludeTurnNextRound = excludeFromNextRound;
      if (TurnQueue != null)
        TurnQueue.AddBattler(enemyBattler);
      _playerTurnHandler.CreateMissingEnemyCursors();
      return enemyBattler;
    }

    /// <summary>
    /// Does nothing without an ultimate skill. Charge is 10, plus 5 with the medallion relic, plus
    /// each valid player's status-effect UltBarFillPerTurn. Example: medallion plus one effect
    /// giving 3 charges 18. Called at each round end and once more on victory.
    /// </summary>
    private void IncreaseUltBar()
    {
      if (!Players.Any(x => x.Skills.Any(s => s.IsUltimate)))
        return;
      int amount = 10 + (MainData.PlayerData.HasRelicMedallion ? 5 : 0);
      foreach (Battler validPlayer in ValidPlayers)
        amount += validPlayer.StatusEffects.Sum(x => x.UltBarFillPerTurn);
      UltManager.IncreaseCharge(amount);
    }

    /// <summary>
    /// The next idle Update step after the 1-second wait hides the text and calls BeginRound.
    /// </summary>
    private void ShowBeginRoundMessage()
    {
      _beginRoundMessagePending = false;
      _beginRoundText.Visible = true;
      _waitTime = 1f;
    }

    private void EndRound()
    {
      IncreaseUltBar();
      TurnQueue.EndRound();
    }

    private void BeginRound(bool isFirstRound)
    {
      Players.ForEach(x => x.BeginRound());
      Enemies.ForEach(x => x.BeginRound());
    }

    /// <summary>
    /// The callback is stored and run later by Update, once the player has confirmed and the window
    /// is hidden.
    /// </summary>
    private void ShowHelpMessageWithConfirmation(string text, Action runAfterConfirmation)
    {
      _helpTextWindow.SetText(text, SystemColor.ColorDefault);
      _helpTextWindow.WaitForPlayerConfirmation();
      _actionToRunAfterHelpMessageConfirmed = runAfterConfirmation;
    }

    /// <summary>
    /// Update counts the duration down and hides the window when it reaches zero. This does not
    /// touch any pending confirmation callback.
    /// </summary>
    public void ShowTemporaryHelpMessage(
      string text,
      SystemColor color = SystemColor.ColorDefault,
      float durationInSeconds = 1f)
    {
      _helpTextWindow.SetText(text, color);
      _helpMessageDisplayTimeRemaining = durationInSeconds;
    }

    /// <summary>
    /// The battle ends when every enemy is dead, or hidden, not done and not kept in turn order
    /// while invisible, or when every player is dead or untargetable. An empty Enemies list
    /// satisfies the first test.
    /// </summary>
    public bool CheckForBattleEnd()
    {
      return Enemies.All(x => x.IsDead || (!x.Visible && !x.IsDone && !x.IncludeInTurnOrderWhenInvisible)) || Players.All(x => x.IsDead || !x.Targetable);
    }

    /// <summary>
    /// The enemy side is checked first, so if both sides meet the end condition at once the result
    /// is victory. Victory also grants one final ult charge.
    /// </summary>
    private void DoBattleEnd()
    {
      if (Enemies.All(x => x.IsDead || (!x.Visible && !x.IsDone && !x.IncludeInTurnOrderWhenInvisible)))
      {
        IncreaseUltBar();
        Victory();
      }
      else
      {
        if (!Players.All(x => x.IsDead || !x.Targetable))
          return;
        GameOver();
      }
    }

    private void Victory()
    {
      // Any win outside Expert mode permanently marks the Expert achievement as ineligible.
      if (MainData.PlayerData.DifficultyMode != DifficultyMode.Expert)
        MainData.PlayerData.ExpertModeAchievementIneligible = true;
      TurnQueue.EnableCurrentTurnFloatingAnimation = false;
      TurnQueue.Visible = false;
      if (_troop.SetSwitchOnVictory)
        MainData.SetSwitch(_troop.SwitchToSetOnVictory, true);
      foreach (PlayerBattler playerBattler in Players.Where(x => !x.IsDead))
        playerBattler.SetAnimation(BattlerAnimationType.Victory);
      if (MainData.SaveData.System.VictoryMusic != null && MainData.SaveData.System.VictoryMusic.name != "(OFF)")
        AudioInterface.FadeThenPlayMusic(1000, MainData.SaveData.System.VictoryMusic);
      ShowVictoryWindow();
    }

    private void ShowVictoryWindow()
    {
      // Troop and accumulated bonus gold are not multiplied. Each enemy's rolled gold is scaled by
      // 1 + 0.5 per Greed enchantment across players, so two enchantments give ×2.
      int gold = _troop.BonusGold + _bonusGold;
      float goldMultiplier = 1f + 0.5f * Players.Sum(x => x.Actor.GetCountOfEnchantment(x.Actor, Enchantment.Greed));
      // Expgain adds 0.05 each and applies to all experience, including bonuses, truncated.
      // Example: 200 experience with two enchantments gives 220.
      float experienceMultiplier = 1f + 0.05f * Players.Sum(x => x.Actor.GetCountOfEnchantment(x.Actor, Enchantment.Expgain));
      int totalExperience = (int) ((_totalExperience + _troop.BonusExperience + _bonusExperience) * experienceMultiplier);
      // The boost is 0.15 per Droprate enchantment, plus status DropRateBoost, plus 0.05 with the
      // charm relic. Times 100, it adds percentage points to every loot DropRate. Example: one
      // enchantment and the charm give +20, so DropRate 30 becomes 50, and a roll of 0–99 below 50
      // drops.
      float dropRateBoost = 0.15f * Players.Sum(x => x.Actor.GetCountOfEnchantment(x.Actor, Enchantment.Droprate)) + Players.Sum(x => x.StatusEffects.Sum(se => se.DropRateBoost)) + (MainData.PlayerData.HasRelicCharm ? 0.05f : 0.0f);
      float dropRateBoostPercent = dropRateBoost * 100f;
      List<InventoryItem> dropUniqueItems = new List<InventoryItem>();
      using (List<int>.Enumerator enumerator = _disposedEnemyIds.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          int enemyId = enumerator.Current;
          // Enemy IDs with no database entry are skipped without a log.
          EnemyInfo enemyInfo = Models.Database.Enemies.FirstOrDefault(x => x.Id == enemyId);
          if (enemyInfo != null)
          {
            // Gold is rolled only when at least one bound is positive. Equal bounds give exactly
            // GoldMin.
            if (enemyInfo.GoldMin > 0 || enemyInfo.GoldMax > 0)
            {
              int enemyGold = enemyInfo.GoldMin == enemyInfo.GoldMax ? enemyInfo.GoldMin : UnityEngine.Random.Range(enemyInfo.GoldMin, enemyInfo.GoldMax);
              gold += (int) (enemyGold * goldMultiplier);
            }
            for (int index = 0; index < enemyInfo.LootTable.Length; ++index)
            {
              int dropChance = (int) (enemyInfo.LootTable[index].DropRate + dropRateBoostPercent);
              if (UnityEngine.Random.Range(0, 100) < dropChance)
              {
                int quantity = enemyInfo.LootTable[index].MinAmount == enemyInfo.LootTable[index].MaxAmount ? enemyInfo.LootTable[index].MinAmount : UnityEngine.Random.Range(enemyInfo.LootTable[index].MinAmount, enemyInfo.LootTable[index].MaxAmount);
                if (quantity != 0)
                {
                  // Repeated item IDs are merged into one stack instead of adding a new entry.
                  if (dropUniqueItems.Any(x => x.ItemId == enemyInfo.LootTable[index].ItemId))
                    dropUniqueItems.First(x => x.ItemId == enemyInfo.LootTable[index].ItemId).Quantity += quantity;
                  else
                    dropUniqueItems.Add(new InventoryItem()
                    {
                      ItemId = enemyInfo.LootTable[index].ItemId,
                      Quantity = quantity
                    });
                }
              }
            }
          }
        }
      }
      // Troop bonus loot ignores the drop boost and adds 1 per successful roll, merged like enemy
      // loot.
      for (int index = 0; index < _troop.BonusLoot.Length; ++index)
      {
        if (UnityEngine.Random.Range(0, 100) < _troop.BonusLoot[index].DropRate)
        {
          if (dropUniqueItems.Any(x => x.ItemId == _troop.BonusLoot[index].ItemId))
            dropUniqueItems.First(x => x.ItemId == _troop.BonusLoot[index].ItemId).Quantity += 1;
          else
            dropUniqueItems.Add(new InventoryItem()
            {
              ItemId = _troop.BonusLoot[index].ItemId,
              Quantity = 1
            });
        }
      }
      // These fixed-ID special cases append their item directly, without merging into an existing
      // stack of the same ID.
      if (_troop.Id == 261)
      {
        dropUniqueItems.Add(new InventoryItem()
        {
          ItemId = 1113,
          Quantity = 1
        });
      }
      else if (MainData.GetSwitch(373) && MainData.PlayerData.TotalOfItem(1256) < 10 && _troop.Enemies.Count(e => e.EnemyId == 230) > 0 && MainData.PlayerData.Quests.Any(x => x.QuestId == 31 && !x.Completed))
      {
        dropUniqueItems.Add(new InventoryItem()
        {
          ItemId = 1256,
          Quantity = 1
        });
      }
      // Gold and items reach the player here. Experience and the survivor list are only handed to
      // the victory window.
      MainData.PlayerData.Gold += gold;
      _victoryWindow = new VictoryWindow(gold, totalExperience, Players.Where(x => !x.IsDead).Select(x => x.Actor).ToList(), dropUniqueItems);
      _victoryWindow.Active = true;
      foreach (InventoryItem inventoryItem in dropUniqueItems)
        MainData.PlayerData.AddItem(inventoryItem.ItemId, inventoryItem.Quantity, true, false);
    }

    /// <summary>
    /// Called every idle frame after victory. Once the window reports IsDone, the scene is cleaned
    /// up and removed.
    /// </summary>
    private void UpdateVictoryWindow()
    {
      _victoryWindow.Update();
      if (!_victoryWindow.IsDone)
        return;
      CleanupAndReturnToMap();
    }

    /// <summary>
    /// Sets switch 1022 and leaves with cached music and ambient restored.
    /// </summary>
    public void Escape()
    {
      MainData.SetSwitch(1022, true);
      CleanupAndReturnToMap();
    }

    private void GameOver()
    {
      // These troops run a map common event instead of a normal defeat (1489 for troop 331, 1491
      // for the others). Without a map instance nothing happens here.
      if (_troop.Id == 198 || _troop.Id == 202 || _troop.Id == 331)
      {
        if (GameMap.Instance != null)
          RunCommonEvent(GameMap.Instance.CommonEvents.First(x => x.Id == (_troop.Id == 331 ? 1489 : 1491)));
      }
      else
      {
        TurnQueue.Visible = false;
        bool baramonDefeated = false;
        // For troop 224, a loss counts as a scripted outcome if enemy 302 exists and its AI, cast
        // to BaramonAI, reports Defeated.
        if (_troop.Id == 224)
        {
          EnemyBattler enemyBattler = Enemies.FirstOrDefault(x => x.Id == 302);
          baramonDefeated = enemyBattler != null && ((BaramonAI) enemyBattler.AI).Defeated;
        }
        // In that outcome the music keeps playing, and the Expert achievement unlocks if the
        // player stayed eligible.
        if (!baramonDefeated)
          AudioInterface.FadeMusic(1500, true);
        else if (MainData.PlayerData.DifficultyMode == DifficultyMode.Expert && !MainData.PlayerData.ExpertModeAchievementIneligible)
          AchievementHandler.UnlockAchievement(Assets.Scripts.Achievements.FightAllBattlesOnExpertMode);
        // Both operands are plain bools, so the non-short-circuit | gives the same result as ||.
        // The scripted outcome returns without restoring the cached music.
        if (_troop.NoGameOverOnDefeated | baramonDefeated)
        {
          CleanupAndReturnToMap(!baramonDefeated);
        }
        else
        {
          AudioInterface.PlayMusic("Stop To Think", 100, 100, 0, true);
          _screen.TintScreen(100, 100, 100, 0, 10);
          // The callback runs from Update after the player confirms, then fades into the game over
          // scene.
          ShowHelpMessageWithConfirmation("                   D E F E A T", ()=>
          {
            TransitionManager.Transition(() =>
            {
              GameScreen.Reset();
              GameScene.ReplaceAllScenes(new SceneGameOver(), true, 0.65f, 0.65f, 0f);
            }, 0.65f, 0.65f, 0.01f);
          });
        }
      }
    }

    public void EndBattleAndReturnToMap()
    {
      CleanupAndReturnToMap();
    }

    /// <summary>
    /// For every player, including dead ones, battle-only status effects are removed and HP and MP
    /// are refilled. Effects that persist beyond battle are kept and trigger the injuries tutorial.
    /// </summary>
    private void CleanupAndReturnToMap(bool restoreCachedMusic = true)
    {
      bool hasPersistentEffect = false;
      for (int index = 0; index < Players.Count; ++index)
      {
        // Removals are collected first, because removing from StatModifiers while it is being
        // enumerated would throw.
        List<StatModifier> statModifierList = new List<StatModifier>();
        foreach (StatModifier statModifier in Players[index].BattlerStats.StatModifiers)
        {
          if (statModifier is StatusEffect)
          {
            if (((StatusEffect) statModifier).PersistsBeyondBattle)
              hasPersistentEffect = true;
            else
              statModifierList.Add(statModifier);
          }
        }
        foreach (StatModifier statModifier in statModifierList)
          Players[index].BattlerStats.StatModifiers.Remove(statModifier);
        // HP and MP are refilled after the removals, so the maximums reflect only the modifiers
        // that remain.
        Players[index].BattlerStats.Hp = Players[index].BattlerStats.MaxHp;
        Players[index].BattlerStats.Mp = Players[index].BattlerStats.MaxMp;
      }
      if (hasPersistentEffect && GameMap.Instance != null)
        GameMap.Instance.ShowTutorial(Tutorials.Injuries);
      if (restoreCachedMusic)
      {
        AudioInterface.RestoreCachedMusic(1000);
        AudioInterface.RestoreCachedAmbient(1000);
      }
      // The callback runs after the scene is removed, resetting the battle screen and bringing
      // back the map's pictures.
      RemoveCurrentScene(0.15f, 0.15f, () =>
      {
        _screen.ResetInstance();
        GameScreen.MapScreen.ShowPictures();
      });
    }

    /// <summary>
    /// Status effects are read before Dispose. A multiplier m adds Experience - (int)(Experience ×
    /// m) to the bonus. Example: 50 experience with m = 0.4 adds 50 - 20 = 30. Several effects each
    /// add their own amount, regardless of GivesExperience.
    /// </summary>
    public void EnemyDied(EnemyBattler deadEnemy)
    {
      deadEnemy.Visible = false;
      for (int index = 0; index < deadEnemy.StatusEffects.Count; ++index)
      {
        if (deadEnemy.StatusEffects[index].ExperienceMultplier > 0.0)
          _bonusExperience += deadEnemy.Experience - (int) (deadEnemy.Experience * deadEnemy.StatusEffects[index].ExperienceMultplier);
        if (deadEnemy.StatusEffects[index].GoldMultiplier > 0.0)
          _bonusGold += deadEnemy.MaxGold - (int) (deadEnemy.MaxGold * deadEnemy.StatusEffects[index].GoldMultiplier);
      }
      deadEnemy.Dispose();
      if (deadEnemy.GivesExperience)
        _totalExperience += deadEnemy.Experience;
      // Recording the ID lets victory roll this enemy's gold and loot. Freeing the slot and
      // removing the enemy from Enemies takes it out of the end check and lets a later AddEnemy
      // reuse the position.
      _disposedEnemyIds.Add(deadEnemy.Id);
      _battleMap.FreePosition(deadEnemy);
      Enemies.Remove(deadEnemy);
    }

    /// <summary>
    /// Removes status effects by always taking the first until the list is empty, so the list is
    /// never iterated while it shrinks.
    /// </summary>
    public void HealAllPlayersToFull()
    {
      Players.ForEach(x =>
      {
        x.Heal(x.BattlerStats.MaxHp, false, true);
        while (x.StatusEffects.Count > 0)
          x.RemoveStatusEffect(x.StatusEffects[0], true, true);
      });
    }

    /// <summary>
    /// Update runs each queued animation every frame, disposes finished ones, and holds the turn
    /// loop until none remain.
    /// </summary>
    public void RunAnimation(IAnimation animation)
    {
      _activeAnimations.Add(animation);
    }

    public void DarkenScreenForSkill()
    {
      _screenDarkenAnimation.DarkenScreen();
    }

    public void LightenScreenAfterSkill()
    {
      _screenDarkenAnimation.LightenScreen();
    }

    /// <summary>
    /// HUD windows hide while chat is open or PlayerHudHidden is set. The ult bar also needs
    /// _showUltBar.
    /// </summary>
    private void UpdateHudVisibility()
    {
      UltManager.Visible = !PlayerHudHidden && _showUltBar && !_chatWindow.Visible;
      for (int index = 0; index < _playerHudWindows.Count; ++index)
        _playerHudWindows[index].Visible = !_chatWindow.Visible && !PlayerHudHidden;
    }

    /// <summary>
    /// Runs every frame before any gate in Update, so visuals, cursors and the queue keep animating
    /// while the turn loop is paused.
    /// </summary>
    private void UpdateParallelProcesses()
    {
      _screen.Update();
      _battleMap.Update(true);
      TurnQueue.Update();
      UltManager.Update();
      if (_helpTextWindow.Visible)
        _helpTextWindow.Update();
      for (int index = 0; index < Players.Count; ++index)
        Players[index].UpdateAnimations();
      for (int index = 0; index < Enemies.Count; ++index)
        Enemies[index].UpdateAnimations();
      UpdateHudVisibility();
      _playerHudWindows.ForEach(x => x.Update());
      _playerTurnHandler.Update();
    }

    /// <summary>
    /// Each gate returns or skips the rest for this frame, so the earlier gates always take
    /// priority over the later ones.
    /// </summary>
    protected override void Update()
    {
      base.Update();
      if (_aspectRatio != CustomSettings.CurrentAspectRatio)
      {
        _aspectRatio = CustomSettings.CurrentAspectRatio;
        TurnQueue.SetAspectRatio(_aspectRatio);
        UltManager.SetAspectRatio(_aspectRatio);
        foreach (PlayerHudWindow playerHudWindow in _playerHudWindows)
          playerHudWindow.SetAspectRatio(_aspectRatio);
      }
      UpdateParallelProcesses();
      // While the darken animation runs, nothing else in the chain runs.
      if (!_screenDarkenAnimation.IsDone)
      {
        _screenDarkenAnimation.Update();
      }
      else
      {
        if (_helpMessageDisplayTimeRemaining > 0.0)
        {
          _helpMessageDisplayTimeRemaining -= GameTime.DeltaTime;
          if (_helpMessageDisplayTimeRemaining <= 0.0)
            _helpTextWindow.Visible = false;
        }
        // An Active window is waiting for confirmation, so everything below waits too.
        if (_helpTextWindow.Active)
          return;
        // The callback runs exactly once, and the rest of the loop resumes on the next frame.
        if (!_helpTextWindow.Visible && _actionToRunAfterHelpMessageConfirmed != null)
        {
          _actionToRunAfterHelpMessageConfirmed();
          _actionToRunAfterHelpMessageConfirmed = null;
        }
        else
        {
          if (RunningEvent != null)
          {
            RunningEvent.UpdateParallel();
            RunningEvent.Update();
            if (!RunningEventCommands)
              RunningEvent = null;
          }
          _chatWindow.Update();
          UpdateHudVisibility();
          if (_activeBattlerTurn != null)
            _activeBattlerTurn.UpdateTurnParallel();
          // Finished animations are disposed in the loop, then dropped in one RemoveAll pass so
          // indices are not shifted during iteration.
          if (_activeAnimations.Count > 0)
          {
            for (int index = 0; index < _activeAnimations.Count; ++index)
            {
              _activeAnimations[index].Update();
              if (_activeAnimations[index].IsDone)
                _activeAnimations[index].Dispose();
            }
            _activeAnimations.RemoveAll(x => x.IsDone);
          }
          else
          {
            // A battle-map event, a running common event or open chat pauses turns and timers.
            if (_battleMap.HasRunningEvent || RunningEventCommands || _chatWindow.Visible)
              return;
            if (_waitTime > 0.0)
            {
              _waitTime -= GameTime.DeltaTime;
            }
            else
            {
              if (_beginRoundMessagePending)
              {
                ShowBeginRoundMessage();
              }
              else
              {
                // First step after the start text's wait: every battler's BeginRound runs and the
                // text is hidden.
                if (_beginRoundText.Visible)
                {
                  BeginRound(true);
                  _beginRoundText.Visible = false;
                }
                if (_activeBattlerTurn != null)
                {
                  _activeBattlerTurn.UpdateTurn();
                  if (!_activeBattlerTurn.IsDone)
                    return;
                  _activeBattlerTurn = null;
                }
                else
                {
                  // Waits until the queue finishes animating before choosing what comes next.
                  if (TurnQueue.IsAnimating)
                    return;
                  if (_victoryWindow != null)
                  {
                    UpdateVictoryWindow();
                  }
                  else
                  {
                    if (CheckForBattleEnd())
                    {
                      // Even when the end condition holds, DoBattleEnd waits while an event runs.
                      // It also waits while enemies remain in the list and at least one living,
                      // targetable player is left.
                      if (RunningEventCommands || Enemies.Count > 0 && Players.Count(x => !x.IsDead && x.Targetable) > 0)
                        return;
                      DoBattleEnd();
                    }
                    else if (!TurnQueue.IsCurrentRoundOver)
                    {
                      _activeBattlerTurn = TurnQueue.CurrentTurn;
                      TurnQueue.CurrentTurn.BeginTurn();
                    }
                    else
                    {
                      // Round over: the ult bar gains charge, the queue closes the round, and
                      // every battler begins the next one.
                      EndRound();
                      BeginRound(false);
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Releases every object Start created. The victory window is disposed only if victory
    /// happened, and FloatingNumber.DisposeAll clears any floating numbers still shown.
    /// </summary>
    public override void Dispose()
    {
      _battleMap.Dispose();
      _chatWindow.Dispose();
      UltManager.Dispose();
      _playerTurnHandler.Dispose();
      _playerHudWindows.ForEach(x => x.Dispose());
      UnityEngine.Object.Destroy(_playerHudBackground);
      Enemies.ForEach(x => x.Dispose());
      Players.ForEach(x => x.Dispose());
      _helpTextWindow.Dispose();
      if (_victoryWindow != null)
        _victoryWindow.Dispose();
      _beginRoundText.Dispose();
      TurnQueue.Dispose();
      _screenDarkenAnimation.Dispose();
      FloatingNumber.DisposeAll();
    }
  }
}
