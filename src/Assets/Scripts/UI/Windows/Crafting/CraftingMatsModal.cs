/*
 * Builds a modal that lists the player's crafting and enchanting materials as icon grids with held
 * quantities, and lets the player flip between the two lists. The constructor lays out every
 * control once and keeps both grids, with the enchanting one hidden. Visible shows the modal on
 * the crafting page, Update toggles the page on input, and UpdateMatsModalQuantities refreshes the
 * counts in place. Dispose releases every control and destroys the tier numeral sprites.
 */
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using UnityEngine;
using Assets.Scripts.Audio;
using Assets.Scripts.Input;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.Crafting;

namespace Assets.Scripts.UI.Windows.Crafting
{
	public class CraftingMatsModal
	{
		private TextBlock _headerLabel;
		private ButtonTooltip _closeModalTooltip;
		private ButtonTooltip _leftSwitchTooltip;
		private ButtonTooltip _rightSwitchTooltip;

		private Window _window;
		private List<GameObject> _romanNumerals;
		private List<InventoryMatDisplay> _craftingMatDisplays;
		private List<InventoryMatDisplay> _enchantingMatDisplays;

		/// <summary>
		/// True while the crafting grid is the page being shown; which list is visible and the
		/// header text both follow it.
		/// </summary>
		private bool _showingCraftingMats;

