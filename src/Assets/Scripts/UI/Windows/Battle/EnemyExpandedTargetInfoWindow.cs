/*
 * Builds and drives a battle panel that shows one enemy's name, level, HP, damage/defense/speed,
 * AI behaviour and status effects, with "??" in place of values for enemies the player has not
 * scouted. The constructor lays every control out by stepping running x/y offsets and leaves the
 * panel hidden. SetTarget fills the controls for a battler and sets the shared _hideStats flag,
 * which the HP number lambdas read whenever they are re-evaluated. Update runs each frame to
 * toggle a status-effect browsing mode that opens a details strip with the selected effect's
 * description. Dispose releases every control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Player;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.HudBars;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Battle
{
    public class EnemyExpandedTargetInfoWindow
    {
        /// <summary>
        /// Height of the main background; it also places the details strip at y + 151 - 3, so the
        /// strip overlaps the main window's bottom 3 pixels.
        /// </summary>
        private const int WindowHeight = 151;

        private Window _detailsBackground;
        private TextBlock _detailsLine1;
        private Window _background;
        private TextBlock _targetName;
        private TextBlock _levelLabel;
        private TextBlock _aiTypeLabel;
        private TextBlock _aiDescriptionLabelLine1;
        private TextBlock _aiDescriptionLabelLine2;
        private GameObject _enemyAIIcon;
        private int _aiStartingX;
        private int _levelStartingX;
        /// <summary>
        /// True when the current target is an EnemyBattler whose Id is not in ScoutedEnemies. The
        /// HP number lambdas capture this field, so they follow its latest value on each
        /// UpdateValue call.
        /// </summary>
        private bool _hideStats;
        private DoubleStatRow<Battler, string> _hpBarNumberLabel;
        private TextBlock _hpBarLabel;
        private ShortHudBar<CharacterStats> _hpBar;
        /// <summary>
        /// Grey bar with constant 1/1 values, so it always draws full; SetTarget shows it instead
        /// of _hpBar when stats are hidden.
        /// </summary>
        private ShortHudBar<CharacterStats> _hpHiddenBar;

        private List<GameObject> _statIcons;
        private List<StatRow<CharacterStats, string>> _statRows;
        private TextBlock _statusEffectsAreaLabel;
        private StatusEffectList _statusEffectList;
        private ButtonTooltip _buttonTooltip;
        private ButtonTooltip _showEffectsTooltip;
        private ButtonTooltip _hideEffectsTooltip;
        private Dictionary<AIType, UnityEngine.Sprite> _aiIconSprites;
        /// <summary>
        /// True between ActivateStatusEffectList and DeactivateStatusEffectList; gates the details
        /// strip in the Visible setter.
        /// </summary>
        private bool _showingStatusEffectDescription;

        private int _statusEffectIconStartingX;
        private int _statusEffectIconStartingY;
        private int _statusEffectIconSpacing;
        private int _width;

        public bool CursorOnStatusEffectList { get { return _showingStatusEffectDescription; } }

        /// <summary>
        /// The getter reads only the background. The setter applies one value to both HP bars and
        /// the AI icon and labels, so the per-target hiding that SetTarget chooses holds only if
        /// SetTarget runs after the last Visible assignment.
        /// </summary>
        public bool Visible
        {
            get { return _background.Visible; }
            set
            {
                _background.Visible = value;
                _targetName.Visible = value;
                _statusEffectList.Visible = value;
                _statusEffectsAreaLabel.Visible = value;
                _hpBarLabel.Visible = value;
                _hpBarNumberLabel.Visible = value;
                _hpBar.Visible = value;
                _hpHiddenBar.Visible = value;
                _statRows.ForEach(x => { x.Visible = value; });
                _statIcons.ForEach(x => { x.SetActive(value); });
                _buttonTooltip.Visible = value;
                _showEffectsTooltip.Visible = value;
                // The hide-effects tooltip is always turned off here; only
                // ActivateStatusEffectList turns it on.
                _hideEffectsTooltip.Visible = false;
                _enemyAIIcon.SetActive(value);
                _aiTypeLabel.Visible = value;
                _aiDescriptionLabelLine1.Visible = value;
                _aiDescriptionLabelLine2.Visible = value;
                _levelLabel.Visible = value;
                // The details strip and its text appear only when the panel is shown and browsing
                // mode is on.
                _detailsBackground.Visible = value && _showingStatusEffectDescription;
                _detailsLine1.Visible = value && _showingStatusEffectDescription;
            }
        }

        /// <summary>
        /// x and y are the panel's top-left corner, z its text depth and width its full width. Rows
        /// are placed by adding rowHeight plus small gaps to a running y.
        /// </summary>
        public EnemyExpandedTargetInfoWindow(int x, int y, int z, int width)
        {
            _width = width;
            int height = WindowHeight;
            // Example: y = 20 gives a details strip at y = 168, just under the main window.
            int descriptionPanelY = y + height - 3;
            int rowHeight = 11;
            // Windows sit far below the text depth. Example: z = 100 gives -32401 here, -32402 for
            // the background, and nonTextBlockWindowZ + 32501 = 100 for text blocks.
            int nonTextBlockWindowZ = z - 32500 - 1;

            _background = new Window(String.Empty, nonTextBlockWindowZ - 1, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
            _background.BackgroundOpacity = 225;
            _background.ShowFrameAndBackground = true;
            _background.UpdatePositionAndBounds(x, y, _width, height);

            // ButtonTooltips
            int tooltipWidth = GameFont.MeasureStringWidth("Less", true);
            // The "Less" tooltip is anchored 8 px inside the right edge. The show and hide effects
            // tooltips share one spot 40 px further left and are swapped by the
            // activate/deactivate methods.
            _buttonTooltip = new ButtonTooltip(x + width - 8, y + height - 15, z, GameButton.MoreInfo, "Less", true);
            _showEffectsTooltip = new ButtonTooltip(x + width - 8 - 40, y + height - 15, z, GameButton.Map, "Effects", true);
            _hideEffectsTooltip = new ButtonTooltip(x + width - 8 - 40, y + height - 15, z, GameButton.Map, "Effects", true);
            _hideEffectsTooltip.Visible = false;

            // Slightly annoying - a lot of these elements are already designed to be right up
            // the edge. I'm choosing to indent everything by 8px on the x/left side.
            x += 8;
            // Every coordinate below already includes this 8 px inset.
            y += 8;

            // Target's name
            _targetName = new TextBlock(x, y, nonTextBlockWindowZ + 32501, String.Empty, GameFont.GetColor(SystemColor.ColorKnockout));
            y += 1;

            // HP label
            int rowY = y + rowHeight + 5;
            // HP row sits rowHeight + 5 = 16 px below the name row.
            _hpBarLabel = new TextBlock(x, rowY, nonTextBlockWindowZ + 32501, "HP:", GameFont.GetColor(SystemColor.ColorCritical));
            // The number pair is offset (-3, -6) from the label. Both 53 px fields are
            // right-aligned, and each shows "??" while _hideStats is set.
            _hpBarNumberLabel = new DoubleStatRow<Battler, string>(x - 3, rowY - 6, String.Empty, 
                a => _hideStats ? "??" : a.BattlerStats.Hp.ToString(), 
                a => _hideStats ? "??" : a.BattlerStats.MaxHp.ToString(),  53, 53,
                HorizontalAlignment.Right, HorizontalAlignment.Right, false, SystemColor.ColorDefault, nonTextBlockWindowZ, null);
            // Owner is null until SetTarget calls SetOwner. The visible bar is 95 px from x + 11;
            // the hidden bar is 88 px from x + 16.
            _hpBar = new ShortHudBar<CharacterStats>(null, x + 11, rowY, z, 95, a => a.Hp, a => a.MaxHp, new Color(0f, 0.84f, 0f), false, "ShortBar");
            _hpHiddenBar = new ShortHudBar<CharacterStats>(null, x + 16, rowY, z, 88, a => 1, a => 1, new Color(0.7f, 0.7f, 0.7f), false, "ShortBar");

            // Moves past the HP row (15 px) to the first stat row.
            rowY += rowHeight + 4;

            // AI pattern icons
            _aiIconSprites = new Dictionary<AIType, UnityEngine.Sprite>();
            // Sprites use a bottom-left pivot and 16 pixels per unit. SetTarget indexes this
            // dictionary directly, so an AIType with no entry here would throw
            // KeyNotFoundException.
            Texture2D t = ResourceUtility.LoadTexture("Icons", "MissingIcon");
            _aiIconSprites[AIType.None] = UnityEngine.Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero, 16f);
            t = ResourceUtility.LoadTexture("Icons", "AI_Assassin");
            _aiIconSprites[AIType.Assassin] = UnityEngine.Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero, 16f);
            t = ResourceUtility.LoadTexture("Icons", "AI_Disabler");
            _aiIconSprites[AIType.Disabler] = UnityEngine.Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero, 16f);
            t = ResourceUtility.LoadTexture("Icons", "AI_Boss");
            _aiIconSprites[AIType.Boss] = UnityEngine.Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero, 16f);
            t = ResourceUtility.LoadTexture("Icons", "AI_Support");
            _aiIconSprites[AIType.Support] = UnityEngine.Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero, 16f);
            t = ResourceUtility.LoadTexture("Icons", "AI_Random");
            _aiIconSprites[AIType.Random] = UnityEngine.Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero, 16f);
            // t is still the last texture loaded, so the Random icon's width sets the AI column
            // position.
            int aiStartingX = x + _width - t.width - 16;
            _aiStartingX = aiStartingX - 2;

            // Equals x + _width - 16, 8 px inside the background's right edge, because x already
            // carries the 8 px inset.
            _levelStartingX = aiStartingX + t.width;
            // The position lambda subtracts the measured text width, which right-aligns the level
            // text on _levelStartingX. y - 1 undoes the earlier +1 so the level shares the name's
            // row.
            _levelLabel = new TextBlock((s) => _levelStartingX - GameFont.MeasureStringWidth(s, GameFontType.MenuText), y - 1, nonTextBlockWindowZ + 32501, String.Empty);

            // Slightly different from the player target info window: stat icons next to the stats
            int currentY = rowY;
            int labelX = x + 17;
            int textWidth = 42;
            int textY = 0;
            _statIcons = new List<GameObject>();
            _statRows = new List<StatRow<CharacterStats, string>>();

            // Each stat uses the same pattern: icon at half scale one pixel above the row, row
            // text 2 px lower, then rowHeight + 3 = 14 px to the next stat.
            _statIcons.Add(SpriteUtility.CreateSprite(x, currentY - 1, z, ResourceUtility.LoadTexture("Icons", "StatusMenu_Offense"), 0.5f, null));
            currentY += 2;
            // Damage is shown as a 45%-55% range, truncated to int. Example: PhysicalDamage 30
            // gives 13.5 and 16.5, shown as "13 - 16". Its colour compares the current value with
            // the unmodified value.
            _statRows.Add(new StatRow<CharacterStats, string>(labelX, currentY, "Damage:", 
                b => ((int)(b.PhysicalDamage * 0.45f)).ToString() + " - " + ((int)(b.PhysicalDamage * 0.55f)).ToString(),
                textWidth, textY,
                HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, nonTextBlockWindowZ, b => GetStatColor((int)b.PhysicalDamage, (int)b.PhysicalDamageWithoutStatModifers), null));
            currentY += rowHeight + 3;

            _statIcons.Add(SpriteUtility.CreateSprite(x, currentY - 1, z, ResourceUtility.LoadTexture("Icons", "StatusMenu_Defense"), 0.5f, null));
            currentY += 2;
            _statRows.Add(new StatRow<CharacterStats, string>(labelX, currentY, "Defense", 
                b => ((int)(b.PhysicalDefense)).ToString(),
                textWidth, textY,
                HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, nonTextBlockWindowZ, b => GetStatColor((int)b.PhysicalDefense, (int)b.PhysicalDefenseWithoutStatModifers), null));
            currentY += rowHeight + 3;

            _statIcons.Add(SpriteUtility.CreateSprite(x, currentY - 1, z, ResourceUtility.LoadTexture("Icons", "StatusMenu_Utility"), 0.5f, null));
            currentY += 2;
            _statRows.Add(new StatRow<CharacterStats, string>(labelX, currentY, "Speed:", 
                b => ((int)(b.Speed)).ToString(),
                textWidth, textY,
                HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, nonTextBlockWindowZ, b => GetStatColor((int)b.Speed, (int)b.SpeedWithoutStatModifers), null));
            // One extra pixel of gap before the AI section.
            currentY += rowHeight + 4;

            // AI pattern settings
            _enemyAIIcon = SpriteUtility.CreateSprite(x, currentY, z, _aiIconSprites[AIType.None], String.Empty);
            currentY += 1;      

            _aiTypeLabel = new TextBlock(labelX, currentY, z, String.Empty, GameFont.GetColor(SystemColor.ColorCritical));
            currentY += rowHeight - 1;

            // Description lines
            _aiDescriptionLabelLine1 = new TextBlock(labelX, currentY, nonTextBlockWindowZ + 32501, String.Empty);
            currentY += rowHeight - 1;
            _aiDescriptionLabelLine2 = new TextBlock(labelX, currentY, nonTextBlockWindowZ + 32501, String.Empty);
            
            // Status effects
            int leftX = x + 116;
            // The status effects column restarts near the top of the panel, 116 px right of the
            // inset x, beside the HP and stat rows.
            currentY = y + rowHeight + 2;

            _statusEffectsAreaLabel = new TextBlock(leftX, currentY, z + 2, "Status Effects", GameFont.GetColor(SystemColor.ColorCritical));
            currentY += rowHeight + 2;
            _statusEffectList = new StatusEffectList(leftX, currentY, z + 1);

            // The details strip and its text get depths 10 higher than the main window and text (z
            // - 32491 and z + 10).
            nonTextBlockWindowZ += 10;

            // The details panel for when you open the effects themselves
            _detailsBackground = new Window(String.Empty, nonTextBlockWindowZ, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
            _detailsBackground.ShowFrameAndBackground = true;
            // x - 8 removes the inset so the strip lines up with the background's left edge; it is
            // 41 px tall and as wide as the panel.
            _detailsBackground.UpdatePositionAndBounds(x - 8, descriptionPanelY, _width, 41);

            descriptionPanelY += 8;
            _detailsLine1 = new TextBlock(x, descriptionPanelY, nonTextBlockWindowZ + 32501, String.Empty);
            descriptionPanelY += rowHeight;

            // Final opacity for both windows is fully opaque, overriding the 225 set earlier.
            _background.BackgroundOpacity = 255;
            _detailsBackground.BackgroundOpacity = 255;
            
            _detailsBackground.Visible = false;
            _statusEffectList.Active = false;

            // The panel starts hidden; callers must set Visible and call SetTarget.
            Visible = false;
        }

        /// <summary>
        /// Picks a colour from the current stat against its unmodified base. Example: 12 vs 10
        /// gives ColorHeal, 8 vs 10 gives ColorKnockout, and equal values give ColorDefault.
        /// </summary>
        private SystemColor GetStatColor(int currentValue, int baseValue)
        {
            if (currentValue < baseValue) return SystemColor.ColorKnockout;
            if (currentValue > baseValue) return SystemColor.ColorHeal;
            return SystemColor.ColorDefault;
        }

        /// <summary>
        /// The direct cast to EnemyBattler means the battler must be an EnemyBattler; any other
        /// type throws InvalidCastException. _hideStats is set first because every later step reads
        /// it.
        /// </summary>
        public void SetTarget(Battler battler)
        {
            _hideStats = battler is EnemyBattler && !MainData.PlayerData.ScoutedEnemies.Contains(battler.Id);
            // Only the background is forced visible; the other controls keep their visibility
            // except the HP bars, AI icon, AI label and the browsing-mode controls set below.
            _background.Visible = true;

            // Closes browsing mode before the effect list is replaced, so a new target never opens
            // with the details strip showing.
            DeactivateStatusEffectList();

            _statusEffectList.SetEffects(battler.StatusEffectDisplays);
            _targetName.SetText(battler.Name, battler is EnemyBattler ? SystemColor.ColorKnockout : SystemColor.ColorDefault);
            _levelLabel.SetText("Level: {0}", battler.Level.ToString());

            // AI settings
            AIType type = ((EnemyBattler)battler).AIType;
            string aiTypeText = _hideStats ? "??" : type.GetDescription();
            _aiTypeLabel.SetText(aiTypeText);
            _aiTypeLabel.Visible = !_hideStats;

            _enemyAIIcon.GetComponent<SpriteRenderer>().sprite = _aiIconSprites[type];
            _enemyAIIcon.SetActive(!_hideStats);

            // AIType.None and AIType.Random both fall through to "Randomly attacks".
            string typeDesc = type == AIType.Boss ? "Complex patterns" :
                type == AIType.Assassin ? "Attacks weakest target" :
                type == AIType.Support ? "Heals allies" :
                type == AIType.Disabler ? "Disables targets" :
                 "Randomly attacks";
            _aiDescriptionLabelLine1.SetText(_hideStats ? String.Empty : typeDesc);
            _aiDescriptionLabelLine2.SetText(String.Empty);

            _hpBar.SetOwner(battler.BattlerStats);
            _hpHiddenBar.SetOwner(battler.BattlerStats);
            _hpHiddenBar.Visible = _hideStats;
            _hpBar.Visible = !_hideStats;
            WindowUtility.PadString(String.Format("{0}/{1}", _hideStats ? "??" : battler.BattlerStats.Hp.ToString(), _hideStats ? "??" : battler.BattlerStats.MaxHp.ToString()), 23, false);
            // Runs after _hideStats is assigned, so the captured lambdas render "??" or numbers
            // for this target.
            _hpBarNumberLabel.UpdateValue(battler);
            WindowUtility.PadString(String.Format("{0}/{1}", _hideStats ? "??" : battler.BattlerStats.Mp.ToString(), _hideStats ? "??" : battler.BattlerStats.MaxMp.ToString()), 23, false);
            
            // Stat rows take the hide flag as a parameter instead of reading the field.
            _statRows.ForEach(s => { s.UpdateValue(battler.BattlerStats, _hideStats); });

            _statusEffectList.Active = false;
            _showingStatusEffectDescription = false;

            // Refreshes the details text for the new list's selection, or clears it if nothing is
            // selected.
            UpdateSelectedStatusEffectText();
        }

        /// <summary>
        /// Update reaches this only when the list has at least one effect. It hands the list
        /// selection, swaps the tooltips and opens the details strip.
        /// </summary>
        private void ActivateStatusEffectList()
        {
            _statusEffectList.Active = true;
            _showEffectsTooltip.Visible = false;
            _hideEffectsTooltip.Visible = true;
            _detailsBackground.Visible = true;
            _showingStatusEffectDescription = true;
            _detailsLine1.Visible = true;
            UpdateSelectedStatusEffectText();
        }

        /// <summary>
        /// Public so callers can close browsing mode; it is the reverse of
        /// ActivateStatusEffectList.
        /// </summary>
        public void DeactivateStatusEffectList()
        {
            _statusEffectList.Active = false;
            _showEffectsTooltip.Visible = true;
            _hideEffectsTooltip.Visible = false;
            _detailsBackground.Visible = false;
            _showingStatusEffectDescription = false;
            _detailsLine1.Visible = false;
        }

        private void UpdateSelectedStatusEffectText()
        {
            // With no selected effect the details line is cleared rather than left showing the
            // previous description.
            if (_statusEffectList.SelectedValue == null)
            {
                _detailsLine1.SetText(String.Empty);
                return;
            }
            _detailsLine1.SetText(_statusEffectList.SelectedValue.Description, _statusEffectList.SelectedValue.DescriptionParameters);
        }

        /// <summary>
        /// The Map button toggles browsing mode with the OK or cancel sound; Cancel only closes it.
        /// Because of the else-if, Map wins if both trigger in the same frame. Pressing Map with an
        /// empty list does nothing.
        /// </summary>
        public void Update()
        {
            if (GameInput.Instance.IsTriggered(GameButton.Map))
            {
                if (_statusEffectList.Active)
                {
                    PlayerTurnHandler.Instance.PlayCancelSound();
                    DeactivateStatusEffectList();
                }
                else if (_statusEffectList.Count > 0)
                {
                    PlayerTurnHandler.Instance.PlayOkSound();
                    ActivateStatusEffectList();
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                if (_statusEffectList.Active)
                {
                    PlayerTurnHandler.Instance.PlayCancelSound();
                    DeactivateStatusEffectList();
                }
            }

            // The selection is captured before the list's own Update so a cursor move can be
            // detected by reference comparison and the details text redrawn only then.
            StatusEffect oldValue = _statusEffectList.SelectedValue;
            _statusEffectList.Update();
            if (oldValue != _statusEffectList.SelectedValue) UpdateSelectedStatusEffectText();
        }

        /// <summary>
        /// Releases every control and icon GameObject made in the constructor; the GameObjects are
        /// destroyed through UnityEngine.Object.Destroy instead of disposed.
        /// </summary>
        public void Dispose()
        {
            _detailsBackground.Dispose();
            _background.Dispose();
            _targetName.Dispose();
            UnityEngine.Object.Destroy(_enemyAIIcon);
            _statusEffectList.Dispose();
            _statRows.ForEach(x => x.Dispose());
            _statusEffectsAreaLabel.Dispose();
            _hpBarLabel.Dispose();
            _hpBarNumberLabel.Dispose();
            _statIcons.ForEach(x => UnityEngine.Object.Destroy(x));
            _buttonTooltip.Dispose();
            _showEffectsTooltip.Dispose();
            _hideEffectsTooltip.Dispose();
            _aiTypeLabel.Dispose();
            _levelLabel.Dispose();
            _aiDescriptionLabelLine1.Dispose();
            _aiDescriptionLabelLine2.Dispose();
            _detailsLine1.Dispose();
            _hpBar.Dispose();
            _hpHiddenBar.Dispose();
        }
    }
}
