/*
 * One selectable row holding a label and a right-aligned MP cost, both coloured by the Disabled
 * and Highlighted state. SetValues replaces the row's contents and resets the highlight. The
 * owning window moves the highlight by assigning Highlighted.
 */
#region

using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using UnityEngine;

#endregion

namespace Assets.Scripts.UI.Windows.Battle
{
    public class BattleWindowListOption<T>
    {
        private bool _highlighted;
        private bool _visible;

        private TextBlock _text;
        private TextBlock _mpCost;

        private int _lineWidthFromTextStartPosition;

        public bool Highlighted
        {
            get { return _highlighted; }

            set
            {
                _highlighted = value;

                // Disabled takes priority: a disabled row gets DisabledAndHighlighted or
                // ColorDisabled, and only an enabled row uses Highlight or the default colour. The
                // colour is recomputed only when Highlighted is assigned.
                var lineColor = Disabled && _highlighted
                    ? GameFont.GetColor(SystemColor.DisabledAndHighlighted)
                    : Disabled
                        ? GameFont.GetColor(SystemColor.ColorDisabled)
                        : _highlighted
                            ? GameFont.GetColor(SystemColor.Highlight)
                            : GameFont.GetColor(SystemColor.ColorDefault);

                _text.SetColor(lineColor);
                _mpCost.SetColor(lineColor);
            }
        }

        public bool Visible
        {
            get { return _visible; }

            set
            {
                _visible = value;
                _text.Visible = value;
                _mpCost.Visible = value;
            }
        }

        public bool Disabled { get; private set; }
        public T Value { get; private set; }

        public BattleWindowListOption(int x, int y, int z, int lineWidthFromTextStartPosition,
            GameFontType font = GameFontType.ListText)
        {
            _visible = true;

            _lineWidthFromTextStartPosition = lineWidthFromTextStartPosition;

            _text = new TextBlock(x, y, z, string.Empty,
                GameFont.GetColor(SystemColor.ColorDefault), font);

            // The x position is computed from the string, so the cost's right edge stays at text X
            // + line width. With X 10, width 95 and a string 12 wide, x is 93.
            _mpCost = new TextBlock(
                s => _text.X + _lineWidthFromTextStartPosition - GameFont.MeasureStringWidth(s, font), y, z,
                string.Empty,
                GameFont.GetColor(SystemColor.ColorDefault), font);
        }

        public void SetValues(T value, int wholeActionPointCost, bool disabled, string text, string mpCost)
        {
            Value = value;
            _text.SetText(text);

            _mpCost.SetText(mpCost);

            // Disabled is set before Highlighted is assigned, so the colour reflects the new
            // Disabled state.
            Disabled = disabled;
            Highlighted = false;
        }

        public void Dispose()
        {
            _text.Dispose();
            _mpCost.Dispose();
        }
    }
}