		public CraftingMatsModal()
		{
			var windowWidth = 320;
			var windowHeight = 210;
			// Centres the window in a 320x240 area: x = (320 - 320) / 2 = 0 and y = (240 - 210) /
			// 2 = 15.
			var x = (320 - windowWidth) / 2;
			var y = (240 - windowHeight) / 2;

			var headerY = 30;
			var headerMargin = 15;
			// All controls share one depth, 32501 + 30 = 32531, and the tier numerals sit 3 above
			// it.
			var z = 32501 + headerY;
			_closeModalTooltip = new ButtonTooltip(
				x + windowWidth -
				GameFont.MeasureStringWidth("Back", GameFontType.MenuText, true) - 15,
				(y + windowHeight + 8) - 7,
				z,
				GameButton.Cancel, "Back");
			_leftSwitchTooltip = new ButtonTooltip(x, (y - 13), z, GameButton.Left, "SwitchCategoryText");
			_rightSwitchTooltip = new ButtonTooltip(x + windowWidth - GameFont.MeasureStringWidth("SwitchCategoryText", GameFontType.MenuText, true) - 15,
				(y - 13), z, GameButton.Right, "SwitchCategoryText");

			_window = new Window(string.Empty, headerY - 2, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
			_window.ShowFrameAndBackground = true;
			_window.BackgroundOpacity = 255;
			_window.UpdatePositionAndBounds(x, y, windowWidth, windowHeight);

			_headerLabel = new TextBlock(x + 8, (y + 8),
				z, "Crafting Materials in Inventory",
				GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader);

			y += headerMargin;

			var itemSpriteSheet = ResourceUtility.LoadTexture("Icons", "ItemIcons");
			// Crafting materials are Crafting-type items that no recipe produces (no recipe has
			// them as its ItemId), ordered by tier, then subsort, then name.
			var craftingItems = Models.Database.Items.Where(i =>
					i.ItemType == ItemType.Crafting &&
					!Database.CraftingRecipes.Any(r => r.ItemId == i.Id))
				.OrderBy(i => i.Tier).ThenBy(i => i.Subsort).ThenBy(i => i.Name).ToList();
			var enchantingItems = Models.Database.Items.Where(i =>
					i.ItemType == ItemType.Enchanting).OrderBy(i => i.Tier).ThenBy(i => i.Subsort).ThenBy(i => i.Name)
				.ToList();

			var columns = 8;
			var craftingRows = Mathf.CeilToInt((float)craftingItems.Count / columns);

			var matSize = 32;
			var matWidth = (windowWidth - matSize) / columns;
			// Both pages share this row height, which splits 184 pixels over the crafting rows: 30
			// items make 4 rows, so matHeight = 184 / 4 = 46, and matWidth is (320 - 32) / 8 = 36.
			var matHeight = (windowHeight - headerMargin - 8 - 3) / craftingRows;
			
			// With y = 30 after the header margin and a matHeight of 46, the first row starts at
			// 30 + 8 + 23 - 17 = 44.
			var resetY = y + 8 + (matHeight / 2) - 17;
			y = resetY;
			var matX = matSize;
			
			_craftingMatDisplays = new List<InventoryMatDisplay>();

			for (var i = 0; i < craftingItems.Count; i++)
			{
				var matQuantity = MainData.PlayerData.TotalOfItem(craftingItems[i].Id);
				_craftingMatDisplays.Add(new InventoryMatDisplay(x + matX, y, z, itemSpriteSheet,
					craftingItems[i].SpriteRect, matQuantity, craftingItems[i].CraftingMatsModalAbbreviationLines,
					craftingItems[i].Id, !MainData.PlayerData.HasDiscoveredItem(craftingItems[i].Id)));

				matX += matWidth;

				// The item with this id is followed by an empty slot. Wrapping still counts items
				// by index, so the rest of that row shifts one column to the right.
				if (craftingItems[i].Id == 1131)
				{
					matX += matWidth;
				}

				if ((i + 1) % columns == 0)
				{
					matX = matSize;
					y += matHeight;
				}
			}

			//cache this so we dont have to redraw components
			y = resetY;
			matX = matSize;

			_enchantingMatDisplays = new List<InventoryMatDisplay>();
			var lastTier = 1;

			for (var i = 0; i < enchantingItems.Count; i++)
			{
				var matQuantity = MainData.PlayerData.TotalOfItem(enchantingItems[i].Id);
				_enchantingMatDisplays.Add(new InventoryMatDisplay(x + matX, y, z, itemSpriteSheet,
					enchantingItems[i].SpriteRect, matQuantity, enchantingItems[i].CraftingMatsModalAbbreviationLines,
					enchantingItems[i].Id, !MainData.PlayerData.HasDiscoveredItem(enchantingItems[i].Id)));
				
				
				// A new row starts whenever the next item's tier differs from the current one, so
				// with items sorted by tier each tier gets its own row, lined up with the numeral
				// sprites below.
				if (i + 1 < enchantingItems.Count && lastTier != enchantingItems[i + 1].Tier)
				{
					lastTier = enchantingItems[i + 1].Tier;
					matX = matSize;
					y +=  matHeight;
				}
				else
				{
					matX += matWidth;
				}
			}

			_romanNumerals = new List<GameObject>();

			// The four numerals step down by matHeight from just below the first row, one per row,
			// and they stay visible on both pages.
			var numeralY = resetY + 7;

			_romanNumerals.Add(SpriteUtility.CreateSprite(x + 12, numeralY, z + 3,
				ResourceUtility.LoadTexture("Menus", "Crafting_Tier1"), .5f));

			numeralY += matHeight;

			_romanNumerals.Add(SpriteUtility.CreateSprite(x + 10, numeralY, z + 3,
				ResourceUtility.LoadTexture("Menus", "Crafting_Tier2"), .5f));

			numeralY += matHeight;

			_romanNumerals.Add(SpriteUtility.CreateSprite(x + 8, numeralY, z + 3,
				ResourceUtility.LoadTexture("Menus", "Crafting_Tier3"), .5f));

			numeralY += matHeight;

			_romanNumerals.Add(SpriteUtility.CreateSprite(x + 6, numeralY, z + 3,
				ResourceUtility.LoadTexture("Menus", "Crafting_Tier4"), .5f));

			numeralY += matHeight;

			// Both grids exist from the start, so switching pages only toggles visibility; the
			// enchanting page begins hidden.
			_enchantingMatDisplays.ForEach(e => e.Visible = false);
		}

		public bool Visible
		{
			get
			{
				// The close tooltip's visibility stands for the whole modal.
				return _closeModalTooltip.Visible;
			}

			set
			{
				_headerLabel.Visible = value;
				_closeModalTooltip.Visible = value;
				_leftSwitchTooltip.Visible = value;
				_rightSwitchTooltip.Visible = value;
				_window.Visible = value;

				_romanNumerals.ForEach(x => x.SetActive(value));

				// Setting Visible always resets to the crafting page and hides the enchanting
				// grid, whatever value is given.
				_showingCraftingMats = true;
				_craftingMatDisplays.ForEach(x => x.Visible = value);

				_enchantingMatDisplays.ForEach(x => x.Visible = false);
			}
		}

		public void Update()
		{
			// Any of the four directional or page buttons flips the page; with only two pages,
			// left and right do the same thing.
			if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsTriggered(GameButton.Right) ||
				GameInput.Instance.IsTriggered(GameButton.PageLeft) || GameInput.Instance.IsTriggered(GameButton.PageRight))
			{
				SoundEffects.PlayCursor();
				_showingCraftingMats = !_showingCraftingMats;
				_craftingMatDisplays.ForEach(x => x.Visible = _showingCraftingMats);
				_enchantingMatDisplays.ForEach(x => x.Visible = !_showingCraftingMats);

				_headerLabel.SetText((_showingCraftingMats ? "Crafting" : "Enchanting") + " Materials In Inventory");
			}
		}

		public void UpdateMatsModalQuantities()
		{
			// Quantities were read once in the constructor, so this must be called after the
			// inventory changes to keep the counts current.
			for (var i = 0; i < _craftingMatDisplays.Count; i++)
			{
				_craftingMatDisplays[i].UpdateQuantity();
			}

			for (var i = 0; i < _enchantingMatDisplays.Count; i++)
			{
				_enchantingMatDisplays[i].UpdateQuantity();
			}
		}

		public void Dispose()
		{
			_headerLabel.Dispose();
			_closeModalTooltip.Dispose();
			_window.Dispose();
			
			_craftingMatDisplays.ForEach(x => x.Dispose());
			_enchantingMatDisplays.ForEach(x => x.Dispose());
			
			_leftSwitchTooltip.Dispose();
			_rightSwitchTooltip.Dispose();

			// The numerals are plain GameObjects rather than controls with Dispose, so they are
			// destroyed directly.
			_romanNumerals.ForEach(x => Object.Destroy(x));
		}
	}
}
