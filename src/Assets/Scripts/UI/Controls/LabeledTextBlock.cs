/*
 * Shows a label, a value and an optional change text on one line. Each block's x is a closure
 * evaluated when its text is refreshed: the value follows the label's rendered width, or a fixed
 * width once SetLabelWidth is called, and the change text follows the value. Every setter ends by
 * refreshing all three blocks, so positions are recomputed after any text or width change.
 */
using UnityEngine;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;

namespace Assets.Scripts.UI.Controls
{
    public class LabeledTextBlock
    {
        private TextBlock _label;
        private TextBlock _valueLabel;
        private TextBlock _changeLabel;
        private readonly int _x;
        private int _labelWidth;

        public bool Visible
        {
            get
            {
                return _label.Visible;
            }
            set
            {
                _label.Visible = value;
                _valueLabel.Visible = value;
                _changeLabel.Visible = value;
            }
        }

        public LabeledTextBlock(int x, int y, int z, string label, string value, SystemColor labelColor = SystemColor.ColorCritical, SystemColor valueColor = SystemColor.ColorDefault)
        {
            _x = x;
            _label = new TextBlock(
                (s) => _x,
                y,
                z,
                label,
                GameFont.GetColor(SystemColor.ColorCritical),
                GameFontType.MenuText);
            _valueLabel = new TextBlock(
                (s) => _x + (_labelWidth == 0 ? (_label.TextWidth + 4) : _labelWidth),
                y,
                z,
                value,
                GameFont.GetColor(valueColor),
                GameFontType.MenuText);
            _changeLabel = new TextBlock(
                (s) => _x + (_labelWidth == 0 ? (_label.TextWidth + 4) : _labelWidth) + (_valueLabel.TextWidth + 4), // pixel padding
                y,
                z,
                string.Empty,
                GameFont.GetColor(SystemColor.ColorHeal),
                GameFontType.MenuText);

            // Refreshes all three blocks once so the value and change text start after the label's
            // actual width.
            UpdateValuePosition();
        }

        public void SetLabelWidth(int width)
        {
            _labelWidth = width;
            UpdateValuePosition();
        }

        public void SetLabel(string text)
        {
            _label.SetText(text);
            UpdateValuePosition();
        }

        public void SetValue(string text, string changeValue = "")
        {
            _valueLabel.SetText(text);
            _changeLabel.SetText(changeValue);
            UpdateValuePosition();
        }

        public void SetValueColor(Color color)
        {
            _valueLabel.SetColor(color);
        }

        /// <summary>
        /// Blocks are refreshed left to right, so each position closure runs after the block it
        /// measures has been refreshed.
        /// </summary>
        private void UpdateValuePosition()
        {
            _label.RefreshText();
            _valueLabel.RefreshText();
            _changeLabel.RefreshText();
        }

        public void Dispose()
        {
            _label.Dispose();
            _valueLabel.Dispose();
            _changeLabel.Dispose();
        }
    }
}
