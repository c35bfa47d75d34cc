/*
 * Shows a labeled stat together with its pending increase. Two selectors read the current and the
 * modified value from a model of type T, and UpdateValue formats both and hands them to the base
 * LabeledTextBlock's SetValue.
 */
using System;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.UI.Controls
{
    public class ChangeTrackingLabeledTextBlock<T> : LabeledTextBlock
    {
        private Func<T, double> _getCurrentStat;
        private Func<T, double> _getModifiedStat;
        private bool _isPercentage;

        public ChangeTrackingLabeledTextBlock(
            int x,
            int y,
            int z,
            string label,
            Func<T, double> getCurrentStat,
            Func<T, double> getModifiedStat,
            bool isPercentage = false,
            SystemColor labelColor = SystemColor.ColorCritical,
            SystemColor valueColor = SystemColor.ColorDefault)
            : base(x, y, z, label, string.Empty, labelColor, valueColor)
        {
            _isPercentage = isPercentage;
            _getCurrentStat = getCurrentStat;
            _getModifiedStat = getModifiedStat;
        }

        public void UpdateValue(T model)
        {
            double currentValue = _getCurrentStat(model);
            double changeAmount = _getModifiedStat(model) - currentValue;

            // Fractional values use "0.0" and whole values the default format, so 12 shows "12"
            // and 12.5 shows "12.5", with "%" appended for percentages.
            string currentDisplayValue = currentValue.ToString(currentValue % 1 != 0 ? "0.0" : string.Empty)
                + (_isPercentage ? "%" : string.Empty);
            string changeDisplayValue = "+" + changeAmount.ToString(changeAmount % 1 != 0 ? "0.0" : string.Empty)
                + (_isPercentage ? "%" : string.Empty);

            // Only a positive change is shown, with a leading "+". For example, current 10 and
            // modified 12.5 give "10" and "+2.5"; a drop or no change passes an empty string.
            SetValue(currentDisplayValue, changeAmount > 0 ? changeDisplayValue : string.Empty);
        }
    }
}
