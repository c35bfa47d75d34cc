/*
 * Drives the player's side of a battle turn: it reads input each frame, moves between the command
 * menu, the skill and item lists and target selection, and then carries out the chosen action for
 * the current PlayerBattler. BeginTurn binds the menus to a player and opens the command window,
 * and the battle calls UpdateTurn every frame until it returns true, meaning the turn is spent.
 * Picking Attack, a skill, an item or story mode stores a pending action and starts target
 * selection; confirming passes the targets to FinishTargetSelection, and cancelling returns to the
 * menu the action came from. A successful escape switches UpdateTurn to a per-frame loop that
 * phases out each player in turn and then ends the battle. Cursor sprites are pooled in lists that
 * must be grown to the party and enemy counts before targeting, and Update and Dispose advance and
 * release every owned sprite and window.
 */
namespace Assets.Scripts.Battle
{
    using System.Collections.Generic;
    using System.Linq;

    using Assets.Scripts.Audio;
    using Assets.Scripts.Config;
    using Assets.Scripts.Data;
    using Assets.Scripts.Data.Items;
    using Assets.Scripts.Game;
    using Assets.Scripts.Graphics;
    using Assets.Scripts.Input;
    using Assets.Scripts.Models;
    using Assets.Scripts.UI.Windows.Battle;

    using UnityEngine;

    /// <summary>
    /// Holds one battle's player-input state; the flags below decide which branch of UpdateInput
    /// handles a button press, so they must be kept consistent through ClearTargetSelection.
    /// </summary>
    public class PlayerTurnHandler
    {
        #region Fields

        /// <summary>
        /// Set to the most recently constructed handler in the constructor, so it refers to the
        /// current battle's handler only after that battle has created one.
        /// </summary>
        public static PlayerTurnHandler Instance;

        private BattleSkillWindow _skillsMenu;

        private BattleItemWindow _itemsMenu;

        private BattleCommandWindow _battleCommandWindow;

        /// <summary>
        /// Added to the base escape chance; each failed escape raises it by 20 and nothing here
        /// lowers it, so repeated attempts within one battle get easier.
        /// </summary>
        private int _escapeChanceOffset;

        #region Target Selection

        /// <summary>
        /// True while the player is picking targets (or browsing statuses); Action, Cancel, Up,
        /// Down and MoreInfo read it before the menu flags.
        /// </summary>
        private bool _targetSelectionActive;

        /// <summary>
        /// Set from BeginTargetSelection; when true, CycleTargets does nothing because every target
        /// is already chosen.
        /// </summary>
        private bool _targetSelectionIsAoe;

        /// <summary>
        /// True while every valid enemy is marked at once; Action then confirms the whole
        /// recomputed enemy list instead of _targetSelectedBattler.
        /// </summary>
        private bool _targetingAllEnemies;

        /// <summary>
        /// Player-side counterpart of _targetingAllEnemies, confirmed with
        /// GetValidTargets(TargetType.Player).
        /// </summary>
        private bool _targetingAllPlayers;

        /// <summary>
        /// True if single or Aoe target selection is enabled
        /// </summary>
        private bool _targetSelectionCanBeSingleOrAoe;

        /// <summary>
        /// The single battler under the cursor; null when an area-of-effect selection starts
        /// directly on all targets and after ClearTargetSelection.
        /// </summary>
        private Battler _targetSelectedBattler;

        /// <summary>
        /// Which list GetValidTargets builds for cycling; TargetType.None when no selection is in
        /// progress.
        /// </summary>
        private TargetType _targetSelectionMode;

        /// <summary>
        /// Pool of per-battler player cursors; index 0 also serves as the single-target cursor, and
        /// TargetAllPlayers indexes it once per valid player.
        /// </summary>
        private List<AnimatedSprite> _targetPlayerCursors;

        /// <summary>
        /// Pool of per-battler enemy cursors; index 0 is the single-target cursor and its height is
        /// used to offset every enemy cursor vertically.
        /// </summary>
        private List<AnimatedSprite> _targetEnemyCursors;

        /// <summary>
        /// Cursor used only in Anyone mode (status browsing or Anyone-scope actions) while the
        /// selection sits on a player.
        /// </summary>
        private AnimatedSprite _allTargetSelectionPlayerCursor;

        private AnimatedSprite _allTargetSelectionEnemyCursor;

        private TargetInfoWindow _targetInfoWindow;

        private EnemyExpandedTargetInfoWindow _enemyExpandedTargetInfoWindow;

        private ExpandedTargetInfoWindow _playerExpandedTargetInfoWindow;

        /// <summary>
        /// True during the Status command; Action is then ignored for confirming and Cancel returns
        /// straight to the command window.
        /// </summary>
        private bool _statusViewingModeActive;

        #endregion

        #region Executing Abilities

        /// <summary>
        /// Skill chosen from the skill list, awaiting targets; FinishTargetSelection checks it
        /// after the attack and item flags.
        /// </summary>
        private BattleSkill _pendingSkill;

        /// <summary>
        /// Marks that the StoryMode command is awaiting confirmation; confirming sets story mode on
        /// the battle instead of using an ability.
        /// </summary>
        private bool _pendingSkillIsStoryMode;

        /// <summary>
        /// Inventory entry chosen from the item list; its ItemId is resolved against Database.Items
        /// when the targets are confirmed.
        /// </summary>
        private InventoryItem _pendingItem;

        /// <summary>
        /// Set by the Attack command; confirming then attacks only the first selected target.
        /// </summary>
        private bool _pendingAttack;

        #endregion

        private BattleScene _battle;

        /// <summary>
        /// Once set by a successful escape, UpdateTurn routes every frame to UpdateEscape instead
        /// of reading input.
        /// </summary>
        private bool _isEscaping;

        /// <summary>
        /// Signed share of the ult charge change applied as each player escapes; it is computed as
        /// a negative amount and passed to IncreaseCharge.
        /// </summary>
        private int _ultCostPerEscapingPlayer;

        /// <summary>
        /// Queue of players still to phase out; UpdateEscape takes entries from the front.
        /// </summary>
        private List<PlayerBattler> _playersLeftToEscape;

        /// <summary>
        /// Player whose phase-out animation is currently playing; null until UpdateEscape picks the
        /// first one.
        /// </summary>
        private PlayerBattler _playerEscaping;

        #endregion

        #region Properties

        /// <summary>
        /// Fixed at construction; when false, CanUseBattleCommand rejects the Escape command with a
        /// buzzer.
        /// </summary>
        public bool CanEscape { get; private set; }

