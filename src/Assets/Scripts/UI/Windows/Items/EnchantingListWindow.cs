/*
 * Lists the enchantment recipes the player knows for one accessory slot tier, under a header with
 * the accessory's icon, its name and a divider line. SetAccessory rebuilds the option list on
 * every call and fills the header, while Visible and Update pass through to the child controls.
 * Recipes the player lacks materials for stay in the list but are drawn in disabled colors, using
 * CanCraftEnchantment to check the player's stock. SelectedEnchantmentRecipe exposes the list's
 * current choice to the caller.
 */
using UnityEngine;
using System.Linq;

using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.UI.Windows.Items {
	public class EnchantingListWindow {
		private Window _background;
		private GameObject _accessoryIcon;
		private TextBlock _accessoryName;
		private DividerLine _dividerLine;
		private OptionListWindow<CraftingRecipe> _enchantmentsList;
		private bool _visible;

		public CraftingRecipe SelectedEnchantmentRecipe {
			get { return this._enchantmentsList.SelectedValue; }
		}

		public bool Visible {
			get {
				return this._visible;
			}

			set {
				this._visible = value;
				this._background.Visible = value;
				this._accessoryIcon.SetActive(value);
				this._accessoryName.Visible = value;
				this._dividerLine.Visible = value;
				this._enchantmentsList.Visible = value;
			}
		}

		public EnchantingListWindow(int x, int y, int z, int width) {
			int height = 210;
			// Converts the absolute z into the z-order value that Window and OptionListWindow
			// take, while sprites and text keep using the raw z.
			int _zOrder = z - 32501;

			this._background = new Window("Enchantment List", _zOrder, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint);
			this._background.UpdatePositionAndBounds(x, y, width, height);
			this._background.ShowFrameAndBackground = true;

			x += 8;
			y += 8;
			int yStep = 11;

			Texture2D itemIcons = ResourceUtility.LoadTexture("Icons", "ItemIcons");
			this._accessoryIcon = SpriteUtility.CreateSprite(x, y - 2, itemIcons, EquippableItem.EmptyIconRect, z + 1);
			// The name starts 3 pixels to the right of the icon sprite's width.
			this._accessoryName = new TextBlock(x + (int)this._accessoryIcon.GetComponent<SpriteRenderer>().sprite.rect.width + 3, y + 1, z + 1, string.Empty);
			y += yStep;

			this._dividerLine = new DividerLine(x - 1, y, z + 1, width - 16);
			y += yStep;

			// The list fills what remains below the header and the divider: with height 210 and a
			// step of 11, 210 - 22 - 8 - 3 = 177.
			int listHeight = height - 2 * yStep - 8 - 3;
			this._enchantmentsList = new OptionListWindow<CraftingRecipe>("Enchantments List", OptionListWindow<CraftingRecipe>.CursorType.ArrowPointingRight, x - 2, y, width, listHeight,
				_zOrder, 13, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
		}

		public void SetAccessory(EquippableItem accessory, int slotTier) {
			Texture2D itemIconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");

			// The index is reset before new options are set, so the selection starts over for each
			// accessory.
			this._enchantmentsList.ResetIndex();
			// Each known recipe id is resolved with First, which throws if the database has no
			// match. Only recipes with an enchantment and a tier equal to slotTier are kept,
			// sorted by their description text.
			this._enchantmentsList.SetOptions(MainData.PlayerData.CraftingRecipes.Select(r => Database.CraftingRecipes.First(dbr => dbr.Id == r))
				.Where(r => r.Enchantment != Enchantment.None && r.Tier == slotTier)
				.OrderBy(r => r.Enchantment.GetDescription())
				.Select(r => {
					bool canCraftEnchantment = CanCraftEnchantment(r);

					return new UsableOption<CraftingRecipe>(r, canCraftEnchantment ? SystemColor.OptionText : SystemColor.Disabled, r.Enchantment.GetDescription(),
						Sprite.Create(itemIconTexture, EquippableItem.GetIconRect(15, r.Tier - 1), Vector2.zero, 16)) {
						HighlightedColor = canCraftEnchantment ? SystemColor.OptionTextHighlighted : SystemColor.OptionTextDisabledHighlighted
					};
				}).ToList());

			// The list is still filled when there is no accessory; only the header icon and name
			// are hidden.
			if (accessory == null) {
				this._accessoryIcon.SetActive(false);
				this._accessoryName.Visible = false;

				return;
			}

			this._accessoryIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(itemIconTexture, accessory.SpriteRect, Vector2.zero, 16);
			this._accessoryName.SetText(accessory.Name);
			// The header follows the stored visibility, so setting an accessory does not reveal a
			// hidden window.
			this._accessoryIcon.SetActive(this._visible);
			this._accessoryName.Visible = this._visible;
		}

		public bool CanCraftEnchantment(CraftingRecipe recipe) {
			// A recipe with no enchantment never counts as craftable, whatever its components.
			if(recipe.Enchantment == Enchantment.None) {
				return false;
			}

			// Null component slots are skipped. Every other component needs the player's total of
			// that item to reach its quantity, so needing 3 while holding 2 returns false.
			for(int i = 0; i < recipe.Components.Length; i++) {
				if(recipe.Components[i] == null) {
					continue;
				}

				if(MainData.PlayerData.TotalOfItem(recipe.Components[i].ItemId) < recipe.Components[i].Quantity) {
					return false;
				}
			}

			return true;
		}

		public void Update() {
			this._enchantmentsList.Update();
		}

		public void Dispose() {
			Object.Destroy(this._accessoryIcon);
			this._accessoryName.Dispose();
			this._dividerLine.Dispose();
			this._enchantmentsList.Dispose();
			this._background.Dispose();
		}
	}
}
