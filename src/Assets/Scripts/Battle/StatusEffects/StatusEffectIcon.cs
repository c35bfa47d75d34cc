/*
 * Draws a half-scale status sprite with a right-aligned stack counter beside it. The counter is
 * shown only while the icon is visible and more than one stack is set, and both Stacks and Visible
 * re-derive that rule. After Dispose, the setters and SetPosition return early, so late updates to
 * a destroyed icon do nothing.
 */
using System;
using UnityEngine;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.StatusEffects
{
    /// <summary>
    /// Represents a status effect icon with a stack counter.
    /// </summary>
    public class StatusEffectIcon
    {
        private TextBlock _stacksText;
        private GameObject _icon;
        private bool _disposed;
        private int _stacks;
        private int _x;
        private int _y;
        private bool _visible;

        public int Width { get; private set; }
        public int Height { get; private set; }

        public int Stacks
        {
            get { return _stacks; }
            set
            {
                if (_disposed)
                {
                    return;
                }

                _stacks = value;

                // At one stack or fewer the counter only needs hiding when the icon is visible,
                // because hiding the icon already hides the text. Otherwise the text is refreshed
                // and shown if the icon is visible.
                if (_stacks <= 1 && _visible)
                {
                    _stacksText.Visible = false;
                }
                else
                {
                    _stacksText.SetText(_stacks.ToString());
                    if (_visible && !_stacksText.Visible)
                    {
                        _stacksText.Visible = true;
                    }
                }
            }
        }

        public bool Visible 
        {
            get { return _visible; }
            set
            {
                if (_disposed)
                {
                    return;
                }

                _visible = value;
                _stacksText.Visible = _visible && _stacks > 1;
                _icon.SetActive(value);
            }
        }

        public StatusEffectIcon(int x, int y, int z, Sprite sprite)
        {
            var spriteScale = 0.5f;
            // The X lambda reads _x each time it runs, so the counter's right edge sits 12 pixels
            // right of the icon's current x. For example, a 6-pixel-wide "3" at x 40 starts at 46.
            _stacksText = new TextBlock(
                 (s) => _x + 12 - GameFont.MeasureStringWidth(s, GameFontType.OutlinedMenuText),
                 0,
                 z + 2,
                 string.Empty,
                 GameFont.GetColor(SystemColor.ColorDefault),
                 GameFontType.OutlinedMenuText,
                 true);

            _icon = SpriteUtility.CreateSprite(0, 0, z, sprite, "Status Effect Icon", spriteScale);
            // This must come after the text block is created, because the setter writes to it.
            Stacks = 1;

            // The size is the sprite's pixel size times the 0.5 scale, so a 32x32 sprite reports
            // 16x16.
            Width = (int)(_icon.GetComponent<SpriteRenderer>().sprite.rect.width * spriteScale);
            Height = (int)(_icon.GetComponent<SpriteRenderer>().sprite.rect.height * spriteScale);
            SetPosition(x, y);
        }

        /// <summary>
        /// Updates the x and y positions of this icon and all child objects.
        /// </summary>
        public void SetPosition(int x, int y)
        {
            if (_disposed)
            {
                return;
            }

            _x = x;
            _y = y;
            _icon.transform.position = new Vector3(x * 0.0625f, y * -0.0625f + 15f);
            _stacksText.Y = y - 5;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _stacksText.Dispose();
            UnityEngine.Object.Destroy(_icon);
        }
    }
}
