/*
 * Runs the world-map scene. It owns the chat window, the autosave monitor and the sprite set built
 * over the given GameMap and GameScreen, and each frame it updates the map, screen, sprites and
 * chat. Start builds the sprite set after rechecking triggers, and TeleportPlayer rebuilds it when
 * the destination is a different map. Requests queued in GameTemp (reset, menus, battles,
 * level-ups) are polled in Update and turned into scene transitions, at most one per frame.
 * Weather and particle effects are paused and resumed around scene changes, battles and
 * chat-driven freezes, and autosaving waits on a cooldown that restarts on teleports and when the
 * main event finishes.
 */
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Models;
using Assets.Scripts.Serialization;
using Assets.Scripts.UI.Menus;
using Assets.Scripts.UI.Windows.Chat;
using UnityEngine;

namespace Assets.Scripts
{
    public class SceneMap : GameScene
    {
        /// <summary>
        /// Counts teleports since the last Resources.UnloadUnusedAssets call; on the eighth it is
        /// reset to zero and the unload runs.
        /// </summary>
        private int _loadedMapResources;
        /// <summary>
        /// Points at the most recently constructed scene and is not cleared here.
        /// </summary>
        public static SceneMap Instance;

        private ChatWindow _chatWindow;
        /// <summary>
        /// Set by RunBattle so that the next Pause leaves weather running; Pause clears it, so it
        /// covers only one pause.
        /// </summary>
        private bool _dontPauseWeather;
        /// <summary>
        /// Frame countdown before the level-up screen opens. It only counts down on frames where
        /// the level-up conditions hold. Starting from 5, the screen opens on the sixth such frame,
        /// and the countdown is then reset to 5.
        /// </summary>
        private int _frameDelayBeforeOpeningMenu;
        private const int FRAME_DELAY_BEFORE_SHOWING_LEVEL_UP_MENU = 5;
        private bool _loadedFromSave;
        private AutosaveMonitor _autosaveMonitor;
        /// <summary>
        /// True while a visible chat window freezes the map because other events are not allowed to
        /// move.
        /// </summary>
        private bool _everythingPausedForChat;
        /// <summary>
        /// Set when a battle starts while the screen is erased or being erased, so Resume can show
        /// the erased screen again at once.
        /// </summary>
        private bool _eraseScreenAfterBattle;
        /// <summary>
        /// Set on the frame the chat freeze ends, so Update resumes weather and particles on the
        /// following frame.
        /// </summary>
        private bool _resumeWeatherAndParticleEffectsNextFrame;
        private const float AUTOSAVE_ON_MAP_CHANGE_COOLDOWN = 15f;
        /// <summary>
        /// Seconds left before autosave is allowed. It starts at 15, is lowered by
        /// GameTime.DeltaTime each frame while positive, and allows saving once it is at or below
        /// zero.
        /// </summary>
        private float _autosaveCooldown;

        private GameMap _gameMap;
        private GameScreen _screen;

        /// <summary>
        /// A new array is built on every access.
        /// </summary>
        protected override string[] RequiredAssetPacks => new[]
        {
            "CharSet",
            "Picture",
            "Panorama",
            "Weather",
            "ChipSet",
            "FaceSet",
            "Battle",
        };

        public override GameSceneType GameSceneType => GameSceneType.World;

        public bool PlayerTeleporting { get; set; }
        public override bool PauseWhileTransitioning => false;
        public SpritesetMap Spriteset { get; private set; }

        /// <summary>
        /// Saving requires an expired cooldown and one of two cases: the player is moving from
        /// input, or no interpreter is running, no event is starting and the player can move.
        /// </summary>
        public bool CanAutosave
        {
            get
            {
                bool canNonPlayerActionHappen = !_gameMap.Interpreter.IsRunning &&
                                                !_gameMap.IsAnyEventStarting &&
                                                MainData.GamePlayer.IsMovable;

                return (MainData.GamePlayer.IsMovingDueToPlayerInput || canNonPlayerActionHappen) && _autosaveCooldown <= 0;
            }
        }

        public Vector2 PreviousPlayerPosition => _autosaveMonitor.PreviousPlayerPosition;

        /// <summary>
        /// The cooldown starts at its full 15 seconds, so no autosave happens in the first seconds
        /// on the map.
        /// </summary>
        public SceneMap(bool loadedFromSave, GameMap gameMap, GameScreen screen)
        {
            Instance = this;

            _gameMap = gameMap;
            _screen = screen;
            _loadedFromSave = loadedFromSave;
            _autosaveMonitor = new AutosaveMonitor();
            _autosaveCooldown = AUTOSAVE_ON_MAP_CHANGE_COOLDOWN;
        }

