/*
 * Runs a timed autosave and its "Saving..." notice. Update is called each frame. It ticks the save
 * creator, records the player's last two distinct tiles and counts down a 300-second timer. When
 * the timer is due and the caller allows it, Autosave moves the player to a settled tile, builds
 * the save data, queues an asynchronous write and restores the player. Update then fades the
 * notice in, holds it, fades it out and hides it.
 */
using UnityEngine;

namespace Assets.Scripts.Serialization
{
    public class AutosaveMonitor
    {
        private const string SAVING_TEXT = "Saving...";
        
        private UI.Controls.TextBlock _autosaveMessage;
        private Graphics.ColorAdjuster _autosaveMessageColorAdjuster;
        /// <summary>
        /// Seconds the notice stays before its fade-out starts. It is counted from the Autosave
        /// call, so it overlaps the 0.5-second fade-in.
        /// </summary>
        private float _delayRemainingBeforeFadingOutAutosaveMessage;

        private const float AUTOSAVE_MESSAGE_FADE_TIME = 0.5f;
        private const float AUTOSAVE_TIME_INTERVAL_SECONDS = 300.0f;

        /// <summary>
        /// Counts down in Update. Once at or below zero it stops falling and stays due until an
        /// autosave resets it.
        /// </summary>
        private float _timeUntilNextAutosave;
        private Data.Save.SaveFile _saveData;

        /// <summary>
        /// Index 0 of the history is the tile held before the latest move, or the current tile if
        /// only one has been recorded.
        /// </summary>
        public Vector2 PreviousPlayerPosition
        {
            get
            {
                if (_playerPositionHistory.Count <= 0)
                    return new Vector2(MainData.GamePlayer.X, MainData.GamePlayer.Y);
                else
                    return _playerPositionHistory[0];
            }
        }

        private System.Collections.Generic.List<Vector2> _playerPositionHistory;

        private bool _visible;
        public bool Visible
        {
            get => _visible;
            // Because of &=, setting true never shows the notice, while setting false hides it at
            // once.
            set
            {
                _visible = value;
                _autosaveMessage.Visible &= value;
            }
        }

        public AutosaveMonitor()
        {
            _visible = true;
            // The x lambda right-aligns the text 4 pixels from the screen's right edge by
            // subtracting its measured width.
            _autosaveMessage = new UI.Controls.TextBlock(s => GameScreen.MaxScreenX - GameFont.MeasureStringWidth(s, false) - 4, 4, (int)Enums.RenderPriority.System, SAVING_TEXT);
            _autosaveMessage.Visible = false;
            _autosaveMessageColorAdjuster = new Graphics.ColorAdjuster();
            _timeUntilNextAutosave = AUTOSAVE_TIME_INTERVAL_SECONDS;

            _playerPositionHistory = new System.Collections.Generic.List<Vector2>();
        }

