/*
 * Shows "Keys: N" next to the icon of a given item. It stays hidden until Show is called. Show
 * fades it in over 0.5 seconds through a ColorAdjuster, holds it for 2 seconds, then fades it out
 * over 0.5 seconds. Update must run every frame to drive these phases, and it also reformats the
 * text whenever the player's total of the item changes.
 */
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using System.Linq;
using Assets.Scripts.UI.Controls;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class KeyDisplay
    {
        private int _itemId;
        private int _currentCount;
        private IconTextBlock _number;

        private bool _fadingIn;
        private float _timeRemainingUntilFadeOut;
        private const float FADE_DURATION = 0.5f;
        private const float TIME_TO_DISPLAY_BEFORE_FADE_OUT = 2;

        private ColorAdjuster _colorAdjuster;

        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                // Setting Visible to true is ignored unless a colour fade is running or the hold
                // timer is still positive. So only the call inside Show takes effect, because it
                // follows the SetColor calls that start a fade. Setting it to false always
                // applies.
                if (value && !_colorAdjuster.IsChangingColor && _timeRemainingUntilFadeOut <= 0)
                    return;

                _visible = value;
                _number.Visible = value;
            }
        }

        public KeyDisplay(int x, int y, int z, int itemId)
        {
            _itemId = itemId;

            // LINQ First throws if no item has this id.
            var item = Database.Items.First(i => i.Id == itemId);

            _number = new IconTextBlock(
                x, y, z, string.Empty, GameFont.GetColor(SystemColor.ColorDefault),
                GameFontType.MenuText,
                Sprite.Create(ResourceUtility.LoadTexture("Icons", "ItemIcons"), item.SpriteRect, Vector2.zero, 16));

            _colorAdjuster = new ColorAdjuster();

            UpdateCount();
            Visible = false;
        }

        public void Show()
        {
            _fadingIn = true;
            // Snaps to transparent in zero time, then fades to opaque. Calling Show again
            // therefore restarts the fade from fully transparent.
            _colorAdjuster.SetColor(new Color(1, 1, 1, 0), 0);
            _colorAdjuster.SetColor(new Color(1, 1, 1, 1), FADE_DURATION);
            Visible = true;
            UpdateColor();
        }

        private void UpdateCount()
        {
            _currentCount = MainData.PlayerData.TotalOfItem(_itemId);
            _number.SetText("Keys: {0}", _currentCount.ToString());
        }

        private void UpdateColor()
        {
            _number.SetColor(_colorAdjuster.CurrentColor);
            _number.SetIconColor(_colorAdjuster.CurrentColor);
        }

        public void Update()
        {
            if (!Visible)
                return;

            // During the hold, the colour and the count are left unchanged. When the timer reaches
            // 0, the fade-out is queued and runs from the next frame.
            if (_timeRemainingUntilFadeOut > 0)
            {
                _timeRemainingUntilFadeOut -= GameTime.DeltaTime;

                if (_timeRemainingUntilFadeOut <= 0)
                    _colorAdjuster.SetColor(new Color(1, 1, 1, 0), FADE_DURATION);

                return;
            }

            if (_colorAdjuster.IsChangingColor)
            {
                _colorAdjuster.Update();

                // Only the end of a fade-in starts the hold. When a fade-out ends, _fadingIn is
                // false, so the display stays at zero alpha with _visible still true.
                if (!_colorAdjuster.IsChangingColor && _fadingIn)
                {
                    _timeRemainingUntilFadeOut = TIME_TO_DISPLAY_BEFORE_FADE_OUT;
                    _fadingIn = false;
                }

                UpdateColor();
            }

            // The text is only rebuilt when the player's total differs from the last shown count.
            if (_currentCount == MainData.PlayerData.TotalOfItem(_itemId))
                return;

            UpdateCount();
        }

        public void Dispose()
        {
            _number.Dispose();
        }
    }
}
