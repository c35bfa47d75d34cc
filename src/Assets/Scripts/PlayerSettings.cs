/*
 * Acts as the game's static hub. Run boots the engine pieces and picks a starting scene from the
 * game configuration on disk. MainLoop is then driven once per frame to handle debug and
 * localization-testing hotkeys, update transitions, audio, achievements and input, and advance the
 * current scene. Save loading, resets to the title screen and error modals all go through here and
 * share the cached map, game manager and input objects. Run must be called before MainLoop or any
 * reset or load, because those use the game manager it stores.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Config;
using Assets.Scripts.Data;
using Assets.Scripts.Data.GameConfig;
using Assets.Scripts.Data.Save;
using Assets.Scripts.Game;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.Scenes;
using Assets.Scripts.Serialization;
using Assets.Scripts.Testing;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Menus;
using UnityEngine;

namespace Assets.Scripts
{
    public static class PlayerSettings
    {
        public const string VERSION = "v1.01";
        public const string EPILOGUE_PLAYTHROUGH_GUID = "epilogue";
        public const int TILE_SIZE = 16;
        public const int SCREEN_TILE_WIDTH = 256;

        public static long RefreshRateAnomalyCount = 0;

        private static CultureInfo _cultureInfo;
        /// <summary>
        /// Created on first access as the fixed en-US culture and then cached, so formatting does
        /// not follow the machine's locale.
        /// </summary>
        public static CultureInfo CultureInfo
        {
            get
            {
                if (_cultureInfo == null)
                {
                    _cultureInfo = CultureInfo.CreateSpecificCulture("en-US");
                }
                return _cultureInfo;
            }
        }

        /// <summary>
        /// Equals TILE_SIZE divided by the aspect-ratio scale for scales 1, 2 and 4, giving 16, 8
        /// and 4. Any other scale, such as 3, falls back to 8.
        /// </summary>
        public static int WorldPixelSize
        {
            get
            {
                if (ForceAspectRatio.Scale == 1 || ForceAspectRatio.Scale == 2 || ForceAspectRatio.Scale == 4)
                {
                    return TILE_SIZE / ForceAspectRatio.Scale;
                }
                return 8;
            }
        }

        /// <summary>
        /// Size of one screen pixel in tile units; at scale 2 this is 1 / 16 / 2 = 0.03125.
        /// </summary>
        public static float PixelSize => 1f / TILE_SIZE / ForceAspectRatio.Scale;

        /// <summary>
        /// Set only by the keypad combo in MainLoop, and only ever to true.
        /// </summary>
        public static bool LqaEnabled { get; private set; }

        /// <summary>
        /// Progress of the hotkey combo: whether a combo is in progress, and which digit key is
        /// expected next (2 to 5, or 0 after a finished DorretraDebug combo).
        /// </summary>
        private static bool _listeningForLqaCombo = false;
        private static int _nextLqaComboKey = 0;

        /// <summary>
        /// Per-difficulty multipliers. Normal and Story share the same values, and Expert leaves
        /// damage and HP unscaled.
        /// </summary>
        public const float ExpertModeDamageMultiplier = 1f;
        public const float HardModeDamageMultiplier = 0.8f;
        public const float NormalModeDamageMultiplier = 0.7f;
        public const float StoryModeDamageMultiplier = 0.7f;

        public const float ExpertModeHpMultiplier = 1f;
        public const float HardModeHpMultiplier = 0.9f;
        public const float NormalModeHpMultiplier = 0.8f;
        public const float StoryModeHpMultiplier = 0.8f;

        /// <summary>
        /// ThroughButtonEnabled is forced on every frame in beta builds. InvulnerabilityEnabled is
        /// switched on together with LQA mode.
        /// </summary>
        public static bool ThroughButtonEnabled = false;
        public static bool InvulnerabilityEnabled = false;

        /// <summary>
        /// Set only while holding DebugSpeed has raised the speed. Releasing the button then
        /// restores speed 1 without undoing speeds chosen with keypad plus and minus.
        /// </summary>
        private static bool _speedUpToggled;
        private static GameConfiguration _gameConfiguration = null;

        /// <summary>
        /// Loaded lazily from disk on first access, and only the first entry of the loaded array is
        /// used. A default instance is made when the data is null or empty. ReloadGameConfiguration
        /// drops the cache, so the next access reads the disk again.
        /// </summary>
        public static GameConfiguration GameConfiguration
        {
            get
            {
                if (_gameConfiguration == null)
                {
                    var data = new GameConfigurationContainer().LoadFromDisk().Data;
                    if (data != null && data.Length > 0)
                    {
                        _gameConfiguration = data[0];
                    }
                    else
                    {
                        _gameConfiguration = new GameConfiguration();
                    }
                }

                return _gameConfiguration;
            }
        }

        /// <summary>
        /// Assigned only in the static constructor, and left null when the application is not
        /// playing.
        /// </summary>
        public static readonly SaveCreator SaveCreator;

        private static GameManager _gameManager;

        private static readonly GameInput _gameInput;
        private static GameMap _gameMap;

        /// <summary>
        /// True when player data exists with at least one party member. It gates the F4 tools
        /// window.
        /// </summary>
        public static bool PlaythroughCurrentlyActive => MainData.PlayerData != null
                && MainData.PlayerData.Party.Length > 0;
        public static bool UsePlayerPresets { get; private set; }

        public static bool ShowingLqaTools;
        public static bool ShowingBugReport;

        public static bool CullMapMeshes = false;

        /// <summary>
        /// Only one error modal can be pending at a time; MainLoop shows it and clears these
        /// fields.
        /// </summary>
        private static string[] _queuedErrorLines;
        private static string[][] _queuedErrorParameters;


        /// <summary>
        /// Outside play mode this returns at once, so SaveCreator and the input object stay null.
        /// </summary>
        static PlayerSettings()
        {
            if (!Application.isPlaying) return;

            SaveCreator = new SaveCreator();
            _gameInput = new GameInput();
            GameInput.Instance.InputManager.UpdateTouchSettings();
            GameInput.Instance.InputManager.DisableTouchControls();
        }

        /// <summary>
        /// The first queued error wins: further calls are ignored until MainLoop has shown it.
        /// Parameters may be null.
        /// </summary>
        public static void QueueErrorModal(string[] messageLines, string[][] messageParameters = null)
        {
            if (_queuedErrorLines != null) return;

            _queuedErrorLines = messageLines;
            _queuedErrorParameters = messageParameters;
        }

        private static void ShowErrorModal()
        {
            GameScene.TransitionToScene(new ErrorNotificationScene(_queuedErrorLines, _queuedErrorParameters), 0f);
            // Clearing after the transition lets a new error be queued.
            _queuedErrorLines = null;
            _queuedErrorParameters = null;
        }

        public static void ReloadGameConfiguration()
        {
            // The next GameConfiguration access reloads from disk.
            _gameConfiguration = null;
        }

        public static void ShowBugReportModal(string title, string description)
        {
            // This method never clears the flag, so no second modal opens here until other code
            // resets ShowingBugReport.
            if (ShowingBugReport) return;
            ShowingBugReport = true;
            BugReportHandler.ShowBugReportModal(title, description);
        }

        /// <summary>
        /// Order matters here. Debug and test hotkeys run first, then transitions, audio and
        /// achievements, then input. A pending error modal or a pausing transition ends the frame
        /// before the scene runs; otherwise the current scene is updated PlaySpeed times.
        /// </summary>
        public static void MainLoop()
        {
            if (PlatformSettings.BetaEnabled)
            {
                ThroughButtonEnabled = true;

                // While the bug report is open, the rest of the frame is skipped, including
                // transitions, audio and scene updates.
                if (ShowingBugReport) return;

                // F5 opens an empty bug report, except while the test tools window is showing.
                if (UnityEngine.Input.GetKeyDown(KeyCode.F5) && !ShowingLqaTools)
                {
                    ShowingBugReport = true;
                    BugReportHandler.ShowBugReportModal("", "");
                    return;
                }

                // In toggle mode each DebugSpeed trigger flips the speed between 1 and 4.
                // Otherwise keypad plus and minus step it within 1 to 10, and holding DebugSpeed
                // forces 4 until release.
                if (PlatformSettings.DebugSpeedTogglesWhenPressed)
                {
                    if (_gameInput.IsTriggered(GameButton.DebugSpeed))
                    {
                        _gameManager.PlaySpeed = _gameManager.PlaySpeed == 4 ? 1 : 4;
                    }
                }
                else if (UnityEngine.Input.GetKeyDown(KeyCode.KeypadPlus) && _gameManager.PlaySpeed < 10)
                {
                    _gameManager.PlaySpeed++;
                }
                else if (UnityEngine.Input.GetKeyDown(KeyCode.KeypadMinus) && _gameManager.PlaySpeed > 1)
                {
                    _gameManager.PlaySpeed--;
                }
                else if (_gameInput.IsPressed(GameButton.DebugSpeed))
                {
                    _speedUpToggled = true;
                    _gameManager.PlaySpeed = 4;
                }
                else if (_speedUpToggled)
                {
                    // Reached on the first frame DebugSpeed is no longer held and no plus or minus
                    // key is pressed, so normal speed is restored once.
                    _speedUpToggled = false;
                    _gameManager.PlaySpeed = 1;
                }
            }

            // Pressing 1, 2, 3, 4, 5 in order (top row or keypad), each on its own frame, enables
            // LQA mode. Ending with 0 instead of 5 toggles DorretraDebug. Frames with no key
            // pressed keep waiting, and any other key aborts the combo.
            if (PlatformSettings.LqaHotkeysEnabled)
            {
                if (!_listeningForLqaCombo
                        && (UnityEngine.Input.GetKeyDown(KeyCode.Keypad1) || UnityEngine.Input.GetKeyDown(KeyCode.Alpha1)))
                {
                    _listeningForLqaCombo = true;
                    _nextLqaComboKey = 2;
                }
                else if (_listeningForLqaCombo)
                {
                    // Input is refreshed first so the key list reflects this frame.
                    GameInput.Instance.Update();
                    var keysDown = GameInput.Instance.GetAllKeysDown().ToList();

                    if (_nextLqaComboKey == 2 && (keysDown.Contains(KeyCode.Keypad2) || keysDown.Contains(KeyCode.Alpha2))
                        || _nextLqaComboKey == 3 && (keysDown.Contains(KeyCode.Keypad3) || keysDown.Contains(KeyCode.Alpha3))
                        || _nextLqaComboKey == 4 && (keysDown.Contains(KeyCode.Keypad4) || keysDown.Contains(KeyCode.Alpha4))
                        || _nextLqaComboKey == 5 && (keysDown.Contains(KeyCode.Keypad5) || keysDown.Contains(KeyCode.Alpha5))
                        || (_nextLqaComboKey == 5 && (keysDown.Contains(KeyCode.Keypad0) || keysDown.Contains(KeyCode.Alpha0))))
                    {
                        // After 1, the keys 2, 3 and 4 raise the expected key to 5. Pressing 5 or
                        // 0 then makes it 6, which completes the combo.
                        _nextLqaComboKey++;
                        if (_nextLqaComboKey > 5)
                        {
                            // Expected key 0 matches no branch above. After the DorretraDebug
                            // toggle, listening stays on, and the next key press simply ends it.
                            _nextLqaComboKey = 0;

                            if (keysDown.Contains(KeyCode.Keypad0) || keysDown.Contains(KeyCode.Alpha0))
                            {
                                var result = !ForceAspectRatio.DorretraDebug;
                                ForceAspectRatio.DorretraDebug = result;
                                Logging.LogMessage("Dorretra debug enabled: " + result);
                            }
                            else
                            {
                                // Finishing with 5 also turns on invulnerability.
                                _listeningForLqaCombo = false;
                                LqaEnabled = true;
                                InvulnerabilityEnabled = true;
                                Logging.LogMessage("LQA mode enabled");
                            }
                        }
                    }
                    else if (keysDown.Count > 0)
                    {
                        _listeningForLqaCombo = false;
                    }
                }
            }
            // Function-key tools work only once LQA mode is on. F1 and F2 switch the language and
            // store the choice in the custom settings. F3 reloads the localization file and
            // refreshes text and tooltips already on screen.
            if (LqaEnabled)
            {
                if (UnityEngine.Input.GetKeyDown(KeyCode.F1))
                {
                    CustomSettings.Language = Language.English;
                    Localization.SetLanguage(Language.English);
                }
                else if (UnityEngine.Input.GetKeyDown(KeyCode.F2))
                {
                    CustomSettings.Language = Language.Japanese;
                    Localization.SetLanguage(Language.Japanese);
                }
                else if (UnityEngine.Input.GetKeyDown(KeyCode.F3))
                {
                    Localization.ReimportLocalizationFile();

                    TextBlock.RefreshAllText();
                    ButtonTooltip.RefreshAllTooltips();
                }
                else if (UnityEngine.Input.GetKeyDown(KeyCode.F4) && !ShowingLqaTools && !ShowingBugReport && PlaythroughCurrentlyActive)
                {
                    // The tools window is refused while either modal is showing or no playthrough
                    // is active. This flag also stops game input updates below.
                    ShowingLqaTools = true;
                    LqaTools.ShowModal();
                }
            }

            TransitionManager.Update();

            AudioInterface.Update();

            AchievementHandler.Update();

            // Game input is frozen while the test tools window is up.
            if (!ShowingLqaTools)
            {
                _gameInput.Update();
            }

            // A pending error modal takes over this frame, and the scene is not updated.
            if (_queuedErrorLines != null)
            {
                ShowErrorModal();
                return;
            }

            // Scenes that ask to pause during transitions get no updates until the transition
            // ends.
            if (TransitionManager.IsTransitioning && GameScene.CurrentScenePauseWhileTransitioning)
            {
                return;
            }

            // Fast-forward repeats the scene update; for example, PlaySpeed 4 runs four scene
            // updates per frame.
            for (int i = 0; i < _gameManager.PlaySpeed; i++)
            {
                GameScene.UpdateCurrentScene();
            }
        }

        /// <summary>
        /// The title screen is skipped when no language has been chosen yet or no save file exists.
        /// </summary>
        public static void ShowTitleScreen(bool preselectEpilogue = false)
        {
            IOWrapper.BeginOperation();
            // A save exists when any .json file in the save folder has a name starting with
            // Autosave or Save. The lookup sits between BeginOperation and EndOperation.
            var saveFileExists = IOWrapper.GetFiles(IOWrapper.GetSaveFilePath(), "*.json")
                .FirstOrDefault(f =>
                    IOWrapper.GetFileName(f).StartsWith("Autosave")
                    || IOWrapper.GetFileName(f).StartsWith("Save")) != null;
            IOWrapper.EndOperation();

            var skipTitle = !CustomSettings.HasSelectedLanguage || !saveFileExists;

            GameScene.ReplaceAllScenes(
                new TitleScreen(GameScreen.Instance, skipTitle, preselectEpilogue), true);
        }

        /// <summary>
        /// Stores the game manager used by MainLoop and the reset paths, then sets up scenes,
        /// screen and core data. It starts in the first configured debug mode found in the order
        /// below, and falls back to the splash screen.
        /// </summary>
        public static void Run(GameManager gameManager)
        {
            _gameManager = gameManager;

            CullMapMeshes = GameConfiguration.CullMapMeshes;

            GameScene.Init();
            GameScreen.Init();
            InitCoreComponents();

            if (GameConfiguration.StartByVendor)
            {
                // The vendor start uses a fixed map id and tile position rather than the
                // configured start map.
                DebugStartOnMap(GameConfiguration.PlayerPresetsId, 14, 10, 89);
            }
            else if (GameConfiguration.BattleTest && GameConfiguration.BattleTestTroopId > 0)
            {
                // Battle testing needs a positive troop id; otherwise the chain goes on to the
                // next checks.
                BattleTest(GameConfiguration.PlayerPresetsId,
                    GameConfiguration.BattleTestTroopId,
                    GameConfiguration.BattleAutoScoutEverything,
                    GameConfiguration.BattleTestDifficultyMode);
            }
            else if (GameConfiguration.DebugQuestMenu)
            {
                DebugQuestMenu();
            }
            else if (GameConfiguration.DebugShopMenu)
            {
                DebugShopMenu(GameConfiguration.PlayerPresetsId);
            }
            else if (GameConfiguration.DebugMapMenu)
            {
                DebugMapMenu();
            }
            else if (GameConfiguration.DebugPartyMenu)
            {
                DebugPartyMenu(GameConfiguration.PlayerPresetsId);
            }
            else if (GameConfiguration.DebugStatusMenu)
            {
                DebugStatusMenu(GameConfiguration.PlayerPresetsId);
            }
            else if (GameConfiguration.DebugTeleportMenu)
            {
                DebugTeleportMenu();
            }
            else if (GameConfiguration.DebugCraftingMenu)
            {
                DebugCraftingMenu(GameConfiguration.PlayerPresetsId);
            }
            else if (GameConfiguration.DebugItemMenu)
            {
                DebugItemMenu(GameConfiguration.PlayerPresetsId);
            }
            else if (GameConfiguration.DebugSettingsMenu)
            {
                DebugSettingsMenu();
            }
            else if (GameConfiguration.DebugSkillsMenu)
            {
                DebugSkillsMenu(GameConfiguration.PlayerPresetsId);
            }
            else if (GameConfiguration.SkipTitleScreen && GameConfiguration.StartMapId > 0)
            {
                // Starting directly on a map requires both SkipTitleScreen and a positive
                // StartMapId.
                DebugStartOnMap(
                        GameConfiguration.PlayerPresetsId,
                        GameConfiguration.StartMapId,
                        GameConfiguration.StartMapTileX,
                        GameConfiguration.StartMapTileY);
            }
            else
            {
                GameScene.TransitionToScene(new Scenes.SplashScreen(GameConfiguration.SkipSplashScreen), 0f, false);
            }
        }

        private static void InitCoreComponents()
        {
            // Localization and the database are set up before the map is created and MainData is
            // reset against the screen and this map.
            Localization.Initialize();
            Database.Initialize();

            _gameMap = new GameMap(GameScreen.Instance);

            MainData.Reset(GameScreen.Instance, _gameMap);
        }

        public static void Reset(bool preselectEpilogue = false, bool dontStopAudio = false)
        {
            // Optionally leaves audio playing, then returns to the title screen, passing
            // preselectEpilogue on to it.
            ResetMapComponents();

            if (!dontStopAudio)
            {
                AudioInterface.StopAllSounds();
                AudioInterface.StopAllAmbient();
                AudioInterface.StopMusic();
            }

            ShowTitleScreen(preselectEpilogue);
        }

        /// <summary>
        /// The old map is disposed before a fresh one is built, so MainData is rebound to the new
        /// instance. Run must already have set the game manager.
        /// </summary>
        private static void ResetMapComponents()
        {
            GameScreen.Reset();

            if (_gameMap != null)
            {
                _gameMap.Dispose();
            }

            _gameMap = new GameMap(GameScreen.Instance);
            MainData.Reset(GameScreen.Instance, _gameMap);

            // Streaming polls are cleared only when the manager has a poll manager.
            if (_gameManager.StreamingPollManager != null)
            {
                _gameManager.StreamingPollManager.ClearAllPolls();
            }
        }

        public static Data.Map LoadMap(int mapId)
        {
            return MapFileReader.LoadMap(mapId);
        }

        /// <summary>
        /// Loads the newest save of the given playthrough, or returns to the title screen when it
        /// has none.
        /// </summary>
        public static void LoadLastSave(string playthroughId)
        {
            var lastSaveFile = LoadMenu.GetLatestSaveForPlaythrough(playthroughId);

            if (lastSaveFile == null)
            {
                Reset();
                return;
            }

            LoadSavegame(lastSaveFile.FileName);
        }

        /// <summary>
        /// Rebuilds the game from a save file. Achievements stay disabled for the whole load and
        /// are re-enabled at the end, whether or not loading worked. Any exception ends in a reset
        /// to the title screen with the platform's load-failure message shown on top.
        /// </summary>
        public static void LoadSavegame(string filename)
        {
            GameScene.ClearAllScenes();
            AchievementHandler.DisableAchievements();

            // A fresh map and MainData are built before the save data is applied on top.
            ResetMapComponents();
            var loadFailed = false;
            try
            {
                var saveFile = new DataFileReader(string.Empty).Load(filename);
                // A null result is turned into an exception so it takes the same failure path.
                if (saveFile == null) throw new Exception();

                MainData.LoadFromSave(saveFile);
                MainData.PlaythroughId = saveFile.MetaData.PlaythroughId;

                // Saved variables are 0-based while variable ids start at 1: Variables[4] = 7 sets
                // variable 5 to 7. Zero entries are skipped.
                for (int i = 0; i < MainData.SaveData.System.Variables.Length; i++)
                {
                    if (MainData.SaveData.System.Variables[i] == 0) continue;
                    MainData.SetVariable(i + 1, MainData.SaveData.System.Variables[i]);
                }

                // Only switches stored as true are applied.
                for (int i = 0; i < MainData.SaveData.System.Switches.Length; i++)
                {
                    if (MainData.SaveData.System.Switches[i])
                    {
                        MainData.SetSwitch(i + 1, true);
                    }
                }

                MainData.PlayerData.LoadFromSave(GameScreen.Instance, GameMap.Instance);

                var mapId = saveFile.PlayerLocation.MapId;
                var map = LoadMap(mapId);
                // The map id from the save is copied onto the loaded map object.
                map.Id = mapId;

                _gameMap.SetupFromSave(map);

                AudioInterface.StopAllSounds();
                AudioInterface.StopAllAmbient();
                // Current music fades out over 1000 ms. Then the saved track fades in with its own
                // volume and tempo, or the map's BGM starts when no track was saved.
                AudioInterface.FadeMusic(1000, false);

                if (MainData.SaveData.System.CurrentMusic != null)
                {
                    AudioInterface.PlayMusic(
                        clipName: MainData.SaveData.System.CurrentMusic.name,
                        volume: MainData.SaveData.System.CurrentMusic.volume,
                        tempo: MainData.SaveData.System.CurrentMusic.tempo,
                        fadeInMs: 1000,
                        loop: true);
                }
                else
                {
                    _gameMap.PlayBgm();
                }

                GameScreen.Instance.SetupAfterLoad();

                // When switch 2977 is set, crafting recipe 146 is added at load.
                if (MainData.GetSwitch(2977))
                {
                    MainData.PlayerData.AddCraftingRecipe(146);
                }

                // The map scene is marked as loaded from a save, added, and started.
                var sceneMap = new SceneMap(loadedFromSave: true, GameMap.Instance, GameScreen.Instance);
                GameScene.AddScene(sceneMap);
                sceneMap.Start();
            }
            catch (Exception ex)
            {
                loadFailed = true;
                Logging.LogMessage("Failed to load.  Reason: " + ex);
            }

            // On failure the partly built scenes are cleared, the game returns to the title
            // screen, and the error scene opens from there.
            if (loadFailed)
            {
                GameScene.ClearAllScenes();
                Reset();
                GameScene.TransitionToScene(new ErrorNotificationScene(PlatformSettings.LoadFailureMessage), 0f);
            }

            AchievementHandler.EnableAchievements();
        }

        /// <summary>
        /// Each debug menu starter builds the party, items or other data its menu needs, then
        /// replaces all scenes with that menu alone.
        /// </summary>
        private static void DebugPartyMenu(int playerPresetsId)
        {
            DebugPopulateParty(playerPresetsId);
            DebugAddItems();

            GameScene.ReplaceAllScenes(new PartyMenu());
        }

        private static void DebugQuestMenu()
        {
            DebugAddQuests();

            GameScene.ReplaceAllScenes(new QuestMenu());
        }

        private static void DebugMapMenu()
        {
            GameScene.ReplaceAllScenes(new MapMenu());
        }

        private static void DebugTeleportMenu()
        {
            // Sets variables 322 through 333 to 9; the bound 334 is exclusive.
            for (int i = 322; i < 334; i++)
            {
                MainData.SetVariable(i, 9);
            }

            GameScene.ReplaceAllScenes(new TeleportMenu(1));
        }

        private static void DebugShopMenu(int playerPresetsId)
        {
            DebugPopulateParty(playerPresetsId);
            DebugAddItems();
            // Tier-1 potions are marked as learned before the shop opens.
            MainData.PlayerData.LearnedTier1Potions = true;

            GameScene.ReplaceAllScenes(new ShopMenu(0, 0, 28, false));
        }

        private static void DebugSkillsMenu(int playerPresetsId)
        {
            DebugPopulateParty(playerPresetsId);
            DebugAddItems();

            GameScene.ReplaceAllScenes(new SkillsMenu());
        }

        private static void DebugStatusMenu(int playerPresetsId)
        {
            DebugPopulateParty(playerPresetsId);
            DebugAddItems();

            GameScene.ReplaceAllScenes(new StatusMenu(null));
        }

        private static void DebugSettingsMenu()
        {
            GameScene.ReplaceAllScenes(new SettingsMenu());
        }

        private static void DebugItemMenu(int playerPresetsId)
        {
            DebugPopulateParty(playerPresetsId);
            DebugAddItems();

            GameScene.ReplaceAllScenes(new ItemMenu());
        }

        private static void DebugCraftingMenu(int playerPresetsId)
        {
            DebugPopulateParty(playerPresetsId);
            DebugAddItems();
            DebugAddRecipes();

            GameScene.ReplaceAllScenes(new CraftingMenu());
        }

        /// <summary>
        /// Marks tutorials as seen, prepares the party and items, can mark every enemy as scouted,
        /// and applies the difficulty before the troop's battle opens.
        /// </summary>
        private static void BattleTest(
            int playerPresetsId,
            int battleTestTroopId,
            bool battleAutoScoutEverything,
            DifficultyMode difficultyMode)
        {
            DebugDisableTutorials();
            DebugPopulateParty(playerPresetsId);
            DebugAddItems();

            if (battleAutoScoutEverything)
            {
                foreach (var enemy in Database.Enemies)
                {
                    MainData.PlayerData.AddScoutedEnemy(enemy.Id);
                }
            }

            MainData.PlayerData.DifficultyMode = difficultyMode;

            // First throws InvalidOperationException when no troop has the configured id.
            var troop = Database.Troops.First(x => x.Id == battleTestTroopId);

            GameScene.ReplaceAllScenes(new BattleScene(troop));
        }

        /// <summary>
        /// Does nothing unless StartWithAllItems is set. Then it gives 5000 gold and
        /// AmountOfEachItem of every database item, skipping quest items and five fixed item ids
        /// unless their own flags allow them.
        /// </summary>
        private static void DebugAddItems()
        {
            if (GameConfiguration.StartWithAllItems)
            {
                MainData.PlayerData.Gold = 5000;
                foreach (var item in Database.Items)
                {
                    if (item.ItemType == ItemType.Quest && !GameConfiguration.StartWithAllQuestItems) continue;
                    if (!GameConfiguration.StartWithAllSkillStones
                        && (item.Id == 1260 || item.Id == 1259
                            || item.Id == 1262 || item.Id == 1261 || item.Id == 1099)) continue;
                    MainData.PlayerData.AddItem(item.Id, GameConfiguration.AmountOfEachItem, true, false);
                }
            }
        }

        private static void DebugAddRecipes()
        {
            if (GameConfiguration.StartWithAllRecipes)
            {
                foreach (var recipe in Database.CraftingRecipes)
                {
                    MainData.PlayerData.AddCraftingRecipe(recipe.Id);
                }
            }
        }

        private static void DebugAddQuests()
        {
            if (GameConfiguration.StartWithAllQuests)
            {
                foreach (var quest in Database.Quests)
                {
                    MainData.PlayerData.AddQuest(new Data.Quests.QuestStatus() {QuestId = quest.Id});
                }
            }
        }

        private static void DebugDisableTutorials()
        {
            // Every Tutorials value is marked as already viewed.
            MainData.PlayerData.TutorialsViewed = Enum.GetValues(typeof(Tutorials)).Cast<Tutorials>().ToArray();
        }

        /// <summary>
        /// Starts a session directly on a map at the given tile with a debug party, items, recipes
        /// and quests, autosave off, and a new random playthrough id.
        /// </summary>
        private static void DebugStartOnMap(
            int playerPresetsId,
            int mapId,
            int tileX,
            int tileY)
        {
            if (!GameConfiguration.ShowTutorialMessages)
            {
                DebugDisableTutorials();
            }

            DebugPopulateParty(playerPresetsId);
            DebugAddItems();
            DebugAddRecipes();
            DebugAddQuests();

            MainData.GamePlayer.BlinkingEnabled = true;
            MainData.PlayerData.AutosaveDisabled = true;

            MainData.PlaythroughId = System.Guid.NewGuid().ToString();

            // The player is positioned and refreshed before the map is set up and its BGM started.
            MainData.GamePlayer.MoveTo(tileX, tileY);
            MainData.GamePlayer.Refresh();
            GameMap.Instance.Setup(LoadMap(mapId));
            GameMap.Instance.PlayBgm();

            // Switch 4988 is set on every debug map start.
            MainData.SetSwitch(4988, true);

            GameScene.ReplaceAllScenes(new SceneMap(false, GameMap.Instance, GameScreen.Instance));
        }

        /// <summary>
        /// Marks the session as using player presets. A preset id of 0 or less adds only actor 1.
        /// Otherwise First looks up the preset and throws if it is missing. Each included character
        /// maps to the first database actor whose name contains the preset's actor name.
        /// </summary>
        private static void DebugPopulateParty(int presetId)
        {
            UsePlayerPresets = true;
            if (presetId <= 0)
            {
                MainData.PlayerData.AddActor(1);
                return;
            }

            var preset = Database.PlayerPresets.First(x => x.Id == presetId);
            for (int i = 0; i < preset.CharacterPresets.Length; i++)
            {
                if (preset.CharacterPresets[i].IncludeActor)
                {
                    var characterId = Database.Actors
                        .FirstOrDefault(x => x.Name.Contains(preset.CharacterPresets[i].ActorName))
                        .Id;

                    MainData.PlayerData.AddActor(characterId);
                }
            }
        }
    }
}
