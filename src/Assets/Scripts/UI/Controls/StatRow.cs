/*
 * Shows one labelled statistic as two TextBlocks on a single row: a name label and a value label
 * placed after it. The constructor turns each label's x position into a function of its measured
 * text, so alignment still holds after the text changes. Callers build the row, may reparent it
 * with SetParent, then call UpdateValue with a source object whenever the stat should refresh. The
 * accessor, the optional color function and the optional formatter all receive that same object.
 * Dispose releases both labels.
 */
using UnityEngine;
using System;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;

namespace Assets.Scripts.UI.Controls
{
    /// <summary>
    /// StatRow which displays a single numerical value for a specific attribute
    /// </summary>
    public class StatRow<T, TValue> : IColorableText {
        #region Fields
        /// <summary>
        /// Width of the value in pixels
        /// </summary>
        private readonly int _valueWidth;

        /// <summary>
        /// Font used by the text
        /// </summary>
        protected GameFontType Font;

        /// <summary>
        /// Alignment of the value
        /// </summary>
        private readonly HorizontalAlignment _valueAlignment;

        /// <summary>
        /// Function to retrieve the value to display
        /// </summary>
        private Func<T, TValue> _valueAccessor;

        /// <summary>
        /// Function to set the color of the result value on each update
        /// </summary>
        private Func<T, SystemColor> _getValueColor;

        /// <summary>
        /// Function to set the displayed value
        /// </summary>
        private Func<T, string> _getValueDisplayText;
        #endregion

        #region Properties

        protected TextBlock Label { get; private set; }

        protected TextBlock ValueLabel { get; private set; }

        public TValue CurrentValue { get; set; }

        public bool IsPercentage { get; set; }

        public string StatName { get; set; }

        protected int X { get; private set; }

        protected int Y { get; private set; }

        protected int Z { get; private set; }

        protected int LabelWidth { get; set; }

        /// <summary>
        /// Reads only the name label's state, so the row counts as visible when Label is; the
        /// setter keeps both labels in step.
        /// </summary>
        public virtual bool Visible { get { return Label.Visible; } set { Label.Visible = value; ValueLabel.Visible = value; } }
        #endregion

        #region Constructors
        public StatRow(int x, int y, string statName, Func<T, TValue> valueAccessor, int labelWidth, int valueWidth = 0, HorizontalAlignment labelAlignment = HorizontalAlignment.Left, HorizontalAlignment valueAlignment = HorizontalAlignment.Right, bool isPercentage = false, SystemColor valueColor = SystemColor.ColorDefault, int zOffset = 2, Func<T, SystemColor> getValueColor = null, GameFontType? font = null, Func<T, string> getValueDisplayText = null) {
                X = x;
                Y = y;
                Z = 32501 + zOffset;
                _valueWidth = valueWidth;
                LabelWidth = labelWidth + 4;
                _valueAlignment = valueAlignment;
                Font = font ?? GameFontType.MenuText;

                _valueAccessor = valueAccessor;

                IsPercentage = isPercentage;

                StatName = statName;
                _getValueColor = getValueColor;
                _getValueDisplayText = getValueDisplayText;
                // Right alignment ends the name at x + labelWidth, so labelWidth 60 and a 40-pixel
                // name start it at x + 20. With labelWidth 0 the same alignment ends the text at x
                // itself, so it starts at x - 40. Left alignment always starts at x.
                Label = new TextBlock(s => (labelWidth == 0) ? x + ((labelAlignment == HorizontalAlignment.Left) ? 0 : (0 - GameFont.MeasureStringWidth(s, Font, false))) : x + ((labelAlignment == HorizontalAlignment.Left) ? 0 : (labelWidth - GameFont.MeasureStringWidth(s, Font, false))),
                                      y, Z, statName, GameFont.GetColor(SystemColor.ColorCritical), Font);

                int paddingAfterLabel = 4;

                string defaultValueText = string.Empty;
                // Left alignment or a valueWidth of 0 puts the value 4 pixels after the label,
                // using the label's measured width when labelWidth is 0. Otherwise the value is
                // right-aligned in a valueWidth box after labelWidth: labelWidth 60, valueWidth 30
                // and a 12-pixel value give x + 78. The lambda reads Label, so Label must already
                // be built.
                ValueLabel = new TextBlock(s => (valueAlignment == HorizontalAlignment.Left) || (valueWidth == 0) ? x + ((labelWidth == 0 ? Label.TextWidth : labelWidth) + paddingAfterLabel) : x + labelWidth + (valueWidth - GameFont.MeasureStringWidth(s, Font, false)), y, Z, defaultValueText, GameFont.GetColor(valueColor), Font);
        }
        #endregion

        #region Methods
        public void SetParent(GameObject parent)
        {
            Label.TextGameObject.transform.SetParent(parent.transform);
            if(Label.TextShadowGameObject != null) { Label.TextShadowGameObject.transform.SetParent(parent.transform); }
            
            ValueLabel.TextGameObject.transform.SetParent(parent.transform);
            if (ValueLabel.TextShadowGameObject != null) { ValueLabel.TextShadowGameObject.transform.SetParent(parent.transform); }
        }

        public void SetLabelText(string text)
        {
            Label.SetText(text);
        }

        public void SetColor(Color color) {
            Label.SetColor(color);
        }

        public void SetValueColor(Color color) {
            ValueLabel.SetColor(color);
        }

        /// <summary>
        /// Updates text to current value
        /// </summary>
        public virtual void UpdateValue(T battler, bool obfuscateValue = false) {
            // The accessor runs even when the value is hidden, so CurrentValue holds the real
            // value while "??" is on screen.
            CurrentValue = _valueAccessor(battler);
            string valueText = GetValueText(battler, obfuscateValue);

            // The color function is skipped while the value is hidden, so a hidden value keeps the
            // color the value label already has.
            if (_getValueColor != null && !obfuscateValue) {
                ValueLabel.SetText(valueText, _getValueColor(battler));
            } else {
                ValueLabel.SetText(valueText);
            }
        }


        protected virtual string GetValueText(T provider, bool obfuscateValue = false) {
            // A display-text function replaces ToString, and hiding replaces both. The percent
            // sign is added afterwards in every case, so a hidden percentage shows "??%" and a
            // value of 25 shows "25%".
            string valueText = obfuscateValue ? "??" : _getValueDisplayText != null ? _getValueDisplayText(provider) : CurrentValue.ToString();
            if (IsPercentage) {
                valueText += "%";
            }
            return valueText;
        }

        public virtual void Dispose() {
            Label.Dispose();
            ValueLabel.Dispose();
        }
        #endregion
    }
}
