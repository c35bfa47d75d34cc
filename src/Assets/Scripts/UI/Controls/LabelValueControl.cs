/*
 * Lays out a colored label and a value text on one line. The label can be padded to a fixed length
 * when a positive labelLength is given. The value starts 4 pixels after the label's measured width
 * and can be padded to valueLength. UpdateValue replaces only the value text and applies the same
 * padding, so the label and the value's position stay fixed.
 */
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;

namespace Assets.Scripts.UI.Controls
{
    public class LabelValueControl
    {
        private TextBlock _label;
        private TextBlock _valueLabel;
        private int _valueLength;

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
            }
        }

        public LabelValueControl(int x, int y, int z, string label, string value, float scale = 0.75f, int? labelLength = null, int? valueLength = null, bool leftAlignLabel = true, SystemColor valueColor = SystemColor.ColorDefault)
        {
            if (valueLength != null)
            {
                // Without a valueLength, _valueLength stays 0 and value text is never padded.
                _valueLength = (int)valueLength;
            }

            // Padding applies only when labelLength is given and positive; otherwise the label
            // text is used as is.
            label = labelLength != null && labelLength > 0 ? WindowUtility.PadString(label, (int)labelLength, leftAlignLabel) : label;

            _label = new TextBlock(x, y, z, label, GameFont.GetColor(SystemColor.ColorCritical));
            x += GameFont.MeasureStringWidth(label, true) + 4; // pixel padding

            // Value padding is applied with its alignment flag set to false.
            string valueString = _valueLength > 0 ? WindowUtility.PadString(value.ToString(), _valueLength, false) : value.ToString();
            _valueLabel = new TextBlock(x, y, z, valueString);
            x += GameFont.MeasureStringWidth(valueString, true);
        }

        public void UpdateValue(string newValue)
        {
            string valueString = _valueLength > 0 ? WindowUtility.PadString(newValue, _valueLength, false) : newValue.ToString();
            _valueLabel.SetText(valueString);
        }

        public void Dispose()
        {
            _label.Dispose();
            _valueLabel.Dispose();
        }
    }
}
