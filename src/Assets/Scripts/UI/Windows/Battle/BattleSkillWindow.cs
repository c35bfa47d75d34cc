/*
 * Shows a player's battle skills as a list of up to six rows, with a details panel beside it for
 * the highlighted skill. SetPlayer fills the rows from the player's skills, marks skills the
 * player cannot use as disabled and highlights the first row. While Active is true, Update moves
 * the highlight with Up and Down, wrapping at either end. Each move calls UpdateSelectedSkill,
 * which refreshes the icon, name, MP cost, damage or heal estimate and up to nine description
 * lines. The current row is not stored anywhere; it is found by scanning the rows' Highlighted
 * flags.
 */
#region

using Assets.Scripts.Audio;
using Assets.Scripts.Battle;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

namespace Assets.Scripts.UI.Windows.Battle
{
    public class BattleSkillWindow : PlayerTurnWindow
    {
        /// <summary>
        /// HEIGHT and LIST_WIDTH size the list window built by the parameterless constructor.
        /// </summary>
        private const int HEIGHT = 106;
        private const int LIST_WIDTH = 110;
        /// <summary>
        /// Size of the details panel, which sits to the right of the list.
        /// </summary>
        private const int DETAILS_WIDTH = 160;
        private const int DETAILS_HEIGHT = 142;

        private PlayerBattler _player;

        private List<BattleWindowListOption<BattleSkill>> _listOptions;
        /// <summary>
        /// Index of the last row that holds a skill. Up and Down wrap at this row rather than at
        /// the sixth. SetPlayer sets it to min(skill count - 1, 5): 3 skills give 2, and 10 skills
        /// give 5.
        /// </summary>
        private int _maxSkillIndex;

        private Window _skillSelectionInfoWindow;
        private DividerLine _dividerLine;

        private Texture2D _skillIconTexture;
        private GameObject _skillIcon;

        //Side
        private TextBlock _name;

        /// <summary>
        /// Both rows compute their value text from a BattleSkill through the delegates given in the
        /// constructor, each time UpdateValue is called.
        /// </summary>
        private StatRow<BattleSkill, string> _mpCost;
        private StatRow<BattleSkill, string> _estimatedDamage;

        /// <summary>
        /// The description has a fixed nine lines, filled in order by UpdateSelectedSkill; entries
        /// past the ninth are not shown.
        /// </summary>
        private TextBlock _descriptionLine1;

        private TextBlock _descriptionLine2;
        private TextBlock _descriptionLine3;
        private TextBlock _descriptionLine4;
        private TextBlock _descriptionLine5;
        private TextBlock _descriptionLine6;
        private TextBlock _descriptionLine7;
        private TextBlock _descriptionLine8;
        private TextBlock _descriptionLine9;

        private int _x;
        private int _y;

        public bool Active { get; set; }

        /// <summary>
        /// Each child control and the icon GameObject has its own visibility, so the value is
        /// forwarded to every one of them.
        /// </summary>
        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;

                _listOptions.ForEach(x => { x.Visible = value; });

