/*
 * Builds and drives a party status screen that shows one party member's level, experience, stats,
 * equipment and up to three stat-modifier icons. Start lays out the two windows and every control
 * once, binding each row to a GameActor accessor and registering most rows with a MoreInfoGrid. It
 * ends by calling ChangeActor, which pushes the chosen actor into every bound control; later calls
 * come from Update when the player pages through the party. Update gives input to the grid while
 * it is active, and otherwise handles paging, opening the grid and closing the scene. Dispose
 * tears down everything Start and ChangeActor created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.HudBars;
using Assets.Scripts.UI.Windows;
using UnityEngine;

namespace Assets.Scripts.UI.Menus
{
	public class StatusMenu : MenuScene
	{
		/// <summary>
		/// ToList copies the party into a new list, and its order sets the paging order. With no
		/// preselected actor, the first member is shown, and First throws on an empty party. If a
		/// preselected actor isn't in the party, IndexOf later returns -1, so Left pages to the
		/// last member and Right to the first.
		/// </summary>
		public StatusMenu(GameActor preselectedActor = null)
		{
			this._actors = MainData.PlayerData.Party.ToList<GameActor>();
			this._currentActor = ((preselectedActor != null) ? preselectedActor : this._actors.First<GameActor>());
		}

		public override void Start()
		{
			base.Start();
			// When the base scene refuses to start, none of the layout below is built.
			if (!this.CanStart)
			{
				return;
			}
			// The two windows share 210 pixels from y = 15. The stats window gets 210 - 50 = 160,
			// so the bio window begins at y = 15 + 160 = 175.
			int bioWindowHeight = 50;
			int statsWindowHeight = 210 - bioWindowHeight;
			this._statRows = new List<ChangeTrackingStatRow<GameActor>>();
			this._staticLabels = new List<TextBlock>();
			this._headerIcons = new List<GameObject>();
			this._statModifiers = new List<InjuryIcon>();
			this._dividerLines = new List<DividerLine>();
			// Both windows are parented to this root, so destroying it in Dispose also removes
			// them.
			this._menu = new GameObject
			{
				name = "Menu"
			};
			Window window = new Window("Stats Window", 0, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint);
			// The window is one pixel taller than statsWindowHeight, and the bio window starts one
			// pixel higher, so their VerticalJoint edges overlap.
			window.UpdatePositionAndBounds(0, 15, 320, statsWindowHeight + 1);
			window.WindowGameObject.transform.parent = this._menu.transform;
			window.ShowFrameAndBackground = true;
			// The layout constants below are reused and changed as the code moves down a column.
			// labelWidth and valueWidth are widened before the offense section and stay wide for
			// the right column.
			int leftColumnX = 78;
			int rightColumnX = 198;
			int x = leftColumnX;
			int y = 23;
			int z = 32511;
			int rowHeight = 12;
			int sectionGap = 5;
			int topY = y;
			int labelWidth = 18;
			int valueWidth = 20;
			int dividerWidth = 111;
			// Name and class start empty and are filled by ChangeActor. Their y values work out to
			// 156 - 8 = 148 and 156 + 12 - 8 - 1 = 159.
			this._actorName = new TextBlock(8, 156 - 8, z, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.ListText);
			this._className = new TextBlock(8, 156 + rowHeight - 8 - 1, z, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.ListText);
			// The label width is measured from the rendered "Level:" text, not taken from
			// labelWidth.
			this._levelRow = new StatRow<GameActor, int>(x, y, "Level:", (GameActor a) => a.Level, GameFont.MeasureStringWidth("Level:", GameFontType.MenuText, true), 0, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, 2, null, null, null);
			y += rowHeight;
			// The colour delegate picks ColorKnockout when the value without debuffs is higher
			// than the current value, meaning the stat is lowered. For example,
			// MaxHpWithoutDebuffs 120 against MaxHp 100 shows ColorKnockout, while equal or raised
			// values use ColorDefault. Every later row uses the same test against its
			// WithoutStatModifers value.
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y + 1, "HP:", (GameActor a) => a.MaxHp, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => (a.MaxHpWithoutDebuffs <= a.MaxHp) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			// MP sits 64 pixels right of HP on the same line. Both sides are cast to int before
			// comparing, so two values that truncate to the same whole number count as not
			// lowered.
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x + 64, y + 1, "MP:", (GameActor a) => (int)a.MaxMp, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.MaxMpWithoutDebuffs <= (int)a.MaxMp) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			y += rowHeight;
			y += sectionGap;
			// Each section repeats the same pattern: a header icon just above the row, the header
			// text 14 pixels to its right, then y advances and a divider is drawn 6 pixels above
			// the first stat row.
			this._headerIcons.Add(SpriteUtility.CreateSprite(x - 1, y - 3, z, ResourceUtility.LoadTexture("Icons", "StatusMenu_Stats"), 0.5f, null, ""));
			this._staticLabels.Add(new TextBlock(x + 14, y, z, "StatsHeaderLabel", GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader));
			y += rowHeight + 2;
			this._dividerLines.Add(new DividerLine(x - 1, y - 6, z, dividerWidth));
			// The stat rows are registered in this grid with a title and a description. Each
			// AddElement call also passes two integers, and the values chosen here place these
			// rows apart from the injury icons, which ChangeActor registers with 0 as the second
			// integer.
			this._moreInfoGrid = new MoreInfoGrid(174, HorizontalAlignment.Left);
			// With y starting at 23, the steps above make statsTopY = 23 + 12 + 12 + 5 + 14 = 66.
			// PWR is then at 66 and DEF at 78.
			int statsTopY = y;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "PWR:", (GameActor a) => a.Power, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => (a.PowerWithoutStatModifers <= a.Power) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 1, this._statRows[this._statRows.Count - 1], "Power", "Increases physical power, magical attack power, and healing power.");
			y += rowHeight;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "DEF:", (GameActor a) => a.Defense, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => (a.DefenseWithoutStatModifers <= a.Defense) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 2, this._statRows[this._statRows.Count - 1], "Defense", "Increases hit points and defense.");
			y += rowHeight;
			// AGI and WIS form a second column 64 pixels to the right, restarting at statsTopY so
			// they line up with PWR and DEF.
			x = leftColumnX + 64;
			y = statsTopY;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "AGI:", (GameActor a) => a.Agility, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => (a.AgilityWithoutStatModifers <= a.Agility) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(1, 1, this._statRows[this._statRows.Count - 1], "Agility", "Increases speed, chance to land critical strikes, and dodge rate.");
			y += rowHeight;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "WIS:", (GameActor a) => a.Wisdom, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => (a.WisdomWithoutStatModifers <= a.Wisdom) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(1, 2, this._statRows[this._statRows.Count - 1], "Wisdom", "Increases mana points, mana regeneration, and critical hit damage.");
			x = leftColumnX;
			// The offense header sits one row-height below the two stat rows, plus a section gap:
			// 66 + 3 × 12 + 5 = 107. Its rows then fall at 121, 133, 145 and 157.
			y = statsTopY + 3 * rowHeight + sectionGap;
			this._headerIcons.Add(SpriteUtility.CreateSprite(x, y - 3, z, ResourceUtility.LoadTexture("Icons", "StatusMenu_Offense"), 0.5f, null, ""));
			this._staticLabels.Add(new TextBlock(x + 14, y, z, "OffenseHeaderLabel", GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader));
			y += rowHeight + 2;
			this._dividerLines.Add(new DividerLine(x - 1, y - 6, z, dividerWidth));
			// These wider widths fit the long labels of the offense, defense and utility rows.
			labelWidth = 72;
			valueWidth = 30;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "Physical Damage:", (GameActor a) => (int)a.PhysicalDamage, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.PhysicalDamageWithoutStatModifers <= (int)a.PhysicalDamage) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 6, this._statRows[this._statRows.Count - 1], "Physical Damage:", "Determines the damage of physical attacks and skills.");
			y += rowHeight;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "Magical Damage:", (GameActor a) => (int)a.MagicalDamage, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.MagicalDamageWithoutStatModifers <= (int)a.MagicalDamage) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 7, this._statRows[this._statRows.Count - 1], "Magical Damage:", "Determines the damage of magic attacks, magic skills, and healing skills.");
			y += rowHeight;
			// Rate, power and block-strength rows pass true in the ninth argument, where the other
			// rows pass false.
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "Critical Hit Rate:", (GameActor a) => (int)a.CriticalHitRate, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, true, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.CriticalHitRateWithoutStatModifers <= (int)a.CriticalHitRate) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 8, this._statRows[this._statRows.Count - 1], "Critical Hit Rate:", "The chance that an attack or skill will be a critical hit, dealing bonus damage.");
			y += rowHeight;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "Critical Hit Power:", (GameActor a) => (int)a.CriticalHitMultiplier, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, true, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.CriticalHitMultiplierWithoutStatModifers <= (int)a.CriticalHitMultiplier) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 9, this._statRows[this._statRows.Count - 1], "Critical Hit Power:", "The amount damage will be increased by when dealing a critical hit.");
			// The right column starts one row below topY, at y = 35, so the experience line lines
			// up with the HP/MP line.
			x = rightColumnX;
			y = topY;
			y += rowHeight;
			this._expBarLabel = new TextBlock(x, y, z, "Exp:", GameFont.GetColor(SystemColor.ColorCritical));
			// The numbers and the bar both show progress within the current level, not total
			// experience. For example, level start 100, next level 250 and experience 160 give 60
			// out of 150.
			this._expBarNumbersLabel = new DoubleStatRow<GameActor, int>(x + 25, y - 6, string.Empty, (GameActor a) => a.Experience - a.CurrentLevelStartExperience, (GameActor a) => a.NextLevelExperience - a.CurrentLevelStartExperience, 40, 40, HorizontalAlignment.Right, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, null);
			this._expBar = new ShortHudBar<GameActor>(null, x + 23, y, z, 80, (GameActor a) => a.Experience - a.CurrentLevelStartExperience, (GameActor a) => a.NextLevelExperience - a.CurrentLevelStartExperience, new Color(0.34f, 0.89f, 1f, 1f), false, "ShortBar");
			// y moves from 35 to 46 and then 51 for the defense header. The defense rows fall at
			// 65, 77, 89, 101 and 113, the utility header at 130, and Speed and MP Regen at 144
			// and 156.
			y += rowHeight - 1;
			y += 5;
			this._headerIcons.Add(SpriteUtility.CreateSprite(x, y - 3, z, ResourceUtility.LoadTexture("Icons", "StatusMenu_Defense"), 0.5f, null, ""));
			this._staticLabels.Add(new TextBlock(x + 14, y, z, "DefenseHeaderLabel", GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader));
			y += rowHeight + 2;
			this._dividerLines.Add(new DividerLine(x - 1, y - 6, z, dividerWidth));
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "Physical Defense:", (GameActor a) => (int)a.PhysicalDefense, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.PhysicalDefenseWithoutStatModifers <= (int)a.PhysicalDefense) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 1, this._statRows[this._statRows.Count - 1], "Physical Defense:", "Mitigates incoming damage from physical damage sources.");
			y += rowHeight;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "Magical Defense:", (GameActor a) => (int)a.MagicalDefense, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.MagicalDefenseWithoutStatModifers <= (int)a.MagicalDefense) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 2, this._statRows[this._statRows.Count - 1], "Magical Defense:", "Mitigates incoming damage from magic damage sources.");
			y += rowHeight;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "Block Rate:", (GameActor a) => (int)a.BlockRate, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, true, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.BlockRateWithoutStatModifers <= (int)a.BlockRate) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 3, this._statRows[this._statRows.Count - 1], "Block Rate:", "The chance that incoming damage will be blocked, reducing the damage.");
			y += rowHeight;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "Block Strength:", (GameActor a) => (int)a.BlockStrength, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, true, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.BlockStrengthWithoutStatModifers <= (int)a.BlockStrength) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 4, this._statRows[this._statRows.Count - 1], "Block Strength:", "The amount that incoming damage will be reduced by when blocked.");
			y += rowHeight;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "Dodge Rate:", (GameActor a) => (int)a.DodgeRate, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, true, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.DodgeRateWithoutStatModifers <= (int)a.DodgeRate) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 5, this._statRows[this._statRows.Count - 1], "Dodge Rate:", "The chance that incoming damage will be dodged, evading all damage.");
			y += rowHeight;
			y += sectionGap;
			this._headerIcons.Add(SpriteUtility.CreateSprite(x, y - 3, z, ResourceUtility.LoadTexture("Icons", "StatusMenu_Utility"), 0.5f, null, ""));
			this._staticLabels.Add(new TextBlock(x + 14, y, z, "UtilityHeaderLabel", GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader));
			y += rowHeight + 2;
			this._dividerLines.Add(new DividerLine(x - 1, y - 6, z, dividerWidth));
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "Speed:", (GameActor a) => (int)a.Speed, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.SpeedWithoutStatModifers <= (int)a.Speed) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 8, this._statRows[this._statRows.Count - 1], "Speed:", "Increases the position in the turn order.");
			y += rowHeight;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(x, y, "MP Regen:", (GameActor a) => (int)a.MpRegen, labelWidth, valueWidth, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.MpRegenWithoutStatModifers <= (int)a.MpRegen) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 9, this._statRows[this._statRows.Count - 1], "MP Regen:", "The amount of MP or rage gained per round.");
			x = 9;
			// rowHeight is now 13 for the equipment rows. The bio window starts one pixel above y
			// = 175 and is one pixel taller, overlapping the stats window's extra row.
			y = 15 + statsWindowHeight;
			rowHeight = 13;
			Window window2 = new Window("Bio Window", 0, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
			window2.UpdatePositionAndBounds(0, y - 1, 320, bioWindowHeight + 1);
			window2.WindowGameObject.transform.parent = this._menu.transform;
			window2.ShowFrameAndBackground = true;
			y += 8;
			// Weapon, offhand and accessory stack at 183, 196 and 209. Helm and armor restart at
			// equipmentTopY, 146 pixels to the right.
			int equipmentTopY = y;
			this._equipmentRows = new List<EquipmentRow>();
			this._equipmentRows.Add(new EquipmentRow(x, y, z, "Weapon:", (GameActor a) => a.Weapon, SystemColor.ColorDefault, null));
			y += rowHeight;
			this._equipmentRows.Add(new EquipmentRow(x, y, z, "Offhand:", (GameActor a) => a.Shield, SystemColor.ColorDefault, null));
			y += rowHeight;
			// Only the accessory row gets a name delegate, and it returns an empty string when no
			// accessory is equipped instead of dereferencing null.
			this._equipmentRows.Add(new EquipmentRow(x, y, z, "Accessory:", (GameActor a) => a.Accessory, SystemColor.ColorDefault, delegate(GameActor a)
			{
				if (a.Accessory == null)
				{
					return string.Empty;
				}
				return a.Accessory.Name;
			}));
			y = equipmentTopY;
			this._equipmentRows.Add(new EquipmentRow(x + 146, y, z, "Helm:", (GameActor a) => a.Helmet, SystemColor.ColorDefault, null));
			y += rowHeight;
			this._equipmentRows.Add(new EquipmentRow(x + 146, y, z, "Armor:", (GameActor a) => a.Armor, SystemColor.ColorDefault, null));
			this._pageLeftTooltip = new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Top, z, GameButton.Left, "Previous");
			this._pageRightTooltip = new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Top, z, GameButton.Right, "Next");
			// This must come last because it uses the rows, lists and grid built above.
			this.ChangeActor(this._currentActor, true);
		}

		/// <summary>
		/// Swaps every per-actor element to newActor: the portrait is replaced, bound rows and bars
		/// re-read their values, and modifier icons are rebuilt. Layout objects from Start are
		/// reused, not recreated.
		/// </summary>
		private void ChangeActor(GameActor newActor, bool resetEquipmentCursor = true)
		{
			this._currentActor = newActor;
			// The previous portrait is destroyed first so that paging through the party doesn't
			// pile up sprites.
			UnityEngine.Object.Destroy(this._actorFaceGraphic);
			// The texture name uses the actor name's first space-separated word, lowercased with
			// the player's culture. For example, "Foo Bar" loads "portrait_foo".
			this._actorFaceGraphic = SpriteUtility.CreateSprite(8, 23, 32502, ResourceUtility.LoadTexture("Menus", "portrait_" + newActor.Name.Split(new char[]
			{
				' '
			}).First<string>().ToLower(PlayerSettings.CultureInfo)), 0.5f, null, "");
			this._actorName.SetText(this._currentActor.Name, Array.Empty<string>());
			this._className.SetText(this._currentActor.ClassName, Array.Empty<string>());
			this._statRows.ForEach(delegate(ChangeTrackingStatRow<GameActor> s)
			{
				s.UpdateValue(this._currentActor, false);
			});
			this._levelRow.UpdateValue(newActor, false);
			this._expBar.SetOwner(this._currentActor);
			this._expBarNumbersLabel.UpdateValue(newActor, false);
			this._equipmentRows.ForEach(delegate(EquipmentRow e)
			{
				e.UpdateValue(newActor, false);
			});
			// Old icons are removed from the grid before being disposed, so the grid never keeps
			// elements from the previous actor. The list is then cleared for the rebuild below.
			this._statModifiers.ForEach(delegate(InjuryIcon s)
			{
				this._moreInfoGrid.RemoveElement(s);
				s.Dispose();
			});
			this._statModifiers.Clear();
			int iconX = 120;
			int iconY = 23;
			int iconZ = 32521;
			// Only the first three modifiers get icons, and any later ones are skipped. Each icon
			// is registered with the grid using its index and 0 as the two integers.
			for (int i = 0; i < newActor.StatModifiers.Count; i++)
			{
				if (i < 3)
				{
					Sprite sprite = StatusEffectIconFactory.CreateIconSprite(newActor.StatModifiers[i].IconRect);
					InjuryIcon injuryIcon = new InjuryIcon(iconX, iconY, iconZ, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuText, sprite);
					this._statModifiers.Add(injuryIcon);
					this._moreInfoGrid.AddElement(i, 0, injuryIcon, "Injury", "PWR and AGI lowered by 5%. Injuries can be removed by innkeepers.");
					// The next icon moves right by half the sprite's rect width plus one pixel.
					// For example, a 16-pixel-wide sprite shifts the next icon 9 pixels right of x
					// = 120.
					iconX += (int)(sprite.rect.width * 0.5f) + 1;
				}
			}
		}

		/// <summary>
		/// Input is handled by priority: an active grid takes all input, then Left/PageLeft, then
		/// Right/PageRight, then MoreInfo, then Cancel. Only one action is handled per frame.
		/// </summary>
		protected override void Update()
		{
			base.Update();
			// The early return keeps paging and Cancel from firing while the grid is open.
			if (this._moreInfoGrid.Active)
			{
				this._moreInfoGrid.Update();
				return;
			}
			// Both a fresh press and a held-key repeat page the party, and the PageLeft button
			// works the same as Left.
			if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left) || GameInput.Instance.IsTriggered(GameButton.PageLeft) || GameInput.Instance.IsRepeated(GameButton.PageLeft))
			{
				// With one member there is nothing to page to, so no sound plays.
				if (this._actors.Count <= 1)
				{
					return;
				}
				SoundEffects.PlayCursor();
				// Paging wraps around. With four members, Left from index 0 gives -1, which
				// becomes 3, and Right from index 3 gives 4, which becomes 0.
				int previousIndex = this._actors.IndexOf(this._currentActor) - 1;
				if (previousIndex < 0)
				{
					previousIndex = this._actors.Count - 1;
				}
				this.ChangeActor(this._actors[previousIndex], true);
				return;
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right) || GameInput.Instance.IsTriggered(GameButton.PageRight) || GameInput.Instance.IsRepeated(GameButton.PageRight))
			{
				if (this._actors.Count <= 1)
				{
					return;
				}
				SoundEffects.PlayCursor();
				int nextIndex = this._actors.IndexOf(this._currentActor) + 1;
				if (nextIndex >= this._actors.Count)
				{
					nextIndex = 0;
				}
				this.ChangeActor(this._actors[nextIndex], true);
				return;
			}
			else
			{
				if (GameInput.Instance.IsTriggered(GameButton.MoreInfo))
				{
					// Only a fresh press opens the grid, and from the next frame on Update sends
					// input to it until it is no longer Active.
					this._moreInfoGrid.Activate();
					return;
				}
				if (GameInput.Instance.IsTriggered(GameButton.Cancel))
				{
					SoundEffects.PlayCancel();
					GameScene.RemoveCurrentScene(0.4f, 0.4f, null);
				}
				return;
			}
		}

		/// <summary>
		/// Releases everything Start and ChangeActor created. The windows go with the _menu root,
		/// and header icons are plain GameObjects, so those are destroyed rather than disposed.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			UnityEngine.Object.Destroy(this._menu);
			UnityEngine.Object.Destroy(this._actorFaceGraphic);
			this._statModifiers.ForEach(delegate(InjuryIcon x)
			{
				x.Dispose();
			});
			this._moreInfoGrid.Dispose();
			this._actorName.Dispose();
			this._className.Dispose();
			this._equipmentRows.ForEach(delegate(EquipmentRow x)
			{
				x.Dispose();
			});
			this._expBar.Dispose();
			this._expBarLabel.Dispose();
			this._expBarNumbersLabel.Dispose();
			this._staticLabels.ForEach(delegate(TextBlock x)
			{
				x.Dispose();
			});
			this._statRows.ForEach(delegate(ChangeTrackingStatRow<GameActor> x)
			{
				x.Dispose();
			});
			this._pageLeftTooltip.Dispose();
			this._pageRightTooltip.Dispose();
			this._headerIcons.ForEach(delegate(GameObject x)
			{
				UnityEngine.Object.Destroy(x);
			});
			this._dividerLines.ForEach(delegate(DividerLine x)
			{
				x.Dispose();
			});
			this._levelRow.Dispose();
		}

		/// <summary>
		/// Holds the stat rows and the current modifier icons. While Active, it alone receives
		/// input in Update.
		/// </summary>
		private MoreInfoGrid _moreInfoGrid;

		/// <summary>
		/// The party as copied in the constructor, and the order used for paging.
		/// </summary>
		private List<GameActor> _actors;

		/// <summary>
		/// The actor whose data the controls show. It is set in the constructor and replaced by
		/// each ChangeActor call.
		/// </summary>
		private GameActor _currentActor;

		private GameObject _menu;

		/// <summary>
		/// Recreated on every ChangeActor and destroyed in Dispose.
		/// </summary>
		private GameObject _actorFaceGraphic;

		private TextBlock _actorName;

		private TextBlock _className;

		private List<GameObject> _headerIcons;

		private List<TextBlock> _staticLabels;

		/// <summary>
		/// Every row here is refreshed together by ChangeActor and is also registered in
		/// _moreInfoGrid, except HP and MP.
		/// </summary>
		private List<ChangeTrackingStatRow<GameActor>> _statRows;

		private StatRow<GameActor, int> _levelRow;

		private TextBlock _expBarLabel;

		private DoubleStatRow<GameActor, int> _expBarNumbersLabel;

		private ShortHudBar<GameActor> _expBar;

		/// <summary>
		/// Rebuilt on every ChangeActor and holds at most three icons.
		/// </summary>
		private List<InjuryIcon> _statModifiers;

		private List<EquipmentRow> _equipmentRows;

		private ButtonTooltip _pageLeftTooltip;

		private ButtonTooltip _pageRightTooltip;

		/// <summary>
		/// Dividers drawn under each section header. There are four, one per section.
		/// </summary>
		private List<DividerLine> _dividerLines;
	}
}