        public bool Active { get; set; }

        #endregion

        /// <summary>
        /// Builds every menu, cursor and info window up front and leaves them all hidden, so the
        /// command window only appears when BeginTurn is called.
        /// </summary>
        public PlayerTurnHandler(BattleScene battle, bool canEscape)
        {
            Instance = this;

            _battle = battle;
            CanEscape = canEscape;

            _skillsMenu = new BattleSkillWindow();
            _skillsMenu.Visible = false;
            _itemsMenu = new BattleItemWindow();
            _itemsMenu.Visible = false;

            // All cursor sprites cut their frames from this one texture sheet: player-side cursors
            // from the row at y 64 and enemy-side cursors from the row at y 80.
            var battleBoard = ResourceUtility.LoadTexture("System2", "system2c");

            _targetPlayerCursors = new List<AnimatedSprite>();
            _targetEnemyCursors = new List<AnimatedSprite>();

            // The four frames play 0, 1, 2 and then 1 again, so the animation swings back and
            // forth rather than jumping from the last frame to the first.
            _allTargetSelectionPlayerCursor = new AnimatedSprite(0, 0, 30100, battleBoard, new[]
                {
                    new Rect(0, 64, 16, 16),
                    new Rect(16, 64, 16, 16),
                    new Rect(32, 64, 16, 16),
                    new Rect(16, 64, 16, 16)
                }, 0.5f, "Target Cursor - All");
            _allTargetSelectionEnemyCursor = new AnimatedSprite(0, 0, 30100, battleBoard, new[]
                {
                    new Rect(0, 80, 16, 16),
                    new Rect(16, 80, 16, 16),
                    new Rect(32, 80, 16, 16),
                    new Rect(16, 80, 16, 16)
                }, 0.5f, "Target Cursor - All");
            _allTargetSelectionEnemyCursor.Visible = false;
            _allTargetSelectionPlayerCursor.Visible = false;

            _targetInfoWindow = new TargetInfoWindow(GameScreen.MinScreenX + 8, 30, 30105);
            _targetInfoWindow.Visible = false;

            // The player panel is anchored to the left screen edge and the enemy panel to the
            // right; a narrow aspect ratio drops the 8-unit margin so the 205-wide panels still
            // fit.
            int expandedInfoPanelWidth = 205;
            int offsetX = CustomSettings.CurrentAspectRatio == AspectRatio.Narrow ? 0 : 8;
            _playerExpandedTargetInfoWindow = new ExpandedTargetInfoWindow(GameScreen.MinScreenX + offsetX, 30, 32516, expandedInfoPanelWidth);
            _playerExpandedTargetInfoWindow.Visible = false;

            // Right-anchored: the left edge is MaxScreenX minus the margin minus the panel width,
            // for example MaxScreenX - 8 - 205 outside the narrow aspect ratio.
            _enemyExpandedTargetInfoWindow = new EnemyExpandedTargetInfoWindow(GameScreen.MaxScreenX - offsetX - expandedInfoPanelWidth, 30, 32516, expandedInfoPanelWidth);
            _enemyExpandedTargetInfoWindow.Visible = false;

            int width = 82;
            // Story difficulty makes the command window 12 taller (127 instead of 115).
            int height = 115 + (MainData.PlayerData.DifficultyMode == DifficultyMode.Story ? 12 : 0);
            // Centers the window on the point (160, 120) with integer division: x = 160 - 41 =
            // 119, and y = 120 - 57 = 63 for height 115 or 120 - 63 = 57 for height 127.
            _battleCommandWindow = new BattleCommandWindow(160 - (width / 2), 120 - (height / 2), 32501, width, height);

            HideBattleCommandWindow();
        }

        /// <summary>
        /// Returns false if any blocking rule matches: Escape when escaping is disabled, Wait if
        /// the battler waited last turn, Skills while silenced, and StoryMode once story mode is
        /// already on; every other command is allowed.
        /// </summary>
        private bool CanUseBattleCommand(Battler battler, BattlerCommandOption command)
        {
            return !((command.CommandType == BattleCommandType.Escape && !CanEscape)
                   || (command.CommandType == BattleCommandType.Wait && battler.WaitedLastTurn)
                   || (command.CommandType == BattleCommandType.Skills && battler.IsSilenced)
                   || (command.CommandType == BattleCommandType.StoryMode && BattleScene.Instance.StoryModeActive));
        }

        #region Window Creation Functions

        private void HideBattleCommandWindow()
        {
            _battleCommandWindow.Active = false;
            _battleCommandWindow.Visible = false;
        }

        private void ShowBattleCommandWindow()
        {
            _battleCommandWindow.Active = true;
            _battleCommandWindow.Visible = true;
        }

        private void ShowSkillWindow()
        {
            _skillsMenu.Active = true;
            _skillsMenu.Visible = true;
        }

        private void HideSkillWindow()
        {
            _skillsMenu.Active = false;
            _skillsMenu.Visible = false;
        }

        /// <summary>
        /// Calls Display with the current turn's player instead of setting Visible, so the list is
        /// populated for that battler when it opens.
        /// </summary>
        private void ShowItemWindow()
        {
            _itemsMenu.Active = true;
            _itemsMenu.Display(_battle.TurnQueue.CurrentTurn as PlayerBattler);
        }

        private void HideItemWindow()
        {
            _itemsMenu.Active = false;
            _itemsMenu.Visible = false;
        }

        /// <summary>
        /// Must run before any targeting that shows one cursor per battler, because
        /// TargetAllPlayers indexes this list by target position; it only ever adds cursors, never
        /// removes them.
        /// </summary>
        public void CreateMissingPlayerCursors()
        {
            while (_targetPlayerCursors.Count < _battle.Players.Count)
            {
                CreatePlayerTargetCursor();
            }
        }

        /// <summary>
        /// Enemy-side counterpart; enemy cursor index 0 is also read for its height in every
        /// enemy-facing cursor placement, so at least one enemy cursor must exist before targeting
        /// enemies.
        /// </summary>
        public void CreateMissingEnemyCursors()
        {
            while (_targetEnemyCursors.Count < _battle.Enemies.Count)
            {
                CreateEnemyTargetCursor();
            }
        }

        private void CreateEnemyTargetCursor()
        {
            var battleBoard = ResourceUtility.LoadTexture("System2", "system2c");
            var cursor = new AnimatedSprite(0, 0, 30100, battleBoard, new[]
                {
                    new Rect(0, 80, 16, 16),
                    new Rect(16, 80, 16, 16),
                    new Rect(32, 80, 16, 16),
                    new Rect(16, 80, 16, 16)
                }, 0.5f, "Target Cursor - Enemy");
            cursor.Visible = false;
            _targetEnemyCursors.Add(cursor);
        }

