/*
 * Shows a battle panel for one battler: name, level, HP and MP bars with number readouts, seven
 * stat rows in three icon groups, and a status effect list with a details box under the main
 * window. The constructor lays out every control relative to the given origin and leaves them all
 * hidden. SetTarget binds a battler's values and closes the list. Update reads input to open or
 * close the list and refreshes the details text when the selection moves. The flag
 * _showingStatusEffectDescription decides whether the details box shows, and Visible and
 * CursorOnStatusEffectList both read it.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Battle;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Player;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.HudBars;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Battle
{
	public class ExpandedTargetInfoWindow
	{
		/// <summary>
		/// True from ActivateStatusEffectList until DeactivateStatusEffectList or SetTarget, which
		/// is the time the details box is open.
		/// </summary>
		public bool CursorOnStatusEffectList
		{
			get
			{
				return this._showingStatusEffectDescription;
			}
		}

		/// <summary>
		/// The getter reports only the background's state. The setter passes the value to every
		/// control, but the details box and its text also need _showingStatusEffectDescription.
		/// Showing the window therefore reopens the details box only if the list was active when it
		/// was hidden.
		/// </summary>
		public bool Visible
		{
			get
			{
				return this._background.Visible;
			}
			set
			{
				this._background.Visible = value;
				this._targetName.Visible = value;
				this._statusEffectsAreaLabel.Visible = value;
				this._hpBarLabel.Visible = value;
				this._mpBarLabel.Visible = value;
				this._hpBarNumberLabel.Visible = value;
				this._mpBarNumberLabel.Visible = value;
				this._hpBar.Visible = value;
				this._mpBar.Visible = value;
				// The stat rows and icons are lists, so each member is switched on its own.
				this._statRows.ForEach(delegate(StatRow<CharacterStats, int> x)
				{
					x.Visible = value;
				});
				this._statIcons.ForEach(delegate(GameObject x)
				{
					x.SetActive(value);
				});
				this._buttonTooltip.Visible = value;
				this._showEffectsTooltip.Visible = value;
				this._hideEffectsTooltip.Visible = false;
				this._statusEffectList.Visible = value;
				this._levelLabel.Visible = (value && !this._targetIsEnemyBattler);
				this._detailsBackground.Visible = (value && this._showingStatusEffectDescription);
				this._detailsLine1.Visible = (value && this._showingStatusEffectDescription);
			}
		}

		/// <summary>
		/// Z-order example for z = 100: zOrder = -32401, so the background sits at -32402. The text
		/// blocks use zOrder + 32501 = 100, which puts them back at z, in front of the background.
		/// The details window later uses zOrder + 10.
		/// </summary>
		public ExpandedTargetInfoWindow(int x, int y, int z, int width)
		{
			this._width = width;
			int height = 151;
			// The details box starts 3 px above the main window's bottom edge, so the two frames
			// overlap. With y = 10 and height 151, detailsY = 158.
			int detailsY = y + height - 3;
			int lineHeight = 11;
			int zOrder = z - 32501;
			this._background = new Window("", zOrder - 1, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
			this._background.BackgroundOpacity = 225;
			this._background.ShowFrameAndBackground = true;
			this._background.UpdatePositionAndBounds(x, y, this._width, height);
			GameFont.MeasureStringWidth("Less", true);
			// Tooltips sit 15 px above the bottom edge. The "Less" tooltip is anchored 8 px inside
			// the right edge, and both effects tooltips sit 40 px further left at the same spot.
			this._buttonTooltip = new ButtonTooltip(x + width - 8, y + height - 15, z, GameButton.MoreInfo, "Less", true);
			this._showEffectsTooltip = new ButtonTooltip(x + width - 8 - 40, y + height - 15, z, GameButton.Map, "Effects", true);
			this._hideEffectsTooltip = new ButtonTooltip(x + width - 8 - 40, y + height - 15, z, GameButton.Map, "Effects", true);
			this._hideEffectsTooltip.Visible = false;
			// From here on, x and y are the inner origin, 8 px in from the frame. Everything below
			// is placed relative to them.
			x += 8;
			y += 8;
			this._targetName = new TextBlock(x, y, zOrder + 32501, string.Empty, GameFont.GetColor(SystemColor.ColorKnockout));
			y++;
			// After the extra y++ step, the HP row lies 16 px below the name line (lineHeight 11 +
			// 5). The MP row lies 15 px below that.
			int barY = y + lineHeight + 5;
			this._hpBarLabel = new TextBlock(x, barY, zOrder + 32501, "HP:", GameFont.GetColor(SystemColor.ColorCritical));
			this._hpBarNumberLabel = new DoubleStatRow<Battler, string>(x - 3, barY - 6, string.Empty, (Battler a) => a.BattlerStats.Hp.ToString(), (Battler a) => a.BattlerStats.MaxHp.ToString(), 53, 53, HorizontalAlignment.Right, HorizontalAlignment.Right, false, SystemColor.ColorDefault, zOrder, null);
			// The bar starts 11 px right of the "HP:" label and is 95 px wide. It has no owner
			// until SetTarget calls SetOwner.
			this._hpBar = new ShortHudBar<CharacterStats>(null, x + 11, barY, z, 95, (CharacterStats a) => a.Hp, (CharacterStats a) => a.MaxHp, new Color(0f, 0.84f, 0f), false, "ShortBar");
			barY += 15;
			this._mpBarLabel = new TextBlock(x, barY, zOrder + 32501, "MP:", GameFont.GetColor(SystemColor.ColorCritical));
			// The (int) casts drop any fractional MP before it is shown. The MP bar below does the
			// same for its fill.
			this._mpBarNumberLabel = new DoubleStatRow<Battler, string>(x - 3, barY - 6, string.Empty, (Battler a) => ((int)a.BattlerStats.Mp).ToString(), (Battler a) => ((int)a.BattlerStats.MaxMp).ToString(), 53, 53, HorizontalAlignment.Right, HorizontalAlignment.Right, false, SystemColor.ColorDefault, zOrder, null);
			this._mpBar = new ShortHudBar<CharacterStats>(null, x + 11, barY, z, 95, (CharacterStats a) => (int)a.Mp, (CharacterStats a) => (int)a.MaxMp, new Color(0f, 0.65f, 1f), false, "ShortBar");
			// The right edge used for the level text. The label's position function subtracts the
			// measured width of each string, so the text ends at this edge. With width 200 the
			// edge is x + 182.
			this._levelStartingX = x + this._width - 16 - 2;
			this._levelLabel = new TextBlock((string s) => this._levelStartingX - GameFont.MeasureStringWidth(s, GameFontType.MenuText, false), y - 1, zOrder + 32501, string.Empty);
			// Stat rows start 44 px below the inner top, under the bars. The text column is 17 px
			// right of x, which leaves room for the group icons drawn at x.
			int statY = y + 44;
			int statX = x + 17;
			int labelWidth = 71;
			int valueWidth = 16;
			this._statIcons = new List<GameObject>();
			this._statRows = new List<StatRow<CharacterStats, int>>();
			this._statIcons.Add(SpriteUtility.CreateSprite(x, statY - 1, z, ResourceUtility.LoadTexture("Icons", "StatusMenu_Offense"), 0.5f, null, ""));
			// The value colour compares each stat with its value without modifiers, using
			// GetStatColor.
			this._statRows.Add(new StatRow<CharacterStats, int>(statX, statY, "Physical Damage:", (CharacterStats b) => (int)b.PhysicalDamage, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, zOrder, (CharacterStats b) => this.GetStatColor((int)b.PhysicalDamage, (int)b.PhysicalDamageWithoutStatModifers), null, null));
			statY += lineHeight;
			this._statRows.Add(new StatRow<CharacterStats, int>(statX, statY, "Magical Damage:", (CharacterStats b) => (int)b.MagicalDamage, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, zOrder, (CharacterStats b) => this.GetStatColor((int)b.MagicalDamage, (int)b.MagicalDamageWithoutStatModifers), null, null));
			statY += lineHeight;
			this._statRows.Add(new StatRow<CharacterStats, int>(statX, statY, "Critical Hit Rate:", (CharacterStats b) => (int)b.CriticalHitRate, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, zOrder, (CharacterStats b) => this.GetStatColor((int)b.CriticalHitRate, (int)b.CriticalHitRateWithoutStatModifers), null, null));
			statY += lineHeight;
			// A 3 px gap separates the offense, defense and utility groups. Each new icon is drawn
			// at its group's first row.
			statY += 3;
			this._statIcons.Add(SpriteUtility.CreateSprite(x, statY - 1, z, ResourceUtility.LoadTexture("Icons", "StatusMenu_Defense"), 0.5f, null, ""));
			this._statRows.Add(new StatRow<CharacterStats, int>(statX, statY, "Physical Defense:", (CharacterStats b) => (int)b.PhysicalDefense, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, zOrder, (CharacterStats b) => this.GetStatColor((int)b.PhysicalDefense, (int)b.PhysicalDefenseWithoutStatModifers), null, null));
			statY += lineHeight;
			this._statRows.Add(new StatRow<CharacterStats, int>(statX, statY, "Magical Defense:", (CharacterStats b) => (int)b.MagicalDefense, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, zOrder, (CharacterStats b) => this.GetStatColor((int)b.MagicalDefense, (int)b.MagicalDefenseWithoutStatModifers), null, null));
			statY += lineHeight;
			statY += 3;
			this._statIcons.Add(SpriteUtility.CreateSprite(x, statY - 1, z, ResourceUtility.LoadTexture("Icons", "StatusMenu_Utility"), 0.5f, null, ""));
			this._statRows.Add(new StatRow<CharacterStats, int>(statX, statY, "Dodge Rate:", (CharacterStats b) => (int)b.DodgeRate, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, zOrder, (CharacterStats b) => this.GetStatColor((int)b.DodgeRate, (int)b.DodgeRateWithoutStatModifers), null, null));
			statY += lineHeight;
			this._statRows.Add(new StatRow<CharacterStats, int>(statX, statY, "Speed:", (CharacterStats b) => (int)b.Speed, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, zOrder, (CharacterStats b) => this.GetStatColor((int)b.Speed, (int)b.SpeedWithoutStatModifers), null, null));
			statY += lineHeight;
			this._statRows.Add(new StatRow<CharacterStats, int>(statX, statY, "MP Regen:", (CharacterStats b) => (int)b.MpRegen, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, zOrder, (CharacterStats b) => this.GetStatColor((int)b.MpRegen, (int)b.MpRegenWithoutStatModifers), null, null));
			statY += lineHeight;
			// The effects column starts at x + 116, just right of the bars, which end at x + 106.
			int effectsX = x + 116;
			int effectsY = y + lineHeight + 2;
			this._statusEffectsAreaLabel = new TextBlock(effectsX, effectsY, z + 2, "Status Effects", GameFont.GetColor(SystemColor.ColorCritical));
			effectsY += lineHeight + 2;
			this._statusEffectList = new StatusEffectList(effectsX, effectsY, z + 1);
			zOrder += 10;
			this._detailsBackground = new Window("", zOrder, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
			this._detailsBackground.ShowFrameAndBackground = true;
			// x - 8 undoes the inner padding, so the details box lines up with the main window's
			// left edge. It is 41 px tall.
			this._detailsBackground.UpdatePositionAndBounds(x - 8, detailsY, this._width, 41);
			detailsY += 8;
			this._detailsLine1 = new TextBlock(x, detailsY, zOrder + 32501, string.Empty);
			detailsY += lineHeight;
			// This replaces the earlier 225, so both windows are fully opaque.
			this._background.BackgroundOpacity = byte.MaxValue;
			this._detailsBackground.BackgroundOpacity = byte.MaxValue;
			this._detailsBackground.Visible = false;
			this._statusEffectList.Active = false;
			// Everything starts hidden. Because the flag is still false, the details box stays
			// hidden as well.
			this.Visible = false;
		}

		/// <summary>
		/// A current value below its base gives ColorKnockout, one above gives ColorHeal, and an
		/// equal one gives ColorDefault. For example, 12 against a base of 10 gives ColorHeal.
		/// </summary>
		private SystemColor GetStatColor(int currentValue, int baseValue)
		{
			if (currentValue < baseValue)
			{
				return SystemColor.ColorKnockout;
			}
			if (currentValue > baseValue)
			{
				return SystemColor.ColorHeal;
			}
			return SystemColor.ColorDefault;
		}

		/// <summary>
		/// Rebinds every readout to the battler. A Berserker's MP bar uses the rage red, and all
		/// others use the same blue as the constructor. An EnemyBattler's name is drawn in
		/// ColorKnockout.
		/// </summary>
		public void SetTarget(Battler battler)
		{
			bool isBerserker = battler.BattlerStats.SpecializationClass == CharacterSpecializationClass.Berserker;
			this._mpBar.Color = (isBerserker ? GameFont.GetColor(SystemColor.RageBarRed) : new Color(0f, 0.65f, 1f));
			this._background.Visible = true;
			this.DeactivateStatusEffectList();
			this._targetIsEnemyBattler = false;
			this._levelLabel.SetText("Level: {0}", new string[]
			{
				battler.Level.ToString()
			});
			this._levelLabel.Visible = true;
			// The effects are loaded before the details text is refreshed at the end, so that text
			// comes from the new list.
			this._statusEffectList.SetEffects(battler.StatusEffectDisplays);
			this._targetName.SetText(battler.Name, (battler is EnemyBattler) ? SystemColor.ColorKnockout : SystemColor.ColorDefault, new string[0]);
			this._hpBar.SetOwner(battler.BattlerStats);
			this._mpBar.SetOwner(battler.BattlerStats);
			WindowUtility.PadString(string.Format("{0}/{1}", battler.BattlerStats.Hp.ToString(), battler.BattlerStats.MaxHp.ToString()), 23, false);
			this._hpBarNumberLabel.UpdateValue(battler, false);
			WindowUtility.PadString(string.Format("{0}/{1}", battler.BattlerStats.Mp.ToString(), battler.BattlerStats.MaxMp.ToString()), 23, false);
			this._mpBarNumberLabel.UpdateValue(battler, false);
			// Each stat row reads its value and colour from the battler's stats at this call.
			// Later changes need another SetTarget.
			this._statRows.ForEach(delegate(StatRow<CharacterStats, int> s)
			{
				s.UpdateValue(battler.BattlerStats, false);
			});
			// The list stays closed for a new target. The flag is cleared and the details text is
			// taken from the new selection, or left empty if there is none.
			this._statusEffectList.Active = false;
			this._showingStatusEffectDescription = false;
			this.UpdateSelectedStatusEffectText();
		}

		/// <summary>
		/// Swaps the effects tooltips, opens the details box and fills it straight away. The
		/// selection may have changed while the list was closed.
		/// </summary>
		private void ActivateStatusEffectList()
		{
			this._statusEffectList.Active = true;
			this._showEffectsTooltip.Visible = false;
			this._hideEffectsTooltip.Visible = true;
			this._detailsBackground.Visible = true;
			this._showingStatusEffectDescription = true;
			this._detailsLine1.Visible = true;
			this.UpdateSelectedStatusEffectText();
		}

		/// <summary>
		/// Public so that a caller can close the list from outside. The details text is left as it
		/// was, and the next activation rewrites it.
		/// </summary>
		public void DeactivateStatusEffectList()
		{
			this._statusEffectList.Active = false;
			this._showEffectsTooltip.Visible = true;
			this._hideEffectsTooltip.Visible = false;
			this._detailsBackground.Visible = false;
			this._showingStatusEffectDescription = false;
			this._detailsLine1.Visible = false;
		}

		/// <summary>
		/// Clears the text when nothing is selected, such as when the list is empty.
		/// </summary>
		private void UpdateSelectedStatusEffectText()
		{
			if (this._statusEffectList.SelectedValue == null)
			{
				this._detailsLine1.SetText("", new string[0]);
				return;
			}
			this._detailsLine1.SetText(this._statusEffectList.SelectedValue.Description, this._statusEffectList.SelectedValue.DescriptionParameters);
		}

		/// <summary>
		/// Map toggles the list. It opens only when the list holds at least one effect; otherwise
		/// nothing happens and no sound plays. Cancel only closes the list. Because Map is checked
		/// first, pressing both in one frame takes the Map branch.
		/// </summary>
		public void Update()
		{
			if (GameInput.Instance.IsTriggered(GameButton.Map))
			{
				if (this._statusEffectList.Active)
				{
					PlayerTurnHandler.Instance.PlayCancelSound();
					this.DeactivateStatusEffectList();
				}
				else if (this._statusEffectList.Count > 0)
				{
					PlayerTurnHandler.Instance.PlayOkSound();
					this.ActivateStatusEffectList();
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Cancel) && this._statusEffectList.Active)
			{
				PlayerTurnHandler.Instance.PlayCancelSound();
				this.DeactivateStatusEffectList();
			}
			// The selection is saved before the list handles its own input. The text is then
			// rewritten only when the selected effect changes, which is checked by reference.
			StatusEffect selectedValue = this._statusEffectList.SelectedValue;
			this._statusEffectList.Update();
			if (selectedValue != this._statusEffectList.SelectedValue)
			{
				this.UpdateSelectedStatusEffectText();
			}
		}

		/// <summary>
		/// Icons are plain GameObjects and are destroyed through Unity. Every other control
		/// releases itself with Dispose, and the window must not be used afterwards.
		/// </summary>
		public void Dispose()
		{
			this._background.Dispose();
			this._targetName.Dispose();
			this._statRows.ForEach(delegate(StatRow<CharacterStats, int> x)
			{
				x.Dispose();
			});
			this._statusEffectsAreaLabel.Dispose();
			this._hpBarLabel.Dispose();
			this._mpBarLabel.Dispose();
			this._hpBarNumberLabel.Dispose();
			this._mpBarNumberLabel.Dispose();
			this._statIcons.ForEach(delegate(GameObject x)
			{
				UnityEngine.Object.Destroy(x);
			});
			this._buttonTooltip.Dispose();
			this._showEffectsTooltip.Dispose();
			this._hideEffectsTooltip.Dispose();
			this._levelLabel.Dispose();
			this._detailsBackground.Dispose();
			this._detailsLine1.Dispose();
			this._hpBar.Dispose();
			this._mpBar.Dispose();
			this._statusEffectList.Dispose();
		}

		private Window _detailsBackground;

		private TextBlock _detailsLine1;

		private Window _background;

		private TextBlock _targetName;

		private TextBlock _levelLabel;

		/// <summary>
		/// Read each time the level label measures its text, so it must stay the right edge of the
		/// level area.
		/// </summary>
		private int _levelStartingX;

		private bool _targetIsEnemyBattler;

		private DoubleStatRow<Battler, string> _hpBarNumberLabel;

		private DoubleStatRow<Battler, string> _mpBarNumberLabel;

		private TextBlock _hpBarLabel;

		private TextBlock _mpBarLabel;

		private ShortHudBar<CharacterStats> _hpBar;

		private ShortHudBar<CharacterStats> _mpBar;

		private List<GameObject> _statIcons;

		private List<StatRow<CharacterStats, int>> _statRows;

		private TextBlock _statusEffectsAreaLabel;

		private ButtonTooltip _buttonTooltip;

		private ButtonTooltip _showEffectsTooltip;

		private ButtonTooltip _hideEffectsTooltip;

		/// <summary>
		/// Drives the details box visibility in the Visible setter and backs
		/// CursorOnStatusEffectList.
		/// </summary>
		private bool _showingStatusEffectDescription;

		private int _statusEffectIconStartingX;

		private int _statusEffectIconStartingY;

		private int _statusEffectIconSpacing;

		private int _width;

		private StatusEffectList _statusEffectList;
	}
}
