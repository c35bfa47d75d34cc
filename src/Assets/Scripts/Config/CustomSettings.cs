/*
 * Holds the user-adjustable options as static state shared by the whole game.
 * RestoreDefaultSettings assigns defaults, and SetInitialSettings calls it on first run after
 * marking FirstLaunch and defaulting the language. LoadFromSavedConfig copies a deserialized
 * SavedInputConfig into these properties. SaveCurrentConfigSettings does the reverse: it builds a
 * SavedInputConfig from the current values and the input manager's bindings and writes it as JSON.
 * The volume properties store nothing here and forward to AudioInterface. The colorblind and
 * tutorial flags are also mirrored into game switches in MainData.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using static Assets.Scripts.Input.GameMapping;
using Assets.Scripts.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Config
{
    /// <summary>
    /// Settings that can be changed by the end user (stored in game options, assumed to be followed universally)
    /// </summary>
    public static class CustomSettings
    {
        /// <summary>
        /// Defaults to 4; it is saved and loaded through the FlashItensity field.
        /// </summary>
        public static int FlashIntensity { get; set; }

        public static bool DisableWeather { get; set; }
        public static bool DisablePixelPerfect { get; set; }
        public static bool FastBattleAnimations { get; set; }
        public static HighlightColor HighlightColor { get; set; }

        /// <summary>
        /// The setter writes switch 4997 only when the value actually changes.
        /// </summary>
        private static bool _colorblindMode = false;
        public static bool ColorblindMode
        {
            get
            {
                return _colorblindMode;
            }
            set
            {
                if (_colorblindMode != value)
                {
                    _colorblindMode = value;
                    MainData.SetSwitch(4997, value);
                }
            }
        }

        private static bool _showTutorialMessages = false;
        /// <summary>
        /// Unlike ColorblindMode, this setter writes switch 16 on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public static bool ShowTutorialMessages
        {
            get
            {
                return _showTutorialMessages;
            }
            set
            {
                _showTutorialMessages = value;
                MainData.SetSwitch(16, value);
            }
        }

        public static bool AnchorTouchJoystick { get; set; }
        public static bool HideTouchJoystick { get; set; }
        public static bool HideTouchButtons { get; set; }
        public static bool EnableTouchForOk { get; set; }

        public static bool EpilogueUnlocked { get; set; }
        
        /// <summary>
        /// These are public fields. Only ForcedAspectRatio is saved and loaded here;
        /// CurrentAspectRatio is never written to the config file.
        /// </summary>
        public static AspectRatio ForcedAspectRatio;
        public static AspectRatio CurrentAspectRatio;

        public static int MapScrollSpeed { get; set; }

        public static bool FirstLaunch { get; set; }

        /// <summary>
        /// Each volume property reads and writes AudioInterface directly, so a value set here takes
        /// effect there at once.
        /// </summary>
        public static int MasterVolume
        {
            get { return AudioInterface.OverallVolumeLevel; }
            set { AudioInterface.OverallVolumeLevel = value; }
        }
        public static int MusicVolume
        {
            get { return AudioInterface.MusicVolumeLevel; }
            set { AudioInterface.MusicVolumeLevel = value; }
        }
        public static int AmbientVolume
        {
            get { return AudioInterface.AmbientVolumeLevel; }
            set { AudioInterface.AmbientVolumeLevel = value; }
        }
        public static int SoundEffectsVolume
        {
            get { return AudioInterface.SoundEffectsVolumeLevel; }
            set { AudioInterface.SoundEffectsVolumeLevel = value; }
        }

        public static bool HasSelectedLanguage { get; set; }
        private static Language _language = Language.Auto;
        /// <summary>
        /// The first read after Auto or RawText is stored replaces it with the platform default and
        /// keeps that result. Setting Auto again repeats this on the next read.
        /// </summary>
        public static Language Language
        {
            get
            {
                if (_language == Language.Auto || _language == Language.RawText)
                {
                    _language = PlatformSettings.DefaultLanguage;
                }
                return _language;
            }
            set
            {
                _language = value;
            }
        }

        private static List<GamepadConfiguration> _defaultGamepadConfigurations;
        private static List<GamepadConfiguration> _gamepadConfigurations;
        /// <summary>
        /// Built once, on the first read, from the platform flags, then cached. Later changes to
        /// those flags do not alter it, and the list is empty when no gamepad family is allowed.
        /// </summary>
        public static List<GamepadConfiguration> DefaultGamepadConfigurations
        {
            get
            {
                if (_defaultGamepadConfigurations == null)
                {
                    _defaultGamepadConfigurations = new List<GamepadConfiguration>();

                    if (PlatformSettings.AllowXboxGamepads)
                    {
                        _defaultGamepadConfigurations.Add(new GamepadConfiguration() { GamepadName = "Controller (Xbox 360 Wireless Receiver for Windows)", LayoutType = GamepadLayoutType.Xbox });
                        _defaultGamepadConfigurations.Add(new GamepadConfiguration() { GamepadName = "Controller (Xbox One For Windows)", LayoutType = GamepadLayoutType.Xbox });
                    }

                    if (PlatformSettings.AllowPlaystationGamepads)
                    {
                        _defaultGamepadConfigurations.Add(new GamepadConfiguration() { GamepadName = "Mayflash PS3 Game Controller Adapter", LayoutType = GamepadLayoutType.Playstation });
                        _defaultGamepadConfigurations.Add(new GamepadConfiguration() { GamepadName = "Wireless Controller", LayoutType = GamepadLayoutType.Playstation });
                        _defaultGamepadConfigurations.Add(new GamepadConfiguration() { GamepadName = "PS4", LayoutType = GamepadLayoutType.Playstation });
                    }

                    if (PlatformSettings.AllowNXGamepads)
                    {
                        _defaultGamepadConfigurations.Add(new GamepadConfiguration() { GamepadName = "Wireless Gamepad", LayoutType = GamepadLayoutType.Switch });
                        _defaultGamepadConfigurations.Add(new GamepadConfiguration() { GamepadName = "Pro Controller", LayoutType = GamepadLayoutType.Switch });
                        _defaultGamepadConfigurations.Add(new GamepadConfiguration() { GamepadName = "Joycon", LayoutType = GamepadLayoutType.Switch });
                    }
                }

                return _defaultGamepadConfigurations;
            }
        }
        /// <summary>
        /// Created empty on first use. It is refilled from the saved file only on platforms limited
        /// to predefined gamepads, but it is written on every save.
        /// </summary>
        public static List<GamepadConfiguration> GamepadConfigurations
        {
            get
            {
                if (_gamepadConfigurations == null)
                {
                    _gamepadConfigurations = new List<GamepadConfiguration>();
                }

                return _gamepadConfigurations;
            }
        }

        public static GamepadLayoutType DisplayButtons { get; set; }

        /// <summary>
        /// Used when no saved settings exist. A language chosen earlier is kept; otherwise the
        /// platform default is set before the defaults are applied.
        /// </summary>
        public static void SetInitialSettings(InputConfig inputConfigToPopulate)
        {
            FirstLaunch = true;
            if (!HasSelectedLanguage)
            {
                Language = PlatformSettings.DefaultLanguage;
            }
            RestoreDefaultSettings(inputConfigToPopulate);
        }

        /// <summary>
        /// Does not reset Language, HasSelectedLanguage, EpilogueUnlocked or the gamepad lists.
        /// Assigning ColorblindMode false writes its switch only if it was true, while
        /// ShowTutorialMessages always writes its switch.
        /// </summary>
        public static void RestoreDefaultSettings(InputConfig inputConfigToPopulate)
        {
            ForcedAspectRatio = AspectRatio.Automatic;
            MapScrollSpeed = 7;
            MasterVolume = 75;
            MusicVolume = 100;
            AmbientVolume = 75;
            SoundEffectsVolume = 100;
            FlashIntensity = 4;
            ColorblindMode = false;
            ShowTutorialMessages = true;

            AnchorTouchJoystick = true;
            HideTouchJoystick = false;
            HideTouchButtons = false;
            EnableTouchForOk = true;

            DisablePixelPerfect = PlatformSettings.PixelPerfectDefaultsToDisabled;
            DisableWeather = false;
            DisplayButtons = PlatformSettings.DefaultDisplayButtons;
            FastBattleAnimations = false;
            HighlightColor = HighlightColor.Blue;
        }

        public static void LoadFromSavedConfig(SavedInputConfig config)
        {
            FirstLaunch = config.FirstLaunch;

            // On platforms with limited video settings, the saved aspect ratio is ignored and
            // Automatic is used.
            ForcedAspectRatio = PlatformSettings.IncludeLimitedVideoSettings ? AspectRatio.Automatic : config.ForcedAspectRatio;
            AnchorTouchJoystick = config.AnchorTouchJoystick;
            HideTouchJoystick = config.HideTouchJoystick;
            HideTouchButtons = config.HideTouchButtons;
            EnableTouchForOk = config.EnableTouchForOk;

            EpilogueUnlocked = config.EpilogueUnlocked;

            MapScrollSpeed = config.MapScrollSpeed;
            MasterVolume = config.MasterVolume;
            MusicVolume = config.MusicVolume;
            AmbientVolume = config.AmbientVolume;
            SoundEffectsVolume = config.SoundEffectsVolume;
            FlashIntensity = config.FlashItensity;
            DisableWeather = config.DisableWeather;
            DisablePixelPerfect = config.DisablePixelPerfect;
            FastBattleAnimations = config.FastBattleAnimations;
            HighlightColor = config.HighlightColor;
            ColorblindMode = config.ColorblindMode;
            ShowTutorialMessages = config.ShowTutorialMessages;
            // HasSelectedLanguage is loaded before Language, so the check below uses the saved
            // flag.
            HasSelectedLanguage = config.HasSelectedLanguage;
            Language = config.Language;
            if (!HasSelectedLanguage)
            {
                Language = PlatformSettings.DefaultLanguage;
            }

            DisplayButtons = config.DisplayButtons;
            // Elsewhere the current list is left untouched; here its contents are replaced with
            // the saved entries, in file order.
            if (PlatformSettings.OnlyAllowPredefinedGamepads)
            {
                GamepadConfigurations.Clear();

                for (var i = 0; i < config.GamepadConfigurations.Length; i++)
                {
                    GamepadConfigurations.Add(config.GamepadConfigurations[i]);
                }
            }
        }

        /// <summary>
        /// Always stores FirstLaunch as false, so the next load no longer reports a first launch.
        /// Returns true only when the file was written without an exception.
        /// </summary>
        public static bool SaveCurrentConfigSettings()
        {
            InputConfig inputConfig = GameInput.Instance.InputManager.GetInputConfig();

            List<SavedInputMapping> mappings = new List<SavedInputMapping>();

            SavedInputConfig configSave = new SavedInputConfig()
            {
                FirstLaunch = false,
                ShowTutorialMessages = ShowTutorialMessages,
                ColorblindMode = ColorblindMode,
                HighlightColor = HighlightColor,

                EpilogueUnlocked = EpilogueUnlocked,
                AnchorTouchJoystick = AnchorTouchJoystick,
                HideTouchJoystick = HideTouchJoystick,
                HideTouchButtons = HideTouchButtons,
                EnableTouchForOk = EnableTouchForOk,

                MapScrollSpeed = MapScrollSpeed,
                MasterVolume = MasterVolume,
                MusicVolume = MusicVolume,
                AmbientVolume = AmbientVolume,
                SoundEffectsVolume = SoundEffectsVolume,
                FlashItensity = FlashIntensity,
                DisableWeather = DisableWeather,
                DisablePixelPerfect = DisablePixelPerfect,
                FastBattleAnimations = FastBattleAnimations,
                HasSelectedLanguage = HasSelectedLanguage,
                Language = Language,
                ForcedAspectRatio = ForcedAspectRatio
            };

            // Bindings are saved only where editing is allowed; otherwise InputMappings keeps the
            // empty array from the constructor. Each GameButton value with a non-null mapping is
            // copied as arrays of gamepad buttons and keyboard keys.
            if (PlatformSettings.CanEditKeyBindings)
            {
                foreach (object button in Enum.GetValues(typeof(GameButton)))
                {
                    GameButtonMapping gameMapping = inputConfig.GetMapping((GameButton)button);
                    if (gameMapping != null)
                    {
                        SavedInputMapping mapping = new SavedInputMapping()
                        {
                            GameButton = (GameButton)button,
                            GamepadButtons = gameMapping.GamepadButtons.ToArray(),
                            KeyboardKeys = gameMapping.KeyboardKeyCodes.ToArray()
                        };
                        mappings.Add(mapping);
                    }
                }

                configSave.InputMappings = mappings.ToArray();
            }
            
            configSave.DisplayButtons = DisplayButtons;
            configSave.GamepadConfigurations = GamepadConfigurations.ToArray();

            bool success = false;

            // If any step throws, the error is logged and the method returns false.
            try
            {
                IOWrapper.BeginOperation();
                string settingsFilePath = IOWrapper.CombinePaths(IOWrapper.GetConfigFilePath(), "Custom Input Config.json");

                // Any existing settings file is deleted before the new one is written.
                if (IOWrapper.FileExists(settingsFilePath))
                {
                    IOWrapper.DeleteFile(settingsFilePath);
                }

                // Unity's JsonUtility writes the public fields of this object, unindented since
                // prettyPrint is false.
                string settingsData = JsonUtility.ToJson(configSave, false);
                IOWrapper.WriteFileContents(settingsFilePath, settingsData, false);
                IOWrapper.EndOperation();
                success = true;
            }
            catch (Exception e)
            {
                Logging.LogError("Error when saving settings file.  Reason: " + e.ToString());
            }

            return success;
        }
    }

    /// <summary>
    /// The on-disk form of the settings. JsonUtility uses these public field names as the JSON
    /// keys, so renaming a field, FlashItensity included, means older files no longer fill it.
    /// </summary>
    [Serializable]
    public class SavedInputConfig
    {
        public bool FirstLaunch;
        public int MapScrollSpeed;
        public int MasterVolume;
        public int MusicVolume;
        public int AmbientVolume;
        public int SoundEffectsVolume;
        public SavedInputMapping[] InputMappings;

        public bool EnableTouchInput;
        public bool AnchorTouchJoystick;
        public bool HideTouchJoystick;
        public bool HideTouchButtons;
        public bool EnableTouchForOk;
        public bool EpilogueUnlocked;

        public AspectRatio ForcedAspectRatio;

        public int FlashItensity;
        public bool DisableWeather;
        public bool DisablePixelPerfect;
        public bool FastBattleAnimations;
        public HighlightColor HighlightColor;
        public bool ColorblindMode;
        public bool ShowTutorialMessages;
        public bool HasSelectedLanguage;
        public Language Language;

        public GamepadLayoutType DisplayButtons;
        public GamepadConfiguration[] GamepadConfigurations;

        /// <summary>
        /// Starts with empty arrays rather than null, and Automatic aspect ratio, so a config saved
        /// without bindings or gamepads still holds empty lists.
        /// </summary>
        public SavedInputConfig()
        {
            ForcedAspectRatio = AspectRatio.Automatic;
            InputMappings = new SavedInputMapping[0];
            GamepadConfigurations = new GamepadConfiguration[0];
        }
    }
}
