/*
 * Runs the save screen. Start adds Save Game and Cancel tooltips and a SaveWindowList for the
 * current playthrough, and Update forwards each frame to that list before reading input. Input is
 * ignored while the list is scrolling; Cancel closes the scene, and Action saves to the selected
 * slot's file inside a screen transition, replacing the scene with an error notification if the
 * save throws.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Input;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Windows.Serialization;
using System.Collections.Generic;
using System;
using Logging = Assets.Scripts.Logging;

namespace Assets.Scripts.UI.Menus
{
    public class SaveMenu : MenuScene
    {
        #region Fields

        private SaveWindowList _saveWindowList;
        private List<ButtonTooltip> _buttonTooltips;

        #endregion

        #region Properties

        protected override bool PauseTimerWhileActive => true;

        #endregion

        #region Unity Lifecycle Methods

        public override void Start()
        {
            base.Start();

            if (!CanStart) return;

            // Makes the alpha layer fully opaque black behind the save windows.
            AlphaLayer.GetComponent<UnityEngine.SpriteRenderer>().color = new UnityEngine.Color(0f, 0f, 0f, 1f);

            int z = 32511;

            _buttonTooltips = new List<ButtonTooltip>();
            _buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Bottom, z + 15, GameButton.Action, "Save Game"));
            _buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, z + 15, GameButton.Cancel, "Cancel"));

            _saveWindowList = new SaveWindowList(MainData.PlaythroughId, true, z);
        }

        protected override void Update()
        {
            base.Update();

            _saveWindowList.Update();

            // No button is handled while the list is scrolling, so a save cannot target a slot
            // mid-scroll.
            if (_saveWindowList.IsScrolling) return;

            // Cancel is checked first, so it wins if both buttons trigger on the same frame.
            if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                SoundEffects.PlayCancel();
                GameScene.RemoveCurrentScene(0.4f, 0.4f);
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                SoundEffects.PlayDecision();
                SaveGame(_saveWindowList.SelectedSaveFile.FileName);
            }
        }

        /// <summary>
        /// Any exception from the save is caught and logged inside the transition callback, so a
        /// failed write swaps this scene for the platform's failure message instead of propagating.
        /// </summary>
        private void SaveGame(string filename)
        {
            TransitionManager.Transition(() =>
            {
                bool failed = false;
                try
                {
                    PlayerSettings.SaveCreator.Save(filename);
                }
                catch (Exception ex)
                {
                    failed = true;
                    Logging.LogMessage("Failed to save.  Reason: " + ex.ToString());
                }

                if (failed)
                {
                    GameScene.ReplaceScene(new ErrorNotificationScene(PlatformSettings.SaveFailureMessage), true, false);
                }
                else
                {
                    // On success the scene is removed with zero fade times.
                    GameScene.RemoveCurrentScene(0, 0);
                }
            }, DEFAULT_MENU_TRANSITION_IN_TIME, DEFAULT_MENU_TRANSITION_OUT_TIME, 0.01f);
        }

        public override void Dispose()
        {
            base.Dispose();

            _saveWindowList.Dispose();
            _buttonTooltips.ForEach(x => x.Dispose());
        }

        #endregion
    }
}
