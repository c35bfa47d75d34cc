/*
 * Shows one equippable item's details in a fixed-height panel: icon, name, tier, up to four
 * description lines and up to four stat rows. The constructor places every text block once at
 * fixed offsets. SetItem then fills or hides them for a given item, handing out the stat rows in
 * order through PopulateAvailableStatLine, which uses up one free row per non-zero stat. Visible
 * toggles every part together, and Dispose releases them.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using UnityEngine;
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.Text;

namespace Assets.Scripts.UI.Windows.Items
{
	public class ItemInfoWindow
	{
		private GameObject _itemIcon;

		private TextBlock _itemName;
		private TextBlock _itemDescriptionLine1;
		private TextBlock _itemDescriptionLine2;
		private TextBlock _itemDescriptionLine3;
		private TextBlock _itemDescriptionLine4;

		private LabeledTextBlock _itemStat1;
		private LabeledTextBlock _itemStat2;
		private LabeledTextBlock _itemStat3;
		private LabeledTextBlock _itemStat4;

		private TextBlock _tierLabel;

		public const int HEIGHT = 66;

		/// <summary>
		/// The panel's left edge and width before padding, kept so the tier label can right-align
		/// against them.
		/// </summary>
		private int _x;
		private int _width;

		public ItemInfoWindow(int x, int y, int z, int width)
		{
			_x = x;
			_width = width;
			// Content is inset 8 pixels from the panel's left and top edges.
			x += 8;
			y += 8;

			const int lineHeight = 10;

			// The x position is a function of the text: it measures the string and places it so
			// that it ends 8 pixels inside the panel's right edge.
			_tierLabel = new TextBlock(
				s => _x + _width - GameFont.MeasureStringWidth(s, GameFontType.MenuText) - 8,
				y,
				z,
				string.Empty,
				GameFont.GetColor(SystemColor.ColorCritical));

			_itemIcon = SpriteUtility.CreateSprite(x - 1, y + 8, z + 2, null, string.Empty);

			_itemName = new TextBlock(x + 18, y, z, string.Empty, GameFont.GetColor(SystemColor.ColorCritical));

			y += lineHeight + 4;

			_itemDescriptionLine1 = new TextBlock(x, y, z, string.Empty);
			y += lineHeight;
			_itemDescriptionLine2 = new TextBlock(x, y, z, string.Empty);
			y += lineHeight;
			_itemDescriptionLine3 = new TextBlock(x, y, z, string.Empty);
			y += lineHeight;
			_itemDescriptionLine4 = new TextBlock(x, y, z, string.Empty);

			var line5Y = y;

			_itemStat1 = new LabeledTextBlock(x, y, z, string.Empty, string.Empty, SystemColor.ColorCritical);
			y += lineHeight;
			_itemStat2 = new LabeledTextBlock(x, y, z, string.Empty, string.Empty, SystemColor.ColorCritical);

			// Stats 3 and 4 form a second column that starts halfway across the panel.
			x += width / 2;
			y = line5Y;

			_itemStat3 = new LabeledTextBlock(x, y, z, string.Empty, string.Empty, SystemColor.ColorCritical);
			y += lineHeight;
			_itemStat4 = new LabeledTextBlock(x, y, z, string.Empty, string.Empty, SystemColor.ColorCritical);
		}

		public bool Visible
		{
			get
			{
				// The icon's active state stands for the whole panel's visibility.
				return _itemIcon.activeSelf;
			}
			set
			{
				_itemIcon.SetActive(value);
				_itemName.Visible = value;
				_itemStat1.Visible = value;
				_itemStat2.Visible = value;
				_itemStat3.Visible = value;
				_itemStat4.Visible = value;
				_itemDescriptionLine1.Visible = value;
				_itemDescriptionLine2.Visible = value;
				_itemDescriptionLine3.Visible = value;
				_itemDescriptionLine4.Visible = value;
				_tierLabel.Visible = value;
			}
		}

		public void SetItem(EquippableItem item, string[] itemDescriptionLines)
		{
			// A null item hides the panel and leaves the previous texts in place.
			if (item == null)
			{
				Visible = false;
				return;
			}

			Visible = true;

			var itemSpriteSheet = ResourceUtility.LoadTexture("Icons", "ItemIcons");
			// The sprite's pivot is at the bottom-left corner, at 16 pixels per unit.
			_itemIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(itemSpriteSheet, item.SpriteRect,
				Vector2.zero, 16f);

			_itemName.SetText(item.Name);

			_itemDescriptionLine1.SetText(itemDescriptionLines.Length > 0 ? itemDescriptionLines[0] : string.Empty);
			var isRelic = item.ItemType != ItemType.Relic;

			//add line 4
			if (itemDescriptionLines.Length >= 4 && isRelic)
			{
				_itemDescriptionLine4.Visible = true;
				_itemDescriptionLine4.SetText(itemDescriptionLines[3], GameFont.GetColor(SystemColor.ColorDefault));
			}
			else
			{
				_itemDescriptionLine4.Visible = false;
			}

			//add line 3
			if (itemDescriptionLines.Length >= 3 && isRelic)
			{
				_itemDescriptionLine3.Visible = true;
				_itemDescriptionLine3.SetText(itemDescriptionLines[2], GameFont.GetColor(SystemColor.ColorDefault));
			}
			else
			{
				_itemDescriptionLine3.Visible = false;
			}

			//add line 2
			if (itemDescriptionLines.Length >= 2)
			{
				_itemDescriptionLine2.Visible = true;
				_itemDescriptionLine2.SetText(itemDescriptionLines[1], GameFont.GetColor(SystemColor.ColorDefault));
			}
			else
			{
				_itemDescriptionLine2.Visible = false;
			}

			//add line 1
			if (itemDescriptionLines.Length >= 1)
			{
				_itemDescriptionLine1.Visible = true;
				_itemDescriptionLine1.SetText(itemDescriptionLines[0]);
			}
			else
			{
				_itemDescriptionLine1.Visible = false;
			}

			if (!string.IsNullOrWhiteSpace(item.SpecialStatDescription))
			{
				var specialStatText = item.SpecialStatDescription;
				if (!_itemDescriptionLine2.Visible)
				{
					_itemDescriptionLine3.Visible = true;
					_itemDescriptionLine3.SetText(specialStatText, GameFont.GetColor(SystemColor.ColorHeal));
				}
				else
				{
					_itemDescriptionLine4.Visible = true;
					_itemDescriptionLine4.SetText(specialStatText, GameFont.GetColor(SystemColor.ColorHeal));
				}
			}

			// Each stat claims the next free row in this order, left column first. Stats with a
			// zero value take no row, and once all four rows are used, later stats are dropped.
			var availableStatLines = new List<LabeledTextBlock> {_itemStat1, _itemStat2, _itemStat3, _itemStat4};

			availableStatLines.ForEach(s => s.SetLabel(string.Empty));
			availableStatLines.ForEach(s => s.SetValue(string.Empty, ""));

			// Offhands pass both type checks, so they can show damage and both defences.
			if (item.ItemType == ItemType.Weapon || item.ItemType == ItemType.Offhand)
			{
				availableStatLines =
					PopulateAvailableStatLine(availableStatLines, "Physical Damage:", item.Damage).ToList();
			}

			if (item.ItemType == ItemType.Helm
				|| item.ItemType == ItemType.Offhand
				|| item.ItemType == ItemType.Armor)
			{
				availableStatLines = PopulateAvailableStatLine(availableStatLines, "Physical Defense:",
					item.PhysicalDefense).ToList();
				availableStatLines = PopulateAvailableStatLine(availableStatLines, "Magical Defense:",
					item.MagicalDefense).ToList();
			}

			var labelWidth = 20;
			// For example, a weapon with Damage 5, Power 3 and CriticalHitRate 10 fills row 1 with
			// "Physical Damage: +5", row 2 with "PWR: +3" and row 3 with "Critical Rate: +10%",
			// leaving row 4 empty.
			availableStatLines = PopulateAvailableStatLine(availableStatLines, "PWR:", item.Power, labelWidth).ToList();
			availableStatLines = PopulateAvailableStatLine(availableStatLines, "DEF:", item.Defense, labelWidth).ToList();
			availableStatLines = PopulateAvailableStatLine(availableStatLines, "AGI:", item.Agility, labelWidth).ToList();
			availableStatLines = PopulateAvailableStatLine(availableStatLines, "WIS:", item.Wisdom, labelWidth).ToList();
			availableStatLines =
				PopulateAvailableStatLine(availableStatLines, "Critical Rate:", item.CriticalHitRate, 0, true).ToList();
			availableStatLines =
				PopulateAvailableStatLine(availableStatLines, "Critical Power:", item.CriticalHitMultiplier, 0, true).ToList();
			availableStatLines =
				PopulateAvailableStatLine(availableStatLines, "Block Rate:", item.BlockRate, 0, true).ToList();
			availableStatLines =
				PopulateAvailableStatLine(availableStatLines, "Block Strength:", item.BlockStrength, 0, true).ToList();
			availableStatLines =
				PopulateAvailableStatLine(availableStatLines, "Dodge Rate:", item.DodgeRate, 0, true).ToList();
			availableStatLines = PopulateAvailableStatLine(availableStatLines, "Speed:", item.Speed).ToList();
			availableStatLines = PopulateAvailableStatLine(availableStatLines, "MP Regen:", item.MpRegen).ToList();

			// Tiers 1 to 4 map to their labels; any other tier clears the label.
			var tier = item.Tier == 1
				? "Tier l"
				: item.Tier == 2
					? "Tier ll"
					: item.Tier == 3
						? "Tier lll"
						: item.Tier == 4
							? "Tier lV"
							: string.Empty;

			_tierLabel.SetText(tier);
		}

		private IEnumerable<LabeledTextBlock> PopulateAvailableStatLine(IEnumerable<LabeledTextBlock> availableStatLines, string statName, int statValue, int labelWidth = 0, bool isPercentage = false)
		{
			// A zero stat or a full set of rows leaves the list unchanged, so the caller can chain
			// calls without checks.
			if (statValue == 0 || !availableStatLines.Any())
			{
				return availableStatLines;
			}
			// This works on a copy, so the list passed in is not altered; the copy minus its first
			// row is returned.
			var modifiableAvailableStatLines = availableStatLines.ToList();
			var labelText = statName + (statValue < 0 ? "" : "");
			// Positive values get a plus sign, and negative ones keep the minus from the int's
			// text. For example, 10 as a percentage gives "+10%", and -2 gives "-2".
			var valueText = (statValue > 0 ? "+" : "") + statValue + (isPercentage ? "%" : "");

			modifiableAvailableStatLines[0].SetLabel(labelText);
			modifiableAvailableStatLines[0].SetLabelWidth(labelWidth);
			modifiableAvailableStatLines[0].SetValue(valueText, "");
			// Negative values use the stat colour; positive ones use the heal colour.
			modifiableAvailableStatLines[0].SetValueColor(GameFont.GetColor(statValue < 0 ? SystemColor.ColorStat : SystemColor.ColorHeal));
			modifiableAvailableStatLines.RemoveAt(0);
			return modifiableAvailableStatLines;
		}

		public void Dispose()
		{
			_itemName.Dispose();
			_itemDescriptionLine1.Dispose();
			_itemDescriptionLine2.Dispose();
			_itemDescriptionLine3.Dispose();
			_itemDescriptionLine4.Dispose();

			_itemStat1.Dispose();
			_itemStat2.Dispose();
			_itemStat3.Dispose();
			_itemStat4.Dispose();

			_tierLabel.Dispose();

			// The icon is a plain GameObject, so it is destroyed rather than disposed.
			Object.Destroy(_itemIcon);
		}
	}
}
