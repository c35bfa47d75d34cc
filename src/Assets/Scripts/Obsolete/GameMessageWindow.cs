using System.Collections.Generic;
using Assets.Scripts.UI.Windows.Chat;

namespace Assets.Scripts
{
    /// <summary>
    /// Manages the window/text values used by the message window, and is also polled for obtaining the current message window via the global IsBusy() function.
    /// </summary>
    public static class GameMessage
    {
        public static List<string> TextLines { get; private set; }

        public static int EventId { get; set; }

        /// <summary>
        /// The choice id associated with the first list item.
        /// </summary>
        public static int FirstChoiceIndex { get; set; }

        /// <summary>
        /// The choice id associated with the last list item.
        /// </summary>
        public static int LastChoiceIndex { get; set; }

        public static bool[] DisabledChoiceIndexes { get; set; }

        /// <summary>
        /// Which index the ChoiceSelect command should return if the player cancels on the choices, in which case the Cancel branch is triggered.
        /// </summary>
        public static int ChoiceCancelledIndex { get; set; }

        public static bool MessagePending { get; set; }

        public static bool Visible { get; set; }

        /// <summary>
        /// The interpreter who initialized the window.
        /// </summary>
        public static GameInterpreter Caller { get; set; }

        public static int SelectedChoiceIndex { get; set; }

        /// <summary>
        /// Read from MainData.SaveData.System on every access, so the face and window settings
        /// below are stored in save data and follow whichever save is loaded.
        /// </summary>
        private static Data.Save.SystemSaveData data => MainData.SaveData.System;

        public static int FaceIndex
        {
            get => data.ChatWindowFaceId;
            set => data.ChatWindowFaceId = value;
        }

        public static string FaceName
        {
            get => data.ChatWindowFaceName;
            set => data.ChatWindowFaceName = value;
        }

        public static bool FaceFlipped
        {
            get => data.ChatWindowFaceHorizontalFlip;
            set => data.ChatWindowFaceHorizontalFlip = value;
        }

        public static bool FaceRightAligned
        {
            get => data.ChatWindowRightAlignFace;
            set => data.ChatWindowRightAlignFace = value;
        }

        /// <summary>
        /// Set to true by any of the four window-setting setters below, including when they write
        /// the default value.
        /// </summary>
        public static bool HasCustomSettingsSet { get; private set; }

        public static bool PreventWindowFromObscuringPlayer
        {
            // Stored as an int; only 1 reads as true and any other stored value reads as false.
            get => data.ChatWindowPreventOverlappingPlayer == 1;
            set
            {
                HasCustomSettingsSet = true;
                data.ChatWindowPreventOverlappingPlayer = value ? 1 : 0;
            }
        }

        public static bool AllowOtherEventsToMove
        {
            get => data.ChatWindowContinueEventsWhileShowing == 1;
            set
            {
                HasCustomSettingsSet = true;
                data.ChatWindowContinueEventsWhileShowing = value ? 1 : 0;
            }
        }

        public static bool Transparent
        {
            get => data.ChatWindowTransparent == 1;
            set
            {
                HasCustomSettingsSet = true;
                data.ChatWindowTransparent = value ? 1 : 0;
            }
        }

        public static ChatWindowPosition WindowPosition
        {
            get => (ChatWindowPosition)data.ChatWindowVerticalPosition;
            set
            {
                HasCustomSettingsSet = true;
                data.ChatWindowVerticalPosition = (int)value;
            }
        }

        /// <summary>
        /// Ensures TextLines is never null, even before Init runs.
        /// </summary>
        static GameMessage()
        {
            TextLines = new List<string>();
        }

        /// <summary>
        /// Called once on the creation of the NEW GAME.
        /// </summary>
        public static void Init()
        {
            FullClear();
        }

        /// <summary>
        /// Called by NPC interpreter.
        /// </summary>
        public static void SemiClear()
        {
            // Clears text and choice state but leaves face and window settings untouched.
            TextLines.Clear();
            // Fresh array of eight flags, all false.
            DisabledChoiceIndexes = new bool[8];
            FirstChoiceIndex = 99;
            LastChoiceIndex = 0;
            ChoiceCancelledIndex = -1;
            FirstChoiceIndex = -1;
        }

        /// <summary>
        /// Only called by the HUD Manager to close and reset the texts after closing the message window.
        /// </summary>
        public static void FullClear()
        {
            SemiClear();
            FaceName = "";
            FaceIndex = 0;
            DisabledChoiceIndexes = new bool[8];
            // This goes through the setter, so it also leaves HasCustomSettingsSet true.
            AllowOtherEventsToMove = true;
        }

        public static void ClearCustomSettings()
        {
            Transparent = false;
            WindowPosition = ChatWindowPosition.Bottom;
            AllowOtherEventsToMove = true;
            PreventWindowFromObscuringPlayer = false;
            // Must stay last: each setter above sets the flag back to true.
            HasCustomSettingsSet = false;
        }
    }
}
