/*
 * Displays an integer stat row that can preview a proposed new value next to the current one. The
 * constructor can build a " > " prefix and a change label to the right of the value column.
 * SetPotentialChange shows both labels, colored by whether the proposal is lower or higher, and
 * hides them when the proposal equals the current value. UpdateValue resets the proposal to the
 * current value, so a caller that wants a preview must call SetPotentialChange after each
 * UpdateValue. The Visible override shows the change labels only while a difference is pending.
 */
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using System;

namespace Assets.Scripts.UI.Controls
{
    public class ChangeTrackingStatRow<T> : StatRow<T, int>
    {
        protected TextBlock ChangeLabel { get; private set; }
        protected TextBlock ChangeLabelPrefix { get; private set; }
        public int PotentialNewValue { get; private set; }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;

                if (ChangeLabel != null)
                {
                    // Both change labels follow the row's visibility but stay hidden when no
                    // change is pending, so showing the row never reveals a leftover " > ".
                    ChangeLabel.Visible = value && PotentialNewValue != CurrentValue;
                }

                if (ChangeLabelPrefix != null)
                {
                    ChangeLabelPrefix.Visible = value && PotentialNewValue != CurrentValue;
                }
            }
        }

        public ChangeTrackingStatRow(int x, int y, string statName, Func<T, int> valueAccessor, int labelWidth, int valueWidth, HorizontalAlignment labelAlignment = HorizontalAlignment.Left, HorizontalAlignment valueAlignment = HorizontalAlignment.Right, bool isPercentage = false, SystemColor valueColor = SystemColor.ColorDefault, int zOffset = 2, Func<T, SystemColor> getValueColor = null, bool includeChangeLabel = true, GameFontType? font = null, Func<T, string> getValueDisplayText = null)
            : base(x, y, statName, valueAccessor, labelWidth, valueWidth, labelAlignment, valueAlignment, isPercentage, valueColor, zOffset, getValueColor, font, getValueDisplayText)
        {
            // Starts at zero so that a new row, whose PotentialNewValue is also zero, counts as
            // having no pending change.
            CurrentValue = 0;

            if (!includeChangeLabel)
            {
                return;
            }

            // The change labels start two pixels past the end of the value column; for example,
            // labelWidth 40 and valueWidth 20 put the prefix at the original x plus 62.
            x += labelWidth + valueWidth + 2;
            string changeText = " > ";

            ChangeLabelPrefix = new TextBlock(x, y, this.Z, changeText, GameFont.GetColor(SystemColor.ColorDefault), Font);
            ChangeLabelPrefix.Visible = false;

            x += GameFont.MeasureStringWidth(changeText, Font, true);

            // The change label sits immediately after the measured width of the prefix text, and
            // SetPotentialChange replaces its text and color.
            ChangeLabel = new TextBlock(x, y, this.Z, changeText, GameFont.GetColor(SystemColor.ColorHeal), Font);
        }

        public override void UpdateValue(T battler, bool obfuscateValue = false)
        {
            base.UpdateValue(battler, obfuscateValue);

            // Rows built without change labels skip this. For the others, passing the freshly read
            // value clears any preview and hides both labels.
            if (ChangeLabel != null)
            {
                SetPotentialChange(CurrentValue);
            }
        }

        /// <summary>
        /// Dereferences both change labels without null checks, so this may only be called on rows
        /// built with includeChangeLabel true.
        /// </summary>
        public void SetPotentialChange(int newValue)
        {
            PotentialNewValue = newValue;

            if (PotentialNewValue == CurrentValue)
            {
                ChangeLabel.Visible = false;
                ChangeLabelPrefix.Visible = false;

                return;
            }

            string valueStr = PotentialNewValue.ToString();
            if (IsPercentage)
            {
                valueStr += "%";
            }

            ChangeLabel.Visible = true;
            ChangeLabelPrefix.Visible = true;
            // Lower proposals use the injury color and higher ones the medical-aid color. For
            // example, current 10 and proposed 12 shows "12", or "12%" on a percentage row, in the
            // medical-aid color.
            ChangeLabel.SetText(valueStr, PotentialNewValue < CurrentValue ? SystemColor.ColorInjury : SystemColor.ColorMedicalAid);
        }

        public override void Dispose()
        {
            base.Dispose();

            if (ChangeLabel != null) { ChangeLabel.Dispose(); }
            if (ChangeLabelPrefix != null) { ChangeLabelPrefix.Dispose(); }
        }
    }
}
