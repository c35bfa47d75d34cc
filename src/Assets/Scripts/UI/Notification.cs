/*
 * Shows a framed box at a fixed screen position, holding an optional icon, formatted text and
 * optional right-aligned corner text. The box fades in over 0.25 seconds, stays for 2.5 or 5
 * seconds, fades out over 0.75 seconds, then disposes itself. Update must be called every frame.
 * The icon, corner text and background window are parented under one GameObject, so toggling or
 * destroying that parent affects all three together. The main text is not parented and is handled
 * separately in Visible and Dispose.
 */
using System;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Windows;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class Notification : Game.IDisposableGameObject
    {
        private GameObject _parent;
        private readonly GameObject _icon;
        private readonly IListItemDisplay _text;
        private readonly IListItemDisplay _iconCornerText;
        
        private readonly Window _background;

        private const float DISPLAY_TIME_LONG_DURATION = 5;
        private const float DISPLAY_TIME = 2.5f;
        private const float FADE_IN_SECONDS = 0.25f;
        private const float FADE_OUT_SECONDS = 0.75f;
        
        private float _displayTimeRemaining;
        private bool _fadingIn;
        private bool _fadingOut;
        private float _opacity;

        public int ScreenPosition { get; private set; }
        public bool Disposed { get; private set; }

        public Notification(int x, int y, int z, int height, string text, Texture2D icon, Rect iconSpriteRect,
            string iconCornerText, int screenPosition, bool longDuration, params string[] textParameters)
        {
            ScreenPosition = screenPosition;
            _parent = new GameObject
            {
                name = "Notification"
            };

            // The hold time is set here, but it only counts down after the fade-in, because the
            // fade-in branch of Update returns early.
            _displayTimeRemaining = longDuration ? DISPLAY_TIME_LONG_DURATION : DISPLAY_TIME;

            // The background window's z is shifted down by 32501, the same shift
            // ConfirmationWindow and HotkeyListWindow apply when building a Window.
            int startZ = z - 32501;
            
            GameFontType iconCornerTextFont = GameFontType.OutlinedMenuText;

            if (icon != null)
                _icon = SpriteUtility.CreateSprite(x + 4, y + 4, icon, iconSpriteRect, z + 1);

            // The text starts 6 pixels past the icon rect's width, even without an icon. The text
            // is set after construction, so TextWidth reflects the text once it has been formatted
            // with textParameters.
            var textBlock = new TextBlock(x + (int)iconSpriteRect.width + 6, y + 7, z + 2, "", GameFont.GetColor(SystemColor.ColorDefault));
            textBlock.SetText(text, textParameters);
            _text = textBlock;

            // Background width is the icon width plus text width plus 20 plus the corner text
            // width. For example, 16 + 60 + 4 + 16 + 12 = 108. The window then starts 2 pixels to
            // the left and is 2 pixels wider.
            var backgroundWidth = (int)iconSpriteRect.width + textBlock.TextWidth + 4 + 16 + GameFont.MeasureStringWidth(
                                            iconCornerText, iconCornerTextFont, true);

            _background = new Window("Background", startZ, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain,
                WindowCorner.Plain);

            _background.UpdatePositionAndBounds(x - 2, y, backgroundWidth + 2, height);
            _background.ShowFrameAndBackground = true;
            _background.BackgroundOpacity = 255;

            if (!string.IsNullOrEmpty(iconCornerText))
            {
                // Right-aligns the corner text so it ends 4 pixels before the background's right
                // edge. For example, x 10, width 108 and a corner text width of 12 give 10 + 108 -
                // 12 - 4 = 102.
                _iconCornerText = new TextBlock(
                    x + backgroundWidth - GameFont.MeasureStringWidth(iconCornerText, iconCornerTextFont, true) - 4, y + 7,
                    z + 2, iconCornerText, GameFont.GetColor(SystemColor.ColorDefault), iconCornerTextFont);

                _iconCornerText.TextGameObject.transform.SetParent(_parent.transform);
            }

            if (_icon != null)
                _icon.transform.SetParent(_parent.transform);

            _background.WindowGameObject.transform.SetParent(_parent.transform);

            _fadingIn = true;
            _opacity = 0;
            UpdateOpacity();
        }

        private void UpdateOpacity()
        {
            // Every part shares one opacity, converted from the 0 to 1 range to 0 to 255.
            _background.Opacity = (int) (_opacity*255);
            _text.Opacity = (int) (_opacity*255);

            if (_icon != null)
                _icon.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, _opacity);

            if (_iconCornerText != null)
                _iconCornerText.Opacity = (int)(_opacity * 255);
        }

        public void Update()
        {
            // Once disposed, Update does nothing, so owners may keep calling it safely.
            if (Disposed)
                return;

            if (_fadingIn)
            {
                _opacity += GameTime.DeltaTime/FADE_IN_SECONDS;

                if (_opacity >= 1)
                {
                    _opacity = 1f;
                    _fadingIn = false;
                }

                UpdateOpacity();
                return;
            }

            if (_fadingOut)
            {
                _opacity -= GameTime.DeltaTime/FADE_OUT_SECONDS;

                if (_opacity <= 0)
                {
                    _opacity = 0;
                    _fadingOut = false;
                    // The notification disposes itself when it becomes fully transparent.
                    Dispose();
                    return;
                }

                UpdateOpacity();
                return;
            }

            _displayTimeRemaining -= GameTime.DeltaTime;

            if (_displayTimeRemaining <= 0)
                _fadingOut = true;
        }

        public void Dispose()
        {
            if (Disposed)
                return;

            Disposed = true;

            // The window and text are disposed before the parent is destroyed. The corner text is
            // disposed afterwards even though its GameObject was under the parent.
            _background.Dispose();
            _text.Dispose();
            UnityEngine.Object.Destroy(_parent);

            if (_iconCornerText != null)
                _iconCornerText.Dispose();
        }

        public bool Visible
        {
            // Visibility reads the parent's own active flag, not the flags of its children.
            get { return _parent.activeSelf; }
            set
            {
                // After Dispose the parent has been destroyed, so setting Visible is ignored.
                if (Disposed)
                    return;

                _parent.SetActive(value);

                _text.Visible = value;

                if (_iconCornerText != null)
                    _iconCornerText.Visible = value;

                if (_icon != null)
                    _icon.SetActive(value);
            }
        }
    }
}
