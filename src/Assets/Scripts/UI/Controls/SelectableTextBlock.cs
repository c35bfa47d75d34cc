/*
 * A text block that switches to the highlight color while Active and restores its earlier color
 * when deactivated.
 */
using Assets.Scripts.Text;

using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public class SelectableTextBlock : TextBlock, ISelectableUIElement
    {
        public override bool Active
        {
            get { return _active; }

            set
            {
                // Ignoring repeats keeps a second activation from saving the highlight color as
                // the color to restore.
                if (_active == value)
                    return;

                _active = value;

                if (_active)
                    _previousColor = Color;

                SetColor(_active ? GameFont.GetColor(Graphics.SystemColor.Highlight) : _previousColor);
            }
        }

        private Color _previousColor;
        private bool _active;

        public SelectableTextBlock(int x, int y, int z, string text, Color color) : this(x, y, z, text, color, GameFontType.MenuText, false)
        {
        }

        public SelectableTextBlock(int x, int y, int z, string text, Color color, GameFontType font, bool noTextShadow) : base(x, y, z, text, color, font, noTextShadow)
        {
        }
    }
}
