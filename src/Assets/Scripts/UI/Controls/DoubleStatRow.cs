/*
 * A stat row that shows two values read from the same source as "a / b". The first accessor is
 * also passed to the base row for whatever the base does with its own accessor. GetValueText is
 * overridden to format both accessors, so values 35 and 50 display as "35 / 50".
 */
using Assets.Scripts.Text;
using System;

namespace Assets.Scripts.UI.Controls
{
    public class DoubleStatRow<T, TValue> : StatRow<T, TValue>
    {
        private Func<T, TValue> _value1Accessor;
        private Func<T, TValue> _value2Accessor;

        public DoubleStatRow(
            int x,
            int y,
            string statName,
            Func<T, TValue> value1Accessor,
            Func<T, TValue> value2Accessor,
            int labelWidth,
            int valueWidth,
            HorizontalAlignment labelAlignment = HorizontalAlignment.Left,
            HorizontalAlignment valueAlignment = HorizontalAlignment.Right,
            bool isPercentage = false,
            Graphics.SystemColor valueColor = Graphics.SystemColor.ColorDefault,
            int zOffset = 2,
            Func<T, Graphics.SystemColor> getValueColor = null)
            : base(x, y, statName, value1Accessor, labelWidth, valueWidth, labelAlignment, valueAlignment, isPercentage, valueColor, zOffset, getValueColor)
        {
            _value1Accessor = value1Accessor;
            _value2Accessor = value2Accessor;
        }

        protected override string GetValueText(T provider, bool obfuscateValue = false)
        {
            return String.Format("{0} / {1}", _value1Accessor(provider), _value2Accessor(provider));
        }
    }
}
