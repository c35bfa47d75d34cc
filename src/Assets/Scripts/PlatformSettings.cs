/*
 * Gathers per-build platform and feature settings as static fields of one sealed class. The fields
 * are set once when the type is initialized and can be read from anywhere without creating an
 * instance. Nearly every field is readonly, so changing a value means editing this declaration;
 * the default button layout is the one field left assignable at run time.
 */
using Assets.Scripts.Input;
using Assets.Scripts.Text;

namespace Assets.Scripts
{
    public sealed class PlatformSettings
    {
        /// <summary>
        /// Unlike the fields below, this is not readonly, so any code can reassign it while
        /// running, and later reads see the new layout.
        /// </summary>
        public static GamepadLayoutType DefaultDisplayButtons = GamepadLayoutType.Keyboard;
        public static readonly bool DebugSpeedTogglesWhenPressed = false;
        public static readonly bool IncludeTitleScreenQuitOption = true;
        public static readonly bool AllowXboxGamepads = true;
        public static readonly bool AllowNXGamepads = true;
        public static readonly bool AllowPlaystationGamepads = true;
        public static readonly bool OnlyAllowPredefinedGamepads = false;
        public static readonly bool SteamEnabled = false;
        public static readonly bool GogEnabled = true;
        public static readonly int PlaythroughLimit = 5;
        public static readonly int SavesPerPlaythrough = 10;
        public static readonly bool UseRewired = true;
        public static readonly bool CanUseKeyboard = true;
        public static readonly bool CanEditKeyBindings = true;
        public static readonly bool CanSaveAsync = true;
        public static readonly bool MixerEnabled = false;
        public static readonly bool LqaHotkeysEnabled = false;
        public static readonly bool EnableTouchInput = false;
        public static readonly bool IncludeLegacyOptionOnTitleScreen = false;
        public static readonly bool BetaEnabled = false;
        public static readonly bool AllowTrelloBugReports = true;
        public static readonly string TrelloKey = "YOUR_TRELLO_KEY";
        public static readonly string TrelloToken = "YOUR_TRELLO_TOKEN";
        public static readonly string TrelloBugListId = "YOUR_TRELLO_LIST_ID";
        public static readonly bool UseFixedFramerate = false;
        public static readonly bool UseGsyncDetection = true;
        public static readonly bool TwitchEnabled = true;
        public static readonly bool IncludeLimitedVideoSettings = false;
        public static readonly bool IncludeTouchSettings = false;
        public static readonly bool IncludeInputSettings = true;
        public static readonly bool LowPerformanceMode = false;
        public static readonly int FixedFramerate = 60;
        public static readonly bool PixelPerfectDefaultsToDisabled = false;
        public static readonly bool CanChangeResolution = true;
        /// <summary>
        /// Readonly fixes only the array reference; its single element can still be replaced, which
        /// changes the message for every reader, and the load message below works the same way.
        /// </summary>
        public static readonly string[] SaveFailureMessage = new string[1] { "Failed to save game." };
        public static readonly string[] LoadFailureMessage = new string[1] { "Failed to load save file." };
        public static readonly Language DefaultLanguage = Language.English;
        /// <summary>
        /// 0.0625 is exactly 1/16, so the float holds it without rounding, and sixteen of these
        /// sizes add up to exactly 1.0.
        /// </summary>
        public static readonly float SpritePixelSize = 0.0625f;
    }
}
