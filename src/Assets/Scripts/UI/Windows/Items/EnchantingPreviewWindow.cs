/*
 * Compares an accessory's current enchantment with a candidate new one, each shown as a name row
 * followed by up to two description lines. SetItem maps each enchantment to a database item by
 * adding its enum value to a fixed id offset, then copies that item's crafting-menu description
 * lines into the text blocks. A current enchantment that is None or has no matching item still
 * shows its name row, set to None, with its description hidden. A new enchantment in the same
 * situation hides the whole new section. Visible and Dispose act on every control together.
 */
using System.Linq;

using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.UI.Windows.Items {
	public class EnchantingPreviewWindow {
		private Window _background;

		private StatRow<Enchantment, string> _currentEnchantmentName;
		private TextBlock _currentEnchantmentDescriptionLine1;
		private TextBlock _currentEnchantmentDescriptionLine2;

		private StatRow<Enchantment, string> _newEnchantmentName;
		private TextBlock _newEnchantmentDescriptionLine1;
		private TextBlock _newEnchantmentDescriptionLine2;

		private int _width;
		private bool _visible;

		public bool Visible {
			get {
				return this._visible;
			}

			set {
				this._visible = value;

				this._background.Visible = value;
				this._currentEnchantmentName.Visible = value;
				this._newEnchantmentName.Visible = value;
				this._currentEnchantmentDescriptionLine1.Visible = value;
				this._currentEnchantmentDescriptionLine2.Visible = value;
				this._newEnchantmentDescriptionLine1.Visible = value;
				this._newEnchantmentDescriptionLine2.Visible = value;
			}
		}

		public EnchantingPreviewWindow(int x, int y, int z, int width, int height) {
			this._width = width;
			// _visible starts true, so the getter reports visible before the setter is ever used.
			this._visible = true;

			int _zOrder = z - 32501;

			// The background gets a z order 10 below the one given to the text rows.
			this._background = new Window("Enchantment Info", _zOrder - 10, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint);
			this._background.UpdatePositionAndBounds(x, y, width, height);
			this._background.ShowFrameAndBackground = true;

			x += 8;
			y += 8;
			int yStep = 10;

			ResourceUtility.LoadTexture("Icons", "ItemIcons");

			// The label width is the measured width of the label text itself, so the value begins
			// right after the label.
			this._currentEnchantmentName = new StatRow<Enchantment, string>(x, y, "Current Enchantment:", (Enchantment e) => e.GetDescription(),
				GameFont.MeasureStringWidth("Current Enchantment:"), 0, HorizontalAlignment.Left, HorizontalAlignment.Left, false,
				SystemColor.ColorDefault, _zOrder);
			y += yStep;

			this._currentEnchantmentDescriptionLine1 = new TextBlock(x, y, z, string.Empty);
			y += yStep;
			this._currentEnchantmentDescriptionLine2 = new TextBlock(x, y, z, string.Empty);
			// One extra pixel separates the current section from the new one.
			y += yStep + 1;

			this._newEnchantmentName = new StatRow<Enchantment, string>(x, y, "New Enchantment:", (Enchantment e) => e.GetDescription(),
				GameFont.MeasureStringWidth("New Enchantment:"), 0, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault,
				_zOrder);
			y += yStep;

			this._newEnchantmentDescriptionLine1 = new TextBlock(x, y, z, string.Empty);
			y += yStep;
			this._newEnchantmentDescriptionLine2 = new TextBlock(x, y, z, string.Empty);
		}

		public void SetItem(Enchantment currentEnchantment, Enchantment newEnchantment) {
			// Ids come from a fixed offset, so an enchantment with enum value 3 gives item id
			// 1177. None is never looked up, and an id with no item yields null, which is handled
			// the same way as None.
			int currentEnchantmentItemId = 1174 + (int)currentEnchantment;
			EquippableItem currentEnchantmentItem = currentEnchantment == Enchantment.None ? null : Database.Items.FirstOrDefault(x => x.Id == currentEnchantmentItemId);

			if(currentEnchantmentItem == null) {
				// The name row stays visible and shows None, while both description lines are
				// hidden.
				this._currentEnchantmentName.UpdateValue(Enchantment.None);
				this._currentEnchantmentDescriptionLine1.Visible = false;
				this._currentEnchantmentDescriptionLine2.Visible = false;
			}
			else {
				this._currentEnchantmentName.UpdateValue(currentEnchantment);

				string[] descriptionLines = currentEnchantmentItem.CraftingMenuDescriptionLines;
				if(descriptionLines.Length >= 2) {
					this._currentEnchantmentDescriptionLine2.Visible = true;
					this._currentEnchantmentDescriptionLine2.SetText(descriptionLines[1]);
				}
				else {
					this._currentEnchantmentDescriptionLine2.Visible = false;
				}

				if(descriptionLines.Length >= 1) {
					this._currentEnchantmentDescriptionLine1.Visible = true;
					this._currentEnchantmentDescriptionLine1.SetText(descriptionLines[0]);
				}
				else {
					this._currentEnchantmentDescriptionLine1.Visible = false;
				}
			}

			int newEnchantmentItemId = 1174 + (int)newEnchantment;
			EquippableItem newEnchantmentItem = newEnchantment == Enchantment.None ? null : Database.Items.FirstOrDefault(x => x.Id == newEnchantmentItemId);

			if(newEnchantmentItem == null) {
				// Unlike the current section, the name row is hidden here too, so only the current
				// enchantment remains on screen.
				this._newEnchantmentName.Visible = false;
				this._newEnchantmentDescriptionLine1.Visible = false;
				this._newEnchantmentDescriptionLine2.Visible = false;

				return;
			}

			this._newEnchantmentName.Visible = true;
			// The row shows the enchantment's description text, since the value selector passed to
			// the constructor calls GetDescription.
			this._newEnchantmentName.UpdateValue(newEnchantment);

			string[] lines = newEnchantmentItem.CraftingMenuDescriptionLines;
			// The same rules as the current section apply: at most two lines are shown, and a
			// missing line hides its block.
			if(lines.Length >= 2) {
				this._newEnchantmentDescriptionLine2.Visible = true;
				this._newEnchantmentDescriptionLine2.SetText(lines[1]);
			}
			else {
				this._newEnchantmentDescriptionLine2.Visible = false;
			}

			if(lines.Length >= 1) {
				this._newEnchantmentDescriptionLine1.Visible = true; 
				this._newEnchantmentDescriptionLine1.SetText(lines[0]);
			}
			else {
				this._newEnchantmentDescriptionLine1.Visible = false;
			}
		}


		public void Dispose() {
			// Every child control is released first and the background last, and the face-free
			// layout has no sprites to destroy.
			this._newEnchantmentDescriptionLine1.Dispose();
			this._newEnchantmentDescriptionLine2.Dispose();

			this._currentEnchantmentDescriptionLine1.Dispose();
			this._currentEnchantmentDescriptionLine2.Dispose();

			this._newEnchantmentName.Dispose();
			this._currentEnchantmentName.Dispose();

			this._background.Dispose();
		}
	}
}
