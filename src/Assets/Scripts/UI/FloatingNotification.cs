/*
 * Shows a line of text, with an optional icon, that floats above the player's sprite. The
 * notification fades in, drifts upward while it is shown, then fades out and disposes itself.
 * Update must be called every frame. It recomputes the vertical position from the player's sprite
 * each time, so the notification tracks the player's height. The fade-in returns early, so the
 * upward drift and the 2.5-second display countdown only start once the notification is fully
 * opaque. ScreenPosition stacks several notifications by offsetting each one by its icon height
 * plus 4 pixels.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using System;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class FloatingNotification : IDisposableGameObject
    {
        private readonly GameObject _icon;
        private readonly TextBlock _text; 

        private const float DISPLAY_TIME = 2.5f;
        private const float FADE_IN_SECONDS = 0.25f;
        private const float FADE_OUT_SECONDS = 0.5f;
        
        private float _displayTimeRemaining;
        private bool _fadingIn;
        private bool _fadingOut;
        private float _opacity;
        private int _textWidth;
        private int _iconWidth;
        private int _iconHeight;

        private const int AMOUNT_TO_MOVE_UPWARDS = 3;
        private const float UPWARD_VELOCITY = 1.2f;
        private float _yOffset = 0f;

        public int ScreenPosition { get; private set; }
        public bool Disposed { get; private set; }

        public FloatingNotification(string text, Texture2D icon, Rect iconSpriteRect, int quantity, int screenPosition)
        {
            ScreenPosition = screenPosition;

            // Quantities of 0 and 1 add no suffix. Any other value is appended, e.g. quantity 3
            // adds " x3" and -2 adds " x-2".
            if (quantity < 0 || quantity > 1)
                text += " x" + quantity;

            // Icon size comes from the rect even when icon is null, so the layout still reserves
            // room for an icon.
            _iconWidth = (int)iconSpriteRect.width;
            _iconHeight = (int)iconSpriteRect.height;

            _textWidth = GameFont.MeasureStringWidth(text, GameFontType.FloatingText, true);
            
            int startZ = 31499;

            if (icon != null)
                _icon = SpriteUtility.CreateSprite(0, 0, icon, iconSpriteRect, startZ + 1);

            // Centres the combined icon and text width on the player's X, then skips past the icon
            // plus 1 pixel. For example, player X 100, text width 40 and icon width 16 give 100 -
            // 28 + 16 + 1 = 89. X is fixed here and UpdatePosition only moves Y.
            _text = new TextBlock(
                MainData.GamePlayer.Sprite.X - ((_textWidth + _iconWidth) / 2) + _iconWidth + 1, 0, startZ + 2, text, 
                new UnityEngine.Color(1, 1, 1, 1), GameFontType.FloatingText);

            // Opacity starts at 0 and is applied at once, so nothing shows at full opacity before
            // the first Update.
            _fadingIn = true;
            _opacity = 0;
            UpdateOpacity();
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            // Places the text 10 pixels above the top of the player's sprite, minus the drift and
            // the stacking slot. For example, Y 200, sprite height 32, icon height 16,
            // ScreenPosition 1 and no drift give 200 - 32 - 10 - 0 - 20 = 138.
            var textY = MainData.GamePlayer.Sprite.Y - MainData.GamePlayer.Sprite.SpriteHeight - 10 - (int)_yOffset - (ScreenPosition * (_iconHeight + 4));
            var textX = MainData.GamePlayer.Sprite.X - ((_textWidth + _iconWidth) / 2);

            if (_icon != null)
                _icon.transform.position = new Vector3(textX * 0.0625f, ((textY + _iconHeight) * -0.0625f) + 15);

            _text.Y = textY + 3;
        }

        private void UpdateOpacity()
        {
            _text.Opacity = (int)(_opacity * 255);
            
            if (_icon != null)
                _icon.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, _opacity);
        }
        
        public void Update()
        {
            UpdatePosition();

            if (_fadingIn)
            {
                // Adds deltaTime / 0.25 per frame. At 60 frames per second that is about 0.067 per
                // frame, so full opacity is reached after about 15 frames.
                _opacity += GameTime.DeltaTime / FADE_IN_SECONDS;

                if (_opacity >= 1)
                {
                    _opacity = 1f;
                    _fadingIn = false;
                    // The display countdown is armed only here, after the fade-in ends.
                    _displayTimeRemaining = DISPLAY_TIME;
                }

                UpdateOpacity();
                return;
            }

            // Drift keeps running during the display and fade-out phases. At 1.2 units per second,
            // the 3 units take 2.5 seconds, and the value is clamped so it never goes past 3.
            if (_yOffset < AMOUNT_TO_MOVE_UPWARDS)
            {
                _yOffset += UPWARD_VELOCITY * GameTime.DeltaTime;

                if (_yOffset > AMOUNT_TO_MOVE_UPWARDS)
                    _yOffset = AMOUNT_TO_MOVE_UPWARDS;
            }

            if (_fadingOut)
            {
                _opacity -= GameTime.DeltaTime / FADE_OUT_SECONDS;

                if (_opacity <= 0)
                {
                    _opacity = 0;
                    _fadingOut = false;
                    // The notification disposes itself; owners should check Disposed rather than
                    // keep calling Update on it.
                    Dispose();
                    return;
                }

                UpdateOpacity();
                return;
            }

            _displayTimeRemaining -= GameTime.DeltaTime;

            // Fading out starts on the next Update, not in this one.
            if (_displayTimeRemaining <= 0)
                _fadingOut = true;
        }

        /// <summary>
        /// Repeated calls return at once, so the text and icon are released only once.
        /// </summary>
        public void Dispose()
        {
            if (Disposed)
                return;

            Disposed = true;

            _text.Dispose();

            if (_icon != null)
                UnityEngine.Object.Destroy(_icon);
        }

        public bool Visible
        {
            // Visibility is read from the text alone.
            get { return _text.Visible; }
            set
            {
                _text.Visible = value;

                if (_icon != null)
                    _icon.SetActive(value);
            }
        }
    }
}