        public override void Start()
        {
            base.Start();

            // When CanStart is false, the method returns before the chat window and sprite set
            // exist, and both stay null.
            if (!CanStart)
            {
                return;
            }

            _chatWindow = new ChatWindow();
            _frameDelayBeforeOpeningMenu = FRAME_DELAY_BEFORE_SHOWING_LEVEL_UP_MENU;
            if (_loadedFromSave)
            {
                // Pictures are recreated from the save before the map update so the screen state
                // is complete when sprites are built.
                _screen.CreatePicturesFromSave();
            }
            _gameMap.RecheckTriggers();
            _gameMap.Update(true);

            // Built only after triggers are rechecked and the map is updated, so the sprites start
            // from the current map state.
            Spriteset = new SpritesetMap(_screen, _gameMap);
            Spriteset.Update();

            _gameMap.UpdatePanoramas();
        }

        /// <summary>
        /// Non-weather particles are always hidden. Weather is paused unless RunBattle asked for it
        /// to keep running.
        /// </summary>
        public override void Pause()
        {
            base.Pause();

            _screen.HideNonWeatherParticleEffects();

            if (_dontPauseWeather)
            {
                _dontPauseWeather = false;
            }
            else
            {
                _screen.PauseWeather();
            }
        }

        public override void Resume()
        {
            base.Resume();

            _screen.ResumeWeather();
            _screen.ShowNonWeatherParticleEffects();

            // Restores an erased screen that was in effect when the battle began, then clears the
            // flag so later resumes are unaffected.
            if (_eraseScreenAfterBattle)
            {
                _eraseScreenAfterBattle = false;
                TransitionManager.InstantlyShowErasedScreen();
            }
        }

        public void Autosave(Vector2? playerPosition = null, bool captureScreenshot = true)
        {
            _autosaveMonitor.Autosave(playerPosition, captureScreenshot);
        }

        public void MainEventDoneExecuting()
        {
            _autosaveCooldown = AUTOSAVE_ON_MAP_CHANGE_COOLDOWN; // delay autosaving to make sure the event interpreters are done moving the player
        }

        private void UpdateAutosave()
        {
            // The monitor is told whether a save is allowed this frame, which also requires the
            // player to be standing still. The cooldown is lowered afterwards, so a save allowed
            // by the cooldown happens one frame after it expires.
            _autosaveMonitor.Update(CanAutosave && !MainData.GamePlayer.IsMoving);

            if (_autosaveCooldown > 0)
            {
                _autosaveCooldown -= GameTime.DeltaTime;
            }
        }

        private void UpdateGamePause()
        {
            // While frozen, the freeze lasts only as long as chat is visible and other events
            // cannot move. Once either changes, the freeze ends and weather and particles resume
            // on the next Update.
            if (_everythingPausedForChat)
            {
                bool stillPaused = !GameMessage.AllowOtherEventsToMove && _chatWindow.Visible;
                _resumeWeatherAndParticleEffectsNextFrame = !stillPaused;
                _everythingPausedForChat = stillPaused;
            }
            else
            {
                // Entering the freeze pauses weather and non-weather particles immediately.
                if (!GameMessage.AllowOtherEventsToMove && _chatWindow.Visible)
                {
                    _everythingPausedForChat = true;
                    _screen.PauseWeather();
                    _screen.PauseNonWeatherParticleEffects();
                }
            }
        }

        public void TeleportPlayer(int mapId, int x, int y, Direction direction)
        {
            // A map is loaded only when mapId differs from the current map. A same-map teleport
            // leaves map null and just moves the player and refreshes the map.
            Map map = mapId != _gameMap.MapId ? PlayerSettings.LoadMap(mapId) : null;
            bool isNewMap = map != null;
            GamePlayer player = MainData.GamePlayer;
            _autosaveCooldown = AUTOSAVE_ON_MAP_CHANGE_COOLDOWN; // delay autosaving to make sure the player finished moving

            if (isNewMap)
            {
                // Particles from the old map are cleared before the new map is set up.
                _screen.ClearNonWeatherParticleSystems();
            }

            PlayerTeleporting = false;

            if (map != null)
            {
                // The sprite pattern is reset before switching maps.
                player.SpritePattern = 1;
                _gameMap.Setup(map);
            }

            player.Opacity = 255;
            player.MoveTo(x, y);
            player.Direction = (int) direction;
            player.SpriteDirection = (int) direction;

            if (isNewMap)
            {
                player.MapId = map.Id;
            }

            if (isNewMap)
            {
                // The old sprite set is disposed and pictures and weather cleared, then a new
                // sprite set is built after _gameMap.Setup so it reads the new map.
                if (Spriteset != null)
                {
                    Spriteset.Dispose();
                }

                _screen.DestroyPictures();
                _screen.StopWeather();
                Spriteset = new SpritesetMap(_screen, _gameMap);
            }

            // Triggers are rechecked at the destination, including for same-map teleports.
            _gameMap.RecheckTriggers();
            _gameMap.Update(true);
            Spriteset.Update();

            _loadedMapResources++;
            if (_loadedMapResources >= 8)
            {
                _loadedMapResources = 0;
                Resources.UnloadUnusedAssets();
            }
        }