        private void CreatePlayerTargetCursor()
        {
            var battleBoard = ResourceUtility.LoadTexture("System2", "system2c");
            var cursor = new AnimatedSprite(0, 0, 30100, battleBoard, new[]
                {
                    new Rect(0, 64, 16, 16),
                    new Rect(16, 64, 16, 16),
                    new Rect(32, 64, 16, 16),
                    new Rect(16, 64, 16, 16)
                }, 0.5f, "Target Cursor - Player");
            cursor.Visible = false;
            _targetPlayerCursors.Add(cursor);
        }

        #endregion

        #region Target Selection

        /// <summary>
        /// Entry point for targeting: hides every menu, records the mode, and then either places a
        /// single cursor on the first valid target or marks a whole group at once.
        /// </summary>
        private void BeginTargetSelection(TargetType targetType, bool isAoe = false)
        {
            HideBattleCommandWindow();
            HideItemWindow();
            HideSkillWindow();

            _targetSelectionMode = targetType;
            _targetSelectionActive = true;
            _targetSelectionIsAoe = isAoe;
            if (!isAoe)
            {
                // Passing null as the selected battler makes Anyone mode start on the player list;
                // an empty list, such as no dead allies for a revive, yields null here.
                _targetSelectedBattler = GetValidTargets(targetType, null).FirstOrDefault();
                if (_targetSelectedBattler == null)
                {
                    // Nothing to target, so the message is shown and CancelTargetSelection reopens
                    // the menu the pending action came from and clears its state.
                    _battle.ShowTemporaryHelpMessage("That will affect no one!", SystemColor.ColorDefault, 1.0f);
                    CancelTargetSelection();
                    return;
                }
                else
                {
                    UpdateTargetCursorPosition();
                }
            }
            else
            {
                // Any other AoE type, including UnscoutedEnemy, falls through to TargetAllEnemies,
                // whose cursors cover all valid enemies; Action recomputes the exact list on
                // confirmation.
                if (targetType == TargetType.Everyone)
                {
                    TargetEveryone();
                }
                else if (targetType == TargetType.Player)
                {
                    TargetAllPlayers();
                }
                else
                {
                    TargetAllEnemies();
                }
            }
        }

        /// <summary>
        /// Executes whichever pending action is set, checked in order: attack, item, skill, then
        /// story mode. After that ClearTargetSelection resets all pending and targeting state, so
        /// each confirmation runs at most one action.
        /// </summary>
        private void FinishTargetSelection(Battler[] selectedTargets)
        {
            var currentPlayerTurn = _battle.TurnQueue.CurrentTurn as PlayerBattler;

            if (_pendingAttack)
            {
                // An attack uses only the first of the selected targets even if several are
                // passed.
                currentPlayerTurn.DoAttack(_battle, selectedTargets.FirstOrDefault());
            }
            else if (_pendingItem != null)
            {
                var actualItem = Database.Items.FirstOrDefault(x => x.Id == _pendingItem.ItemId);
                currentPlayerTurn.UseItem(_battle, actualItem, selectedTargets);
                // Refreshes the item list after use so counts shown in the menu reflect the item
                // just consumed.
                _itemsMenu.RefreshList();
            }
            else if (_pendingSkill != null)
            {
                // The pending skill receives the full target array, so an AoE skill gets every
                // confirmed battler.
                currentPlayerTurn.UseSkill(_battle, _pendingSkill, selectedTargets, true);
            }
            else if (_pendingSkillIsStoryMode)
            {
                _battle.StoryModeActive = true;

                // Each enemy's AI is notified so it can react to story mode being switched on.
                for (int i = 0; i < _battle.Enemies.Count; i++)
                {
                    _battle.Enemies[i].AI.OnStoryMode();
                }
            }

            ClearTargetSelection();
        }

        /// <summary>
        /// Builds the list of battlers the cursor may move between for a given mode; Player and
        /// Enemy use the battle's valid lists, while AnyPlayer and DeadPlayer draw from all
        /// players.
        /// </summary>
        private Battler[] GetValidTargets(TargetType targetSelectionMode, Battler selectedBattler)
        {
            switch (targetSelectionMode)
            {
                case TargetType.None:
                    break;
                case TargetType.Player:
                    return _battle.ValidPlayers.ToArray();
                case TargetType.AnyPlayer:
                    return _battle.Players.ToArray();
                case TargetType.DeadPlayer:
                    return _battle.Players.Where(x => x.IsDead).ToArray();
                case TargetType.Enemy:
                    return _battle.ValidEnemies.ToArray();
                case TargetType.Self:
                    return new[] { _battle.TurnQueue.CurrentTurn };
                case TargetType.Everyone:
                    return _battle.AllBattlers.ToArray();
                case TargetType.Anyone:
                    // For Anyone, the list depends on which side is selected, so Up and Down cycle
                    // within that side and Left and Right switch sides.
                    if (selectedBattler is EnemyBattler)
                    {
                        return _battle.ValidEnemies.ToArray();
                    }
                    else if (selectedBattler is PlayerBattler)
                    {
                        return _battle.Players.ToArray();
                    }
                    // With no selection the player list is used; a selection that is neither an
                    // enemy nor a player gives null.
                    return selectedBattler == null ? _battle.Players.ToArray() : null;
                case TargetType.UnscoutedEnemy:
                    // Keeps only valid enemies whose Id is not yet in the player's scouted set.
                    return _battle.ValidEnemies.Where(
                        x => MainData.PlayerData.ScoutedEnemies.Contains(x.Id) == false).ToArray();
                default:
                    return null;
            }

            // Reached only through TargetType.None, whose case breaks out of the switch.
            return null;
        }

        /// <summary>
        /// Moves the single-target cursor by direction (+1 or -1) through the current valid list
        /// with wrap-around.
        /// </summary>
        private void CycleTargets(int direction)
        {
            var validTargets = GetValidTargets(_targetSelectionMode, _targetSelectedBattler);

            // Nothing to cycle with zero or one candidate, or when an AoE selection already covers
            // every target.
            if (validTargets.Length <= 1 || _targetSelectionIsAoe)
                return;

            _battle.TurnQueue.UnhighlightAll();
            int index = 0;
            // Finds the current target's position; if it is not in the list the index stays 0, so
            // +1 lands on index 1 and -1 wraps to the last entry.
            for (int i = 0; i < validTargets.Length; i++)
            {
                if (validTargets[i] == _targetSelectedBattler)
                {
                    index = i;
                    break;
                }
            }

            index += direction;
            // Wraps at both ends: with 3 targets, index 2 plus 1 gives 3, which becomes 0, and
            // index 0 minus 1 gives -1, which becomes 2.
            if (index >= validTargets.Length)
            {
                index = 0;
            }
            else if (index < 0)
            {
                index = validTargets.Length - 1;
            }

            _targetSelectedBattler = validTargets.ElementAt(index);

            UpdateTargetCursorPosition();
        }