        public void Autosave(Vector2? playerPosition = null, bool captureScreenshot = true)
        {
            // Returns before the timer reset, so while autosave is disabled and the timer is due,
            // every Update call tries again.
            if (MainData.PlayerData.AutosaveDisabled) return;

            _timeUntilNextAutosave = 0.0f;

            // The real position and step progress are kept so the temporary move below can be
            // undone once the save is queued.
            var playerX = MainData.GamePlayer.X;
            var playerY = MainData.GamePlayer.Y;
            var playerRemainder = MainData.GamePlayer.RemainingStep;

            // A caller-supplied position wins; otherwise the previous tile is used while the
            // player is mid-step.
            var playerPositionForSave = (playerPosition != null)
                ? playerPosition.Value
                : GetPlayerPositionForSave();
            MainData.GamePlayer.MoveTo((int)playerPositionForSave.x, (int)playerPositionForSave.y);

            _saveData = PlayerSettings.SaveCreator.PrepGameForSave();
            if (captureScreenshot)
            {
                PlayerSettings.SaveCreator.CaptureScreenshotForSave();
            }
            // Snaps the notice to transparent white, shows it, then fades it to opaque over 0.5
            // seconds.
            _autosaveMessageColorAdjuster.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.0f);
            _autosaveMessage.SetColor(_autosaveMessageColorAdjuster.CurrentColor);
            _autosaveMessage.Visible = true;
            _autosaveMessageColorAdjuster.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), AUTOSAVE_MESSAGE_FADE_TIME);
            _delayRemainingBeforeFadingOutAutosaveMessage = 1.0f;

            _timeUntilNextAutosave = AUTOSAVE_TIME_INTERVAL_SECONDS;
            PlayerSettings.SaveCreator.AsyncAutosave(_saveData);
            _saveData = null;

            // Restores the live position and step, so the move above only affects the state
            // captured in the save.
            MainData.GamePlayer.MoveTo(playerX, playerY);
            MainData.GamePlayer.RemainingStep = playerRemainder;
        }

        public void CaptureScreenshotForSave()
        {
            PlayerSettings.SaveCreator.CaptureScreenshotForSave();
        }
        
        public void HideSaveMessage()
        {
            _autosaveMessage.Visible = false;
        }

        public void Update(bool canAutoSave)
        {
            PlayerSettings.SaveCreator.Update();
            TrackPlayerPosition();
            
            if (_timeUntilNextAutosave > 0.0f)
                _timeUntilNextAutosave -= GameTime.DeltaTime;
            // If canAutoSave is false when due, the save waits for the first frame it becomes
            // true.
            if (_timeUntilNextAutosave <= 0.0f & canAutoSave)
                Autosave();
            if (!_autosaveMessage.Visible)
                return;

            if (_autosaveMessageColorAdjuster.IsChangingColor)
            {
                _autosaveMessageColorAdjuster.Update();
                _autosaveMessage.SetColor(_autosaveMessageColorAdjuster.CurrentColor);
            }
            // While the hold lasts the method returns early. On the frame it ends the fade to
            // transparent starts, so the check below still sees a color change and keeps the
            // notice up until that fade finishes.
            if (_delayRemainingBeforeFadingOutAutosaveMessage > 0.0f)
            {
                _delayRemainingBeforeFadingOutAutosaveMessage -= GameTime.DeltaTime;
                if (_delayRemainingBeforeFadingOutAutosaveMessage <= 0.0f)
                    _autosaveMessageColorAdjuster.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f), AUTOSAVE_MESSAGE_FADE_TIME);
                else
                    return;
            }
            if (!_autosaveMessageColorAdjuster.IsChangingColor)
                _autosaveMessage.Visible = false;
        }
        
        private void TrackPlayerPosition()
        {
            if (_playerPositionHistory.Count == 0)
            {
                _playerPositionHistory.Add(new Vector2(MainData.GamePlayer.X, MainData.GamePlayer.Y));
            }
            else
            {
                var lastPlayerPosition = _playerPositionHistory[_playerPositionHistory.Count - 1];
                if (lastPlayerPosition.x != MainData.GamePlayer.X ||
                    lastPlayerPosition.y != MainData.GamePlayer.Y)
                {
                    _playerPositionHistory.Add(new Vector2(MainData.GamePlayer.X, MainData.GamePlayer.Y));
                    // Example: history [(3,4),(4,4)] and a step to (5,4) gives three entries,
                    // trimmed to [(4,4),(5,4)].
                    if (_playerPositionHistory.Count > 2)
                        _playerPositionHistory.RemoveAt(0);
                }
            }
        }
        
        private Vector2 GetPlayerPositionForSave()
        {
            if (_playerPositionHistory.Count == 0 || !MainData.GamePlayer.IsMoving)
                return new Vector2(MainData.GamePlayer.X, MainData.GamePlayer.Y);
            else
                return _playerPositionHistory[0];
        }

        public void Dispose()
        {
            _autosaveMessage.Dispose();
        }
    }
}