        private void RunBattle()
        {
            // The current music is recorded so it can be referenced after the battle.
            MainData.SaveData.System.MusicBeforeBattle = MainData.SaveData.System.CurrentMusic;
            SoundEffects.PlayBeginBattleSound();
            Troop troop = Database.Troops.FirstOrDefault(x => x.Id == GameTemp.QueuedBattle.Value.TroopId);
            // When no troop matches, an error is logged and no battle scene starts. The queued
            // battle is still cleared below, so it is not retried every frame.
            if (troop == null)
            {
                Logging.LogError("Troop not found, ID: " + GameTemp.QueuedBattle.Value.TroopId + ", skipping combat"); 
            }
            else
            {
                if (TransitionManager.ScreenErased || TransitionManager.IsErasingScreen)
                {
                    _eraseScreenAfterBattle = true;
                }

                MainData.GamePlayer.AbortAnimation();
                TransitionToScene(new BattleScene(troop,
                    GameTemp.QueuedBattle.Value.CanEscapeOverride,
                    GameTemp.QueuedBattle.Value.BattleMapOverrideId),
                    DEFAULT_MENU_TRANSITION_OUT_TIME, false);
            }

            // Set in both cases, so the Pause caused by this transition keeps weather running.
            _dontPauseWeather = true;
            GameTemp.QueuedBattle = null;
        }

        private void OpenShopMenu()
        {
            TransitionToScene(
                new ShopMenu(GameTemp.QueuedShopMenu.Value.MapId,
                    GameTemp.QueuedShopMenu.Value.EventId,
                    GameTemp.QueuedShopMenu.Value.VendorId,
                    GameTemp.QueuedShopMenu.Value.IsSellMode), 0.4f);
            // The queue entry is cleared after the transition call, so each request is handled
            // once.
            GameTemp.QueuedShopMenu = null;
        }

        private void OpenSpecClassSelectionMenu()
        {
            TransitionToScene(
                new SpecClassSelectionMenu(GameTemp.QueuedSpecClassSelectionMenu.Value.Actor));
            GameTemp.QueuedSpecClassSelectionMenu = null;
        }

        private void OpenLevelUpMenu()
        {
            TransitionToScene(
                new LevelUpScreen(GameTemp.LevelUpCharacters));
            // Clearing the list keeps the level-up check in Update from opening the screen again.
            GameTemp.LevelUpCharacters.Clear();
        }

        private void OpenMapMenu()
        {
            GameTemp.QueuedMap = false;
            SoundEffects.PlayDecision();
            TransitionToScene(
                new MapMenu(), 0f, false);
        }

        private void OpenTeleportMenu()
        {
            SoundEffects.PlayDecision();
            TransitionToScene(
                new TeleportMenu(GameTemp.QueuedTeleportMenu.Value.TeleporterId), 0.4f, false);
            GameTemp.QueuedTeleportMenu = null;
        }

        private void OpenPartyMenu()
        {
            GameTemp.QueuedPartyMenu = false;
            SoundEffects.PlayDecision();
            TransitionToScene(
                new PartyMenu(), 0.4f);
        }