        /// <summary>
        /// Places the visible cursor for the current mode on _targetSelectedBattler, then
        /// highlights that battler in the turn queue and refreshes the info window.
        /// </summary>
        private void UpdateTargetCursorPosition()
        {
            // Anyone mode uses the shared all-target cursors, switching between the enemy and
            // player versions by the selected battler's type.
            if (_targetSelectionMode == TargetType.Anyone)
            {
                if (_targetSelectedBattler is EnemyBattler)
                {
                    _allTargetSelectionPlayerCursor.Visible = false;
                    _allTargetSelectionEnemyCursor.Visible = true;
                    // Enemy cursors sit at the battler's TargetCursorX and TargetCursorY raised by
                    // half a cursor height.
                    _allTargetSelectionEnemyCursor.SetPosition(
                        _targetSelectedBattler.TargetCursorX,
                        _targetSelectedBattler.TargetCursorY - (_targetEnemyCursors[0].Height / 2));
                }
                else
                {
                    _allTargetSelectionPlayerCursor.Visible = true;
                    _allTargetSelectionEnemyCursor.Visible = false;
                    _allTargetSelectionPlayerCursor.SetPosition(
                        _targetSelectedBattler.X,
                        _targetSelectedBattler.Y - _targetSelectedBattler.SpriteHeight);
                }
            }
            else if (_targetSelectionMode == TargetType.Enemy
                     || _targetSelectionMode == TargetType.UnscoutedEnemy)
            {
                _targetEnemyCursors[0].Visible = true;
                _targetEnemyCursors[0].SetPosition(
                    _targetSelectedBattler.TargetCursorX,
                    _targetSelectedBattler.TargetCursorY - (_targetEnemyCursors[0].Height / 2));
            }
            else
            {
                _targetPlayerCursors[0].Visible = true;
                _targetEnemyCursors[0].Visible = false;
                _targetPlayerCursors[0].SetPosition(
                    _targetSelectedBattler.X,
                    _targetSelectedBattler.Y - _targetSelectedBattler.SpriteHeight);
                _targetPlayerCursors[0].SetPosition(_targetSelectedBattler.TargetCursorX, _targetSelectedBattler.TargetCursorY);
            }
            _battle.TurnQueue.HighlightBattler(_targetSelectedBattler);
            UpdateTargetInfoWindow();
        }

        /// <summary>
        /// Returns every targeting and pending-action field to its idle value, hides all cursors
        /// and info windows and removes turn-queue highlights; callers that cancel must read the
        /// pending fields before calling this.
        /// </summary>
        private void ClearTargetSelection()
        {
            _pendingSkillIsStoryMode = false;

            _targetingAllPlayers = false;
            _targetingAllEnemies = false;
            _targetSelectionCanBeSingleOrAoe = false;

            _statusViewingModeActive = false;

            for (int i = 0; i < _targetPlayerCursors.Count; i++)
            {
                _targetPlayerCursors[i].Visible = false;
            }

            for (int i = 0; i < _targetEnemyCursors.Count; i++)
            {
                _targetEnemyCursors[i].Visible = false;
            }

            _allTargetSelectionEnemyCursor.Visible = false;
            _allTargetSelectionPlayerCursor.Visible = false;

            _targetSelectedBattler = null;
            _targetSelectionActive = false;
            _targetSelectionIsAoe = false;
            _targetSelectionMode = TargetType.None;

            _pendingAttack = false;
            _pendingItem = null;
            _pendingSkill = null;

            _battle.TurnQueue.UnhighlightAll();

            _targetInfoWindow.Visible = false;
            _enemyExpandedTargetInfoWindow.Visible = false;
            _playerExpandedTargetInfoWindow.Visible = false;
        }

        /// <summary>
        /// Sets both all-target flags, so UpdateTargetInfoWindow labels the selection by the
        /// Everyone mode rather than by side.
        /// </summary>
        private void TargetEveryone()
        {
            TargetAllPlayers();
            TargetAllEnemies();
        }

        /// <summary>
        /// Shows one pooled cursor per valid player and highlights each, requiring the pool to be
        /// at least as large as the valid player list.
        /// </summary>
        private void TargetAllPlayers()
        {
            _targetingAllPlayers = true;
            var validTargets = GetValidTargets(TargetType.Player, null);
            for (int i = 0; i < validTargets.Length; i++)
            {
                _targetPlayerCursors[i].Visible = true;
                _targetPlayerCursors[i].SetPosition(validTargets[i].TargetCursorX, validTargets[i].TargetCursorY);
                _battle.TurnQueue.HighlightBattler(validTargets[i]);
            }

            UpdateTargetInfoWindow();
        }

        /// <summary>
        /// Shows one pooled enemy cursor per valid enemy, offset upward by half the height of enemy
        /// cursor 0.
        /// </summary>
        private void TargetAllEnemies()
        {
            _targetingAllEnemies = true;
            var validTargets = GetValidTargets(TargetType.Enemy, null);
            for (int i = 0; i < validTargets.Length; i++)
            {
                _targetEnemyCursors[i].Visible = true;
                _targetEnemyCursors[i].SetPosition(validTargets[i].TargetCursorX, validTargets[i].TargetCursorY - (_targetEnemyCursors[0].Height / 2));
                _battle.TurnQueue.HighlightBattler(validTargets[i]);
            }

            UpdateTargetInfoWindow();
        }

        /// <summary>
        /// Leaves the all-enemies state: hides every enemy cursor, clears highlights and, if a
        /// single target is remembered, shows and repositions the single cursor on it.
        /// </summary>
        private void StopTargetingAllEnemies()
        {
            _targetingAllEnemies = false;
            for (int i = 0; i < _targetEnemyCursors.Count; i++)
            {
                _targetEnemyCursors[i].Visible = false;
            }

            _battle.TurnQueue.UnhighlightAll();

            if (_targetSelectedBattler != null)
            {
                _targetEnemyCursors[0].Visible = true;
                UpdateTargetCursorPosition();
                _battle.TurnQueue.HighlightBattler(_targetSelectedBattler);
            }

            UpdateTargetInfoWindow();
        }