                _skillSelectionInfoWindow.Visible = value;
                _estimatedDamage.Visible = value;
                _name.Visible = value;
                _skillIcon.SetActive(value);
                _mpCost.Visible = value;
                _dividerLine.Visible = value;
                _descriptionLine1.Visible = value;
                _descriptionLine2.Visible = value;
                _descriptionLine3.Visible = value;
                _descriptionLine4.Visible = value;
                _descriptionLine5.Visible = value;
                _descriptionLine6.Visible = value;
                _descriptionLine7.Visible = value;
                _descriptionLine8.Visible = value;
                _descriptionLine9.Visible = value;
            }
        }

        /// <summary>
        /// Returns the first highlighted row, or 0 when no row is highlighted, so callers fall back
        /// to the top row.
        /// </summary>
        private int SelectedSkillIndex
        {
            get
            {
                for (var i = 0; i < _listOptions.Count; i++)
                {
                    if (_listOptions[i].Highlighted)
                    {
                        return i;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Default placement at (25, 36) with z 32503, using the list constants for width and
        /// height.
        /// </summary>
        public BattleSkillWindow() : this(25, 36, 32503, LIST_WIDTH,
            HEIGHT)
        {
        }

        public BattleSkillWindow(int x, int y, int z, int width, int height) : base(x, y, z, width, height)
        {
            // Child controls use this offset from base z 32501 instead of the z argument, which
            // only reaches the base window.
            var zSoffset = 10;
            _x = x;
            _y = y;

            // z becomes 32511; the rows, icon and divider use 32512 so they draw one layer above
            // the text.
            z = 32501 + zSoffset;

            // The details panel starts 6 units past the list's content width, placing it right
            // beside the list.
            var detailSectionX = x + ContentWidth + 8 - 2;
            var detailSectionY = y;

            _skillSelectionInfoWindow = new Window("Skills Info Window", zSoffset, WindowCorner.HorizontalJoint,
                WindowCorner.Bejeweled,
                WindowCorner.Bejeweled, WindowCorner.Bejeweled);
            _skillSelectionInfoWindow.BackgroundOpacity = 225;
            _skillSelectionInfoWindow.UpdatePositionAndBounds(detailSectionX, detailSectionY, DETAILS_WIDTH,
                DETAILS_HEIGHT);
            _skillSelectionInfoWindow.ShowFrameAndBackground = true;

            _listOptions = new List<BattleWindowListOption<BattleSkill>>();
            // Six rows spaced 12 units apart, starting 2 below ContentStartY, so row 3 sits at
            // ContentStartY + 38. Width 95 is where each row right-aligns its MP cost.
            for (int i = 0; i < 6; i++)
            {
                _listOptions.Add(new BattleWindowListOption<BattleSkill>(ContentStartX, ContentStartY + (i * 12) + 2,
                    z + 1, 95, GameFontType.ListText));
            }

            // Panel contents are inset 8 units from the panel's corner.
            x = detailSectionX + 8;
            y = detailSectionY + 8;
            var lineHeight = 10;

            // The icon starts as the top-left 16x16 cell of the sheet; UpdateSelectedSkill swaps
            // in the skill's SmallIconRect.
            _skillIconTexture = ResourceUtility.LoadTexture("Icons/Skills",
                "SkillIconsSmall");
            _skillIcon = SpriteUtility.CreateSprite(x, y - 2, _skillIconTexture,
                new Rect(0, 0, 16, 16),
                z + 1, "Skill Icon", 1);

            // The name sits 19 units right of the 16-unit icon and 4 units lower, to line up with
            // it.
            _name = new TextBlock(x + 19, y + 4, z, string.Empty,
                GameFont.GetColor(SystemColor.ColorDefault));
            y = y + 15;

            _dividerLine = new DividerLine(x - 1, y, z + 1, 146);
            y += lineHeight - 2;

            // The delegate reads _player when UpdateValue runs, not when the row is built, so it
            // uses whichever player SetPlayer stored last.
            _estimatedDamage = new StatRow<BattleSkill, string>(x, y, "Damage:",
                s => GetDamageRangeForSkill(_player, s),
                0, 8, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault,
                zSoffset);
            // Costs of zero or below are shown as "-".
            _mpCost = new StatRow<BattleSkill, string>(x + 40, y, "MP Cost:",
                s => s.MpCost > 0 ? s.MpCost.ToString() : "-", 92, 12,
                HorizontalAlignment.Right, HorizontalAlignment.Right, false, SystemColor.ColorDefault, zSoffset);

            // The nine description lines follow, 10 units apart.
            y += lineHeight + 5;

            _descriptionLine1 = new TextBlock(x, y, z, string.Empty);
            y += lineHeight;
            _descriptionLine2 = new TextBlock(x, y, z, string.Empty);
            y += lineHeight;
            _descriptionLine3 = new TextBlock(x, y, z, string.Empty);
            y += lineHeight;
            _descriptionLine4 = new TextBlock(x, y, z, string.Empty);
            y += lineHeight;
            _descriptionLine5 = new TextBlock(x, y, z, string.Empty);
            y += lineHeight;
            _descriptionLine6 = new TextBlock(x, y, z, string.Empty);
            y += lineHeight;
            _descriptionLine7 = new TextBlock(x, y, z, string.Empty);
            y += lineHeight;
            _descriptionLine8 = new TextBlock(x, y, z, string.Empty);
            y += lineHeight;
            _descriptionLine9 = new TextBlock(x, y, z, string.Empty);
        }

        /// <summary>
        /// Heals go through CalculateEstimatedHeal, which also takes UseHighestDamageStat; every
        /// other skill goes through CalculateEstimatedDamage. The estimate is shown as a 90%-110%
        /// range truncated to integers: 25 gives "22 - 27". An estimate of exactly 0 shows "-".
        /// </summary>
        private string GetDamageRangeForSkill(Battler battler, BattleSkill skill)
        {
            var value = 0;
            if (skill.IsHeal)
            {
                value = DamageCalculator.CalculateEstimatedHeal(_player, skill.DamageType, skill.Potency,
                    skill.UseHighestDamageStat);
            }
            else
            {
                value = DamageCalculator.CalculateEstimatedDamage(_player, skill.DamageType, skill.Potency);
            }

            if (value == 0)
            {
                return "-";
            }

            return $"{(int)(value * .9f)} - {(int)(value * 1.1f)}";
        }

        /// <summary>
        /// Moves the highlight back to row 0 and refreshes the details. UpdateSelectedSkill
        /// dereferences the skill, so row 0 needs a value, meaning the player has at least one
        /// skill.
        /// </summary>
        public void ResetIndex()
        {
            _listOptions[SelectedSkillIndex].Highlighted = false;
            _listOptions[0].Highlighted = true;

            UpdateSelectedSkill(_listOptions[0].Value);
        }

        /// <summary>
        /// Returns null when the highlighted row is disabled, i.e. CanUseSkill was false when
        /// SetPlayer last ran.
        /// </summary>
        public BattleSkill SelectedUsableSkill(PlayerBattler player)
        {
            var selectedOption = _listOptions[SelectedSkillIndex];

            if (selectedOption.Disabled)
            {
                return null;
            }

            return selectedOption.Value;
        }

        /// <summary>
        /// SetValues clears each row's highlight, so any earlier selection is dropped before row 0
        /// is highlighted again. Usability is checked only here; it is not re-checked until
        /// SetPlayer is called again.
        /// </summary>
        public override void SetPlayer(PlayerBattler player)
        {
            base.SetPlayer(player);
            _player = player;

            _maxSkillIndex = Mathf.Min(player.Skills.Count - 1, _listOptions.Count - 1);

            for (int i = 0; i < _listOptions.Count; i++)
            {
                // Rows past the player's skills are cleared to a null value with empty text, and
                // are not disabled.
                if (i >= player.Skills.Count)
                {
                    _listOptions[i].SetValues(null, 0, false, string.Empty, string.Empty);
                    continue;
                }

                var mpCost = player.Skills[i].MpCost > 0 ? player.Skills[i].MpCost.ToString() : "-";
                _listOptions[i].SetValues(player.Skills[i], 0, !player.CanUseSkill(player.Skills[i]),
                    player.Skills[i].Name, mpCost);
            }

            _listOptions[0].Highlighted = true;

            UpdateSelectedSkill(_listOptions[0].Value);
        }

        /// <summary>
        /// Only one direction is handled per frame, and Up is checked first. Moves between rows
        /// accept both fresh and held-repeat presses.
        /// </summary>
        public void Update()
        {
            if (!Active)
            {
                return;
            }

            if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
            {
                var index = SelectedSkillIndex;
                if (index > 0)
                {
                    _listOptions[index].Highlighted = false;

                    SoundEffects.PlayCursor();
                    _listOptions[index - 1].Highlighted = true;

                    UpdateSelectedSkill(_listOptions[index - 1].Value);
                }
                else if (!GameInput.Instance.IsRepeated(GameButton.Up))
                {
                    _listOptions[index].Highlighted = false;

                    SoundEffects.PlayCursor();
                    _listOptions[_maxSkillIndex].Highlighted = true;

                    UpdateSelectedSkill(_listOptions[_maxSkillIndex].Value);
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
            {
                var index = SelectedSkillIndex;
                if (index < _maxSkillIndex)
                {
                    _listOptions[index].Highlighted = false;

                    SoundEffects.PlayCursor();
                    _listOptions[index + 1].Highlighted = true;

                    UpdateSelectedSkill(_listOptions[index + 1].Value);
                }
                else if (!GameInput.Instance.IsRepeated(GameButton.Down))
                {
                    _listOptions[index].Highlighted = false;

                    SoundEffects.PlayCursor();
                    _listOptions[0].Highlighted = true;

                    UpdateSelectedSkill(_listOptions[0].Value);
                }
            }
        }

        private void UpdateSelectedSkill(BattleSkill skill)
        {
            var icon = skill.DamageType.GetDescription();
            // The sprite is cut from the shared sheet with its pivot at the bottom-left and 16
            // pixels per unit.
            _skillIcon.GetComponent<SpriteRenderer>().sprite =
                Sprite.Create(_skillIconTexture, skill.SmallIconRect, Vector2.zero, 16);

            _name.SetText(skill.Name);

            _mpCost.UpdateValue(skill);
            _estimatedDamage.SetLabelText(skill.IsHeal ? "Healing:" : "Damage:");
            _estimatedDamage.UpdateValue(skill);

            var descriptionList = new List<string>();

            // Entries whose localized text is blank are skipped, but the unlocalized strings are
            // what get stored.
            if (skill.DescriptionParagraph1.Length > 0)
            {
                for (var i = 0; i < skill.DescriptionParagraph1.Length; i++)
                {
                    if (string.IsNullOrWhiteSpace(skill.DescriptionParagraph1[i].Localize()))
                    {
                        continue;
                    }

                    descriptionList.Add(skill.DescriptionParagraph1[i]);
                }
            }

            if (skill.DescriptionParagraph2.Length > 0)
            {
                for (var i = 0; i < skill.DescriptionParagraph2.Length; i++)
                {
                    if (string.IsNullOrWhiteSpace(skill.DescriptionParagraph2[i].Localize()))
                    {
                        continue;
                    }

                    // A blank separator line goes before paragraphs 2 and 3 only when entry 0
                    // passes the blank check. For example, 2 lines of paragraph 1 plus 3 of
                    // paragraph 2 give 6 lines.
                    if (i == 0)
                    {
                        descriptionList.Add(string.Empty);
                    }

                    descriptionList.Add(skill.DescriptionParagraph2[i]);
                }
            }

            if (skill.DescriptionParagraph3.Length > 0)
            {
                for (var i = 0; i < skill.DescriptionParagraph3.Length; i++)
                {
                    if (string.IsNullOrWhiteSpace(skill.DescriptionParagraph3[i].Localize()))
                    {
                        continue;
                    }

                    if (i == 0)
                    {
                        descriptionList.Add(string.Empty);
                    }

                    descriptionList.Add(skill.DescriptionParagraph3[i]);
                }
            }

            // Lines beyond the list's length are cleared, so text from the previously selected
            // skill does not linger.
            _descriptionLine1.SetText(descriptionList.Count > 0 ? descriptionList[0] : string.Empty);
            _descriptionLine2.SetText(descriptionList.Count > 1 ? descriptionList[1] : string.Empty);
            _descriptionLine3.SetText(descriptionList.Count > 2 ? descriptionList[2] : string.Empty);
            _descriptionLine4.SetText(descriptionList.Count > 3 ? descriptionList[3] : string.Empty);
            _descriptionLine5.SetText(descriptionList.Count > 4 ? descriptionList[4] : string.Empty);
            _descriptionLine6.SetText(descriptionList.Count > 5 ? descriptionList[5] : string.Empty);
            _descriptionLine7.SetText(descriptionList.Count > 6 ? descriptionList[6] : string.Empty);
            _descriptionLine8.SetText(descriptionList.Count > 7 ? descriptionList[7] : string.Empty);
            _descriptionLine9.SetText(descriptionList.Count > 8 ? descriptionList[8] : string.Empty);
        }

        public override void Dispose()
        {
            base.Dispose();

            _listOptions.ForEach(x => { x.Dispose(); });

            _skillSelectionInfoWindow.Dispose();
            // The icon is a plain GameObject rather than a control, so it is destroyed instead of
            // disposed.
            UnityEngine.Object.Destroy(_skillIcon);
            _name.Dispose();
            _estimatedDamage.Dispose();
            _mpCost.Dispose();
            _dividerLine.Dispose();
            _descriptionLine1.Dispose();
            _descriptionLine2.Dispose();
            _descriptionLine3.Dispose();
            _descriptionLine4.Dispose();
            _descriptionLine5.Dispose();
            _descriptionLine6.Dispose();
            _descriptionLine7.Dispose();
            _descriptionLine8.Dispose();
            _descriptionLine9.Dispose();
        }
    }
}