        protected override void Update()
        {
            base.Update();
            
            // A pending reset ends the frame before any other update.
            if (GameTemp.ResetPending)
            {
                GameTemp.ResetPending = false;
                PlayerSettings.Reset();
                return;
            }

            if (_resumeWeatherAndParticleEffectsNextFrame)
            {
                _resumeWeatherAndParticleEffectsNextFrame = false;
                _screen.ResumeWeather();
                _screen.ResumeNonWeatherParticleEffects();
            }

            UpdateAutosave();
            UpdateGamePause();

            // While frozen for chat, only notifications, the screen and chat update; the map and
            // sprites stand still.
            if (_everythingPausedForChat)
            {
                _screen.UpdateNotifications();
                _screen.Update();
                _chatWindow.Update();
                return;
            }

            // Both branches run the same map, sprite, cloud, border, panorama and chat updates.
            // Only the non-transitioning branch goes on to poll queued requests, so no new scene
            // starts during a transition.
            if (TransitionManager.IsTransitioning)
            {
                _gameMap.Update();
                _screen.UpdateNotifications();
                Spriteset.Update();
                _gameMap.UpdateClouds(_screen);
                _gameMap.UpdateBorders(_gameMap.Map, Spriteset.Tilemap);
                _gameMap.UpdatePanoramas();
                _chatWindow.Update();
            }
            else
            {
                _gameMap.Update();
                _screen.UpdateNotifications();
                Spriteset.Update();
                _gameMap.UpdateClouds(_screen);
                _gameMap.UpdateBorders(_gameMap.Map, Spriteset.Tilemap);
                _gameMap.UpdatePanoramas();
                _chatWindow.Update();

                // Queued requests wait while a message or the chat window is visible.
                if (GameMessage.Visible || _chatWindow.Visible)
                {
                    return;
                }

                // Requests wait while the player is moving. The else-if order sets priority: map,
                // teleport, party, shop, specialization class, battle, settings, then level-up.
                if (!MainData.GamePlayer.IsMoving)
                {
                    bool menuOpened = false;

                    if (GameTemp.QueuedMap)
                    {
                        OpenMapMenu();
                        menuOpened = true;
                    }
                    else if (GameTemp.QueuedTeleportMenu != null)
                    {
                        OpenTeleportMenu();
                        menuOpened = true;
                    }
                    else if (GameTemp.QueuedPartyMenu)
                    {
                        // A screenshot for the save is captured before the party menu opens.
                        _autosaveMonitor.CaptureScreenshotForSave();
                        OpenPartyMenu();
                        menuOpened = true;
                    }
                    else if (GameTemp.QueuedShopMenu.HasValue)
                    {
                        OpenShopMenu();
                        menuOpened = true;
                    }
                    else if (GameTemp.QueuedSpecClassSelectionMenu != null)
                    {
                        // When ShowTutorial returns true, the frame ends and the request stays
                        // queued for a later frame.
                        if (_gameMap.ShowTutorial(Tutorials.SpecializationClassSelection))
                        {
                            return;
                        }

                        OpenSpecClassSelectionMenu();
                        menuOpened = true;
                    }
                    else if (GameTemp.QueuedBattle != null)
                    {
                        RunBattle();
                        menuOpened = true;
                    }
                    else if (GameTemp.QueuedSettingsMenu)
                    {
                        GameTemp.QueuedSettingsMenu = false;
                        SoundEffects.PlayDecision();
                        TransitionToScene(new SettingsMenu(), 0.4f);
                        menuOpened = true;
                    }
                    else if (GameTemp.LevelUpCharacters.Count > 0 &&
                        MainData.GamePlayer.IsMovable && 
                        !_gameMap.Interpreter.IsRunning &&
                        !_gameMap.IsAnyEventStarting)
                    {
                        // Counts down only while every level-up condition above holds. Frames
                        // where a condition fails leave the counter where it is.
                        if (_frameDelayBeforeOpeningMenu > 0)
                        {
                            _frameDelayBeforeOpeningMenu--;
                        }
                        else
                        {
                            OpenLevelUpMenu();
                            _frameDelayBeforeOpeningMenu = FRAME_DELAY_BEFORE_SHOWING_LEVEL_UP_MENU;
                            menuOpened = true;
                        }
                    }

                    // Any opened scene hides the autosave message.
                    if (menuOpened)
                    {
                        _autosaveMonitor.HideSaveMessage();
                    }
                }
            }
        }

        public override void ToggleVisibility(bool visible)
        {
            base.ToggleVisibility(visible);

            // Visibility is passed to the sprite set, the map and the autosave monitor, and
            // pending notifications are then cleared.
            Spriteset.Visible = visible;
            _gameMap.Visible = visible;
            _autosaveMonitor.Visible = visible;

            _screen.ClearNotifications();
        }

        /// <summary>
        /// Releases the sprite set, the map, pictures, weather, the chat window and the autosave
        /// monitor.
        /// </summary>
        public override void Dispose()
        {
            Spriteset.Dispose();
            _gameMap.Dispose();
            _screen.DestroyPictures();
            _screen.StopWeather();
            _chatWindow.Dispose();
            _autosaveMonitor.Dispose();
        }
    }
}