        /// <summary>
        /// Player-side counterpart of StopTargetingAllEnemies, restoring the single player cursor
        /// when a battler is selected.
        /// </summary>
        private void StopTargetingAllPlayers()
        {
            _targetingAllPlayers = false;
            for (int i = 0; i < _targetPlayerCursors.Count; i++)
            {
                _targetPlayerCursors[i].Visible = false;
            }

            _battle.TurnQueue.UnhighlightAll();

            if (_targetSelectedBattler != null)
            {
                _targetPlayerCursors[0].Visible = true;
                UpdateTargetCursorPosition();
                _battle.TurnQueue.HighlightBattler(_targetSelectedBattler);
            }

            UpdateTargetInfoWindow();
        }

        /// <summary>
        /// Chooses what the info area shows: a group label for all-target selections, nothing when
        /// no battler is selected, or details for the single target in whichever panel style is
        /// open.
        /// </summary>
        private void UpdateTargetInfoWindow()
        {
            if (_targetingAllEnemies || _targetingAllPlayers)
            {
                // Expanded panels describe one battler, so a group selection collapses them back
                // to the compact window first.
                if (_playerExpandedTargetInfoWindow.Visible || _enemyExpandedTargetInfoWindow.Visible)
                {
                    ToggleExpandedTargetInfoWindow();
                }

                // Everyone takes priority over side; for example all enemies alone gives "All
                // Enemies" in the sleep color.
                var name = _targetSelectionMode == TargetType.Everyone ? "Everyone" : _targetingAllEnemies ? "All Enemies" : "All Players";
                var color = _targetSelectionMode == TargetType.Everyone ? SystemColor.ColorTeleport : _targetingAllEnemies ? SystemColor.ColorSleep : SystemColor.ColorDefault;

                _targetInfoWindow.SetTarget(name, color, _targetSelectionCanBeSingleOrAoe, true, _targetingAllEnemies);
            }
            else if (_targetSelectedBattler == null)
            {
                _targetInfoWindow.Visible = false;
                _enemyExpandedTargetInfoWindow.Visible = false;
                _playerExpandedTargetInfoWindow.Visible = false;
            }
            else
            {
                // If an expanded panel is already open, the same style is kept and the panel
                // matching the target's side is shown, so cycling between sides moves the detail
                // view with the cursor.
                if (_enemyExpandedTargetInfoWindow.Visible || _playerExpandedTargetInfoWindow.Visible)
                {
                    if (_targetSelectedBattler is EnemyBattler)
                    {
                        _enemyExpandedTargetInfoWindow.Visible = true;
                        _playerExpandedTargetInfoWindow.Visible = false;
                        _enemyExpandedTargetInfoWindow.SetTarget(_targetSelectedBattler);
                    }
                    else
                    {
                        _enemyExpandedTargetInfoWindow.Visible = false;
                        _playerExpandedTargetInfoWindow.Visible = true;
                        _playerExpandedTargetInfoWindow.SetTarget(_targetSelectedBattler);

                    }
                }
                else
                {
                    _targetInfoWindow.SetTarget(_targetSelectedBattler, _targetSelectionCanBeSingleOrAoe, false, _targetSelectedBattler is EnemyBattler);
                }
            }
        }

        /// <summary>
        /// Starts the Status command's browsing mode: an Anyone-mode cursor that begins on the
        /// battler whose turn it is and cannot confirm any action.
        /// </summary>
        public void BeginStatusAllTargetSelection()
        {
            _battleCommandWindow.Active = false;
            HideBattleCommandWindow();

            _statusViewingModeActive = true;
            _targetSelectionActive = true;
            _targetSelectionMode = TargetType.Anyone;
            _allTargetSelectionPlayerCursor.Visible = true;
            _allTargetSelectionEnemyCursor.Visible = false;
            _targetSelectedBattler = _battle.TurnQueue.CurrentTurn;
            UpdateTargetCursorPosition();
        }

        /// <summary>
        /// Re-enables the command window and clears the selection; it does not make the window
        /// visible, so the Cancel path calls ShowBattleCommandWindow as well.
        /// </summary>
        public void EndAllTargetSelection()
        {
            _battleCommandWindow.Active = true;

            ClearTargetSelection();
        }

        #endregion

        #region Expanded info view

        /// <summary>
        /// Switches between the compact info window and the expanded panel for the current target,
        /// choosing the enemy or player panel by the target's type.
        /// </summary>
        private void ToggleExpandedTargetInfoWindow()
        {
            if (_enemyExpandedTargetInfoWindow.Visible || _playerExpandedTargetInfoWindow.Visible)
            {
                _targetInfoWindow.Visible = true;
                // Whether the enemy panel was open is read before it is hidden, so the compact
                // window keeps the same enemy or player side.
                _targetInfoWindow.SetTarget(_targetSelectedBattler, _targetSelectionCanBeSingleOrAoe, _targetingAllPlayers || _targetingAllEnemies, _enemyExpandedTargetInfoWindow.Visible);
                _enemyExpandedTargetInfoWindow.Visible = false;
                _playerExpandedTargetInfoWindow.Visible = false;
            }
            else
            {
                _targetInfoWindow.Visible = false;
                if (_targetSelectedBattler is EnemyBattler)
                {
                    _enemyExpandedTargetInfoWindow.Visible = true;
                    _playerExpandedTargetInfoWindow.Visible = false;
                    _enemyExpandedTargetInfoWindow.SetTarget(_targetSelectedBattler);
                }
                else
                {
                    _enemyExpandedTargetInfoWindow.Visible = false;
                    _playerExpandedTargetInfoWindow.Visible = true;
                    _playerExpandedTargetInfoWindow.SetTarget(_targetSelectedBattler);

                }
            }
        }

        #endregion

        #region Play Sounds

        /// <summary>
        /// These wrappers give the handler one place for menu sound effects.
        /// </summary>
        public void PlayCursorSound()
        {
            SoundEffects.PlayCursor();
        }

        public void PlayCancelSound()
        {
            SoundEffects.PlayCancel();
        }

        public void PlayOkSound()
        {
            SoundEffects.PlayDecision();
        }

        public void PlayBuzzerSound()
        {
            SoundEffects.PlayBuzzer();
        }

        #endregion

        #region Battle Logic

        /// <summary>
        /// Returns to the menu the pending action came from: the item list for items, the command
        /// window for story mode, the skill list for skills, and the command window otherwise, then
        /// clears all targeting state.
        /// </summary>
        private void CancelTargetSelection()
        {
            if (_pendingItem != null)
            {
                ShowItemWindow();
            }
            else if (_pendingSkillIsStoryMode)
            {
                ShowBattleCommandWindow();
            }
            else if (_pendingSkill != null)
            {
                ShowSkillWindow();
            }
            else
            {
                ShowBattleCommandWindow();
            }
            ClearTargetSelection();
        }

        /// <summary>
        /// Rolls the escape chance and either reports failure or starts the escape sequence that
        /// UpdateEscape then plays out over later frames.
        /// </summary>
        private void AttemptEscape()
        {
            //Calculate the chance to escape
            var levelDiff = _battle.Players.Max(x => x.Level) - _battle.Enemies.Max(x => x.Level);
            // The level gap only helps: max player level 12 against max enemy level 10 gives 50 +
            // 10 + offset, while a lower party level adds nothing and never subtracts.
            var chance = 50 + Mathf.Max(0, levelDiff * 5) + _escapeChanceOffset;

            // Range(0, 100) on integers gives 0 to 99 and the escape fails only when the roll
            // exceeds the chance; a chance of 60 fails on 61 to 99, so it succeeds 61 times in
            // 100, and a chance of 99 or more cannot fail.
            if (UnityEngine.Random.Range(0, 100) > chance)
            {
                //Escape failed
                _escapeChanceOffset += 20;
                _battle.ShowTemporaryHelpMessage("Failed to escape!", SystemColor.ColorDefault, 1.0f);
            }
            else
            {
                //Escape succeeded and begin phasing out animations
                HideBattleCommandWindow();
                HideItemWindow();
                HideSkillWindow();

                _isEscaping = true;

                //Lose 50% of CURRENT AP. (Not max AP)
                double power = _battle.UltManager.CurrentChargePercentage / -2d;

                //Players will each lose the same amount of AP (Player A loses 25%, and then player B loses another 25%).
                _playersLeftToEscape = BattleScene.Instance.Players.ToList();
                // The total is split evenly and truncated toward zero: a charge of 80 gives -40,
                // and with 4 players each escape applies -10; with 3 players -40/3 becomes -13
                // each, so the total lost is -39.
                _ultCostPerEscapingPlayer = (int)(power / _playersLeftToEscape.Count);
            }
        }

        /// <summary>
        /// Points every menu at the acting player before the command window opens, so the skill
        /// list, item list and command checks all refer to that player.
        /// </summary>
        public void BeginTurn(PlayerBattler player)
        {
            _skillsMenu.SetPlayer(player);
            _itemsMenu.SetPlayer(player);
            _battleCommandWindow.SetPlayer(player);

            ShowBattleCommandWindow();
        }

        /// <summary>
        /// Returns true if the battler's turn is over
        /// </summary>
        public bool UpdateTurn(PlayerBattler player)
        {
            // After a successful escape, input is ignored and the frame goes to the escape
            // sequence; otherwise input drives the turn.
            if (_isEscaping)
            {
                return UpdateEscape();
            }
            else
            {
                return UpdateInput();
            }
        }

        /// <summary>
        /// Called every frame while escaping; it starts the next player's phase-out only when none
        /// has started or the current one's phase-out animation is finished or was replaced, and
        /// returns true once all have left and the battle has been told to escape.
        /// </summary>
        private bool UpdateEscape()
        {
            if (_playerEscaping == null
                || _playerEscaping.CurrentAnimationType != BattlerAnimationType.PhaseOut
                || _playerEscaping.CurrentAnimation.IsDone)
            {
                if (_playerEscaping != null)
                {
                    // The finished player is hidden so it does not reappear after its phase-out
                    // ends.
                    _playerEscaping.Visible = false;
                }
                //End the battle if there are no more players
                if (_playersLeftToEscape.Count == 0)
                {
                    _battle.Escape();
                    return true;
                }
                else
                {
                    _playerEscaping = _playersLeftToEscape[0];
                    _playersLeftToEscape.RemoveAt(0);
                    _playerEscaping.Escape();

                    // Applies this player's share of the charge change; the amount is negative, so
                    // each departure lowers the ult charge.
                    BattleScene.Instance.UltManager.IncreaseCharge(_ultCostPerEscapingPlayer);
                }
            }
            return false;
        }

        /// <summary>
        /// Handles at most one button per frame, in priority order MoreInfo, Action, Cancel, Down,
        /// Up, Left, Right; it returns true only when an action, Defend, Wait or a failed escape
        /// ends the turn.
        /// </summary>
        private bool UpdateInput()
        {
            // True while an expanded panel's cursor is inside its status-effect list; Up and Down
            // then belong to the panel, and Cancel leaves the list instead of backing out.
            bool showExpandedWindowSelection = ((_enemyExpandedTargetInfoWindow.Visible && _enemyExpandedTargetInfoWindow.CursorOnStatusEffectList)
                                                || (_playerExpandedTargetInfoWindow.Visible && _playerExpandedTargetInfoWindow.CursorOnStatusEffectList));
            // The detail toggle works only for single-target selection, because expanded panels
            // describe one battler.
            if (GameInput.Instance.IsTriggered(GameButton.MoreInfo) && _targetSelectionActive && !_targetingAllEnemies && !_targetingAllPlayers)
            {
                PlayCursorSound();
                ToggleExpandedTargetInfoWindow();
                return false;
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                // Confirming targets ends the turn; in Status browsing this branch is skipped and
                // Action falls through to the menu checks below.
                if (_targetSelectionActive && !_statusViewingModeActive)
                {
                    PlayOkSound();
                    if (_targetSelectionMode == TargetType.Everyone)
                    {
                        FinishTargetSelection(_battle.AllBattlers.ToArray());
                    }
                    else if (_targetingAllEnemies)
                    {
                        // Targets are recomputed at confirm time, filtered to unscouted enemies
                        // when that mode is active, rather than taken from the cursors shown.
                        FinishTargetSelection(GetValidTargets(_targetSelectionMode == TargetType.UnscoutedEnemy ? TargetType.UnscoutedEnemy : TargetType.Enemy, null));
                    }
                    else if (_targetingAllPlayers)
                    {
                        FinishTargetSelection(GetValidTargets(TargetType.Player, null));
                    }
                    else
                    {
                        FinishTargetSelection(new[] { _targetSelectedBattler });
                    }
                    return true;
                }

                // Only one of the command window, skill list and item list is active at a time, so
                // these branches are exclusive.
                if (_battleCommandWindow.Active)
                {
                    var currentPlayerTurn = _battle.TurnQueue.CurrentTurn as PlayerBattler;

                    if (currentPlayerTurn == null)
                    {
                        Logging.LogError("Skipping player turn, current turn isn't a player");
                        // Returning true skips the turn instead of dereferencing a null player
                        // below.
                        return true;
                    }

                    if (!CanUseBattleCommand(currentPlayerTurn, _battleCommandWindow.SelectedValue))
                    {
                        PlayBuzzerSound();
                        return false;
                    }

                    if (_battleCommandWindow.SelectedValue.CommandType == BattleCommandType.Attack)
                    {
                        PlayOkSound();
                        _pendingAttack = true;
                        // Attack starts single targeting on enemies; the turn is spent only when
                        // the target is confirmed.
                        BeginTargetSelection(TargetType.Enemy);
                    }
                    else if (_battleCommandWindow.SelectedValue.CommandType == BattleCommandType.Skills)
                    {
                        PlayOkSound();
                        HideBattleCommandWindow();
                        _skillsMenu.ResetIndex();
                        ShowSkillWindow();
                    }
                    else if (_battleCommandWindow.SelectedValue.CommandType == BattleCommandType.Item)
                    {
                        PlayOkSound();
                        HideBattleCommandWindow();
                        _itemsMenu.ResetIndex();
                        ShowItemWindow();

                    }
                    else if (_battleCommandWindow.SelectedValue.CommandType == BattleCommandType.Defend)
                    {
                        PlayOkSound();
                        currentPlayerTurn.Defend();
                        HideBattleCommandWindow();
                        return true;
                    }
                    else if (_battleCommandWindow.SelectedValue.CommandType == BattleCommandType.Escape)
                    {
                        PlayOkSound();
                        HideBattleCommandWindow();
                        AttemptEscape();
                        // A failed escape ends the turn (true); a successful one returns false so
                        // the following frames run UpdateEscape.
                        return !_isEscaping;
                    }
                    else if (_battleCommandWindow.SelectedValue.CommandType == BattleCommandType.Status)
                    {
                        PlayOkSound();
                        BeginStatusAllTargetSelection();
                    }
                    else if (_battleCommandWindow.SelectedValue.CommandType == BattleCommandType.Wait)
                    {
                        PlayOkSound();
                        currentPlayerTurn.Wait();
                        HideBattleCommandWindow();
                        return true;
                    }
                    else if (_battleCommandWindow.SelectedValue.CommandType == BattleCommandType.StoryMode)
                    {
                        PlayOkSound();
                        _pendingSkillIsStoryMode = true;
                        // Story mode confirms against all enemies as an AoE selection, and
                        // FinishTargetSelection then switches story mode on.
                        BeginTargetSelection(TargetType.Enemy, true);
                    }
                }
                else if (_skillsMenu.Active)
                {
                    // A null result means the highlighted skill cannot be used by this player now,
                    // which is answered with the buzzer and no state change.
                    _pendingSkill = _skillsMenu.SelectedUsableSkill(_battle.TurnQueue.CurrentTurn as PlayerBattler);
                    if (_pendingSkill == null)
                    {
                        PlayBuzzerSound();
                        return false;
                    }

                    // These four scopes select every target at once with no single cursor; the
                    // OneOrAll scopes start single and may be widened with Left or Right.
                    bool isAoe = _pendingSkill.Scope == SkillScope.AllEnemies || _pendingSkill.Scope == SkillScope.AllAllies || _pendingSkill.Scope == SkillScope.AllUnscoutedEnemies || _pendingSkill.Scope == SkillScope.Everyone;
                    // Switching between one and all is offered only when the side has more than
                    // one valid target; with a single enemy, OneOrAllEnemies behaves as a plain
                    // single-target skill.
                    _targetSelectionCanBeSingleOrAoe = (_pendingSkill.Scope == SkillScope.OneOrAllEnemies && _battle.ValidEnemies.Count > 1)
                                                       || (_pendingSkill.Scope == SkillScope.OneOrAllAllies && _battle.ValidPlayers.Count > 1);
                    // Maps the skill scope to a cursor mode; the first matching test wins, and any
                    // scope not listed, such as SingleEnemy, AllEnemies or OneOrAllEnemies,
                    // becomes Enemy.
                    var targetType = _pendingSkill.Scope == SkillScope.Self ? TargetType.Self :
                                         _pendingSkill.Scope == SkillScope.Anyone ? TargetType.Anyone :
                                             _pendingSkill.Scope == SkillScope.SingleUnscoutedEnemy ? TargetType.UnscoutedEnemy :
                                                 _pendingSkill.Scope == SkillScope.AllUnscoutedEnemies ? TargetType.UnscoutedEnemy :
                                                     _pendingSkill.Scope == SkillScope.SingleDeadAlly ? TargetType.DeadPlayer :
                                                         _pendingSkill.Scope == SkillScope.Everyone ? TargetType.Everyone :
                                                             _pendingSkill.Scope == SkillScope.SingleAllyDeadOrAlive ? TargetType.AnyPlayer :
                                                                 _pendingSkill.Scope == SkillScope.SingleAlly || _pendingSkill.Scope == SkillScope.AllAllies || _pendingSkill.Scope == SkillScope.OneOrAllAllies ? TargetType.Player :
                                                                     TargetType.Enemy;
                    PlayOkSound();
                    BeginTargetSelection(targetType, isAoe);
                }
                else if (_itemsMenu.Active)
                {
                    // Same validation as skills: null means the chosen item cannot be used right
                    // now.
                    _pendingItem = _itemsMenu.SelectedUsableItem;
                    if (_pendingItem == null)
                    {
                        PlayBuzzerSound();
                        return false;
                    }
                    PlayOkSound();

                    var scope = ItemFactory.GetScope(_pendingItem.ItemId);
                    // Item scopes never set _targetSelectionCanBeSingleOrAoe, so it keeps the
                    // false value left by the last ClearTargetSelection and items cannot toggle
                    // between one and all.
                    bool isAoe = scope == SkillScope.AllEnemies || scope == SkillScope.AllAllies || scope == SkillScope.AllUnscoutedEnemies;
                    var targetType =                           scope == SkillScope.AllUnscoutedEnemies ? TargetType.UnscoutedEnemy :
                                                                   scope == SkillScope.SingleUnscoutedEnemy ? TargetType.UnscoutedEnemy :
                                                                       scope == SkillScope.Anyone ? TargetType.Anyone :
                                                                           scope == SkillScope.Self ? TargetType.Self :
                                                                               scope == SkillScope.SingleAllyDeadOrAlive ? TargetType.AnyPlayer :
                                                                                   scope == SkillScope.SingleDeadAlly ? TargetType.DeadPlayer :
                                                                                       scope == SkillScope.SingleAlly || scope == SkillScope.AllAllies || scope == SkillScope.OneOrAllAllies ? TargetType.Player :
                                                                                           TargetType.Enemy;
                    BeginTargetSelection(targetType, isAoe);
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                // Cancel first leaves an expanded panel's status-effect list, playing no sound and
                // keeping target selection active.
                if (showExpandedWindowSelection)
                {
                    if (_enemyExpandedTargetInfoWindow.Visible)
                    {
                        _enemyExpandedTargetInfoWindow.DeactivateStatusEffectList();
                    }
                    else
                    {
                        _playerExpandedTargetInfoWindow.DeactivateStatusEffectList();
                    }
                    return false;
                }
                else if (_statusViewingModeActive)
                {
                    PlayCancelSound();
                    EndAllTargetSelection();
                    // EndAllTargetSelection only re-enables the command window, so it is made
                    // visible again here.
                    ShowBattleCommandWindow();
                    return false;
                }
                else if (_targetSelectionActive)
                {
                    PlayCancelSound();
                    CancelTargetSelection();
                    return false;
                }
                else if (_skillsMenu.Active)
                {
                    PlayCancelSound();
                    HideSkillWindow();
                    ShowBattleCommandWindow();
                    return false;
                }
                else if (_itemsMenu.Active)
                {
                    PlayCancelSound();
                    HideItemWindow();
                    ShowBattleCommandWindow();
                    return false;
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Down) && !showExpandedWindowSelection)
            {
                // Cycling is disabled while a whole side is selected, because every target of that
                // side is already marked.
                if (_targetSelectionActive && !_targetingAllEnemies && !_targetingAllPlayers)
                {
                    PlayCursorSound();
                    CycleTargets(1);
                    return false;
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Up) && !showExpandedWindowSelection)
            {
                if (_targetSelectionActive && !_targetingAllEnemies && !_targetingAllPlayers)
                {
                    PlayCursorSound();
                    CycleTargets(-1);
                    return false;
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Left))
            {
                // In Anyone mode, Left moves the cursor from the player side to the first valid
                // enemy, provided one remains.
                if (_targetSelectionMode == TargetType.Anyone && _targetSelectedBattler is PlayerBattler && _battle.ValidEnemies.Count > 0)
                {
                    PlayCursorSound();
                    _battle.TurnQueue.UnhighlightAll();
                    _targetSelectedBattler = _battle.ValidEnemies.First();
                    _allTargetSelectionEnemyCursor.Visible = true;
                    _allTargetSelectionPlayerCursor.Visible = false;
                    UpdateTargetCursorPosition();
                    return false;
                }
                else if (_targetSelectionActive && _targetSelectionCanBeSingleOrAoe && (!_targetingAllEnemies || _targetingAllPlayers))
                {
                    PlayCursorSound();
                    _battle.TurnQueue.UnhighlightAll();
                    if (_targetSelectionMode == TargetType.Player && _targetingAllPlayers)
                    {
                        StopTargetingAllPlayers();
                    }
                    else if (_targetSelectionMode == TargetType.Enemy && !_targetingAllEnemies)
                    {
                        TargetAllEnemies();
                    }
                    return false;
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Right))
            {
                // In Anyone mode, Right moves the cursor from the enemy side to the first entry of
                // the player list.
                if (_targetSelectionMode == TargetType.Anyone && _targetSelectedBattler is EnemyBattler)
                {
                    PlayCursorSound();
                    _battle.TurnQueue.UnhighlightAll();
                    _targetSelectedBattler = _battle.Players[0];
                    _allTargetSelectionEnemyCursor.Visible = false;
                    _allTargetSelectionPlayerCursor.Visible = true;
                    UpdateTargetCursorPosition();
                    return false;
                }
                else if (_targetSelectionActive && _targetSelectionCanBeSingleOrAoe
                         && (_targetingAllEnemies || !_targetingAllPlayers))
                {
                    PlayCursorSound();
                    _battle.TurnQueue.UnhighlightAll();
                    if (_targetSelectionMode == TargetType.Enemy && _targetingAllEnemies)
                    {
                        StopTargetingAllEnemies();
                    }
                    else if (_targetSelectionMode == TargetType.Player && !_targetingAllPlayers)
                    {
                        TargetAllPlayers();
                    }
                    return false;
                }
            }

            return false;
        }

        #endregion

        #region Main

        /// <summary>
        /// Runs every frame regardless of turn state, advancing cursor animations and the open
        /// expanded panel even while they are hidden or idle.
        /// </summary>
        public void Update()
        {
            _allTargetSelectionEnemyCursor.Update();
            _allTargetSelectionPlayerCursor.Update();

            for (int i = 0; i < _targetPlayerCursors.Count; i++)
            {
                _targetPlayerCursors[i].Update();
            }

            for (int i = 0; i < _targetEnemyCursors.Count; i++)
            {
                _targetEnemyCursors[i].Update();
            }

            // Expanded panels are updated only while visible, so their internal cursor does not
            // respond to input while they are closed.
            if (_enemyExpandedTargetInfoWindow.Visible)
            {
                _enemyExpandedTargetInfoWindow.Update();
            }

            if (_playerExpandedTargetInfoWindow.Visible)
            {
                _playerExpandedTargetInfoWindow.Update();
            }

            _battleCommandWindow.Update();
            _skillsMenu.Update();
            _itemsMenu.Update();
        }

        /// <summary>
        /// Releases every window and sprite this handler created, including all pooled cursors; the
        /// handler should not be used after this call.
        /// </summary>
        public void Dispose()
        {
            _skillsMenu.Dispose();
            _itemsMenu.Dispose();
            _battleCommandWindow.Dispose();

            _targetPlayerCursors.ForEach(x => x.Dispose());
            _targetEnemyCursors.ForEach(x => x.Dispose());
            _allTargetSelectionPlayerCursor.Dispose();
            _allTargetSelectionEnemyCursor.Dispose();
            _targetInfoWindow.Dispose();
            _enemyExpandedTargetInfoWindow.Dispose();
            _playerExpandedTargetInfoWindow.Dispose();
        }

        #endregion
    }
}
