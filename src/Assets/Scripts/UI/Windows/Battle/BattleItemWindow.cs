/*
 * Shows a battle-time item picker made of two parts: a scrolling list of the player's medicine
 * items, and a separate info window to its right with the selected item's icon, name, held count
 * and four description lines. RefreshList builds the list from the inventory, sorted by Subsort
 * and then by name, or shows a single disabled "No Items" entry whose value is null. Update
 * forwards input to the list and redraws the info column only when the selection changes.
 * SelectedUsableItem gives callers the chosen entry, or null when nothing usable is selected.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Assets.Scripts.Battle;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Items;
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.Input;

namespace Assets.Scripts.UI.Windows.Battle
{
    public class BattleItemWindow : PlayerTurnWindow
    {
        // ===================================================================================================================
        //  PROPERTIES
        // ===================================================================================================================
        private List<InventoryItem> _itemsCarried;
        /// <summary>
        /// Owns cursor movement and drawing of the item rows. This class only reads SelectedValue
        /// from it.
        /// </summary>
        private OptionListWindow<InventoryItem> _itemSelectionWindow;
        //  This window is a joined window with _itemSelectionWindow, so the parent won't be showing any of the panels.
        private Window _infoWindow;
        private IconTextBlock _name;
        private Texture2D _itemIconTexture;
        private DividerLine _dividerLine;
        private StatRow<InventoryItem, string> _quantityHeldLabel;
        private TextBlock _descriptionLine1;
        private TextBlock _descriptionLine2;
        private TextBlock _descriptionLine3;
        private TextBlock _descriptionLine4;

        /// <summary>
        /// Default size: the list window is 110 wide and the info window 160 wide, both 106 tall.
        /// </summary>
        private const int HEIGHT = 106;
        private const int LIST_WIDTH = 110;
        private const int DETAILS_WIDTH = 160;

        public bool Active { get; set; }
        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                _infoWindow.Visible = value;
                _itemSelectionWindow.Visible = value;

                _name.Visible = value;
                _dividerLine.Visible = value;
                _quantityHeldLabel.Visible = value;
                _descriptionLine1.Visible = value;
                _descriptionLine2.Visible = value;
                _descriptionLine3.Visible = value;
                _descriptionLine4.Visible = value;

                
            }
        }
        /// <summary>
        /// Null for the "No Items" placeholder and for an entry whose count has dropped to 0. The
        /// list holds the same InventoryItem objects as MainData.PlayerData.Items, so quantity
        /// spent after RefreshList shows up here.
        /// </summary>
        public InventoryItem SelectedUsableItem { get { InventoryItem item = _itemSelectionWindow.SelectedValue; return (item != null && item.Quantity > 0) ? item : null; } }
        // ===================================================================================================================
        //  CONSTRUCTORS
        // ===================================================================================================================
        public BattleItemWindow() : this(25, 67, 32503, LIST_WIDTH, HEIGHT) { }
        public BattleItemWindow(int x, int y, int z, int width, int height) : base(x, y, z, width, height)
        {
            // Leaves 15 units of the list width for the window frame. With the default 110 this
            // gives 95, and the list window is built 8 wider than that.
            int listWidth = LIST_WIDTH - 15;
            int infoWidth = DETAILS_WIDTH;
            int infoZ = 10;
            // With infoZ 10 this gives 32511.
            z = 32501 + infoZ;     //  offset for its own elements to sit on top of the constructed _infoWindow

            // -----------------------------------------------------------------------------------------------------------
            //  INFO WINDOW
            int infoX = x + ContentWidth + 8 - 2;
            int infoY = y;

            // The info window starts at the same y and has the same height as the list window, so
            // the two read as one joined panel.
            _infoWindow = new Window("Item Info Window", infoZ, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled);
            _infoWindow.BackgroundOpacity = 225;
            _infoWindow.UpdatePositionAndBounds(infoX, infoY, infoWidth, height);
            _infoWindow.ShowFrameAndBackground = true;
            _infoWindow.Visible = false;

            // -----------------------------------------------------------------------------------------------------------
            //  ITEM LIST
            _itemSelectionWindow = new OptionListWindow<InventoryItem>("Items Window", 1, ContentStartX - 6, ContentStartY + 1, listWidth + 8, ContentHeight - 1, infoZ, 13, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
            // Kept inactive until RefreshList has filled its options. It is switched on as the
            // last step of the constructor.
            _itemSelectionWindow.Active = false;
            _itemSelectionWindow.Visible = false;

            // -----------------------------------------------------------------------------------------------------------
            //  INFO COLUMN
            //  -----------  layout controls for easy updates
            //  SELECTED ITEM NAME
            //  -----------------
            //  HELD:  hq
            //
            //  <DESCRIPTION LINES>

            int infoContentX = infoX + 8;
            // From infoY the column is laid out as: name at +8, divider at +18, Held row at +26,
            // then description lines at +41, +51, +61 and +71.
            int infoContentY = infoY + 8;
            int infoIndent = 10;

            _itemIconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");
            // A first icon cut from the 16x11 corner of the icon sheet. UpdateSelectedItem swaps
            // it for the selected item's own sprite.
            Sprite sprite = Sprite.Create(_itemIconTexture, new Rect(0, 0, 16, 11), Vector2.zero, 16);
            _name = new IconTextBlock(infoContentX, infoContentY, z, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuText, sprite);
            infoContentY += infoIndent + 0;

            _dividerLine = new DividerLine(infoContentX - 1, infoContentY, z + 1, infoWidth - 16 + 2);
            infoContentY += (infoIndent - 2);

            // The Held value is computed from whatever item is passed to UpdateValue, so it is
            // refreshed per selection rather than bound to one entry.
            _quantityHeldLabel = new StatRow<InventoryItem, string>(infoContentX, infoContentY, "Held:", (i) => { return i.Quantity.ToString(); }, 0, 0, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, infoZ);
            infoContentY += infoIndent + 5;

            _descriptionLine1 = new TextBlock(infoContentX, infoContentY, z, string.Empty);
            infoContentY += infoIndent;
            _descriptionLine2 = new TextBlock(infoContentX, infoContentY, z, string.Empty);
            infoContentY += infoIndent;
            _descriptionLine3 = new TextBlock(infoContentX, infoContentY, z, string.Empty);
            infoContentY += infoIndent;
            _descriptionLine4 = new TextBlock(infoContentX, infoContentY, z, string.Empty);

            RefreshList();

            _itemSelectionWindow.Active = true;
        }

        // ===================================================================================================================
        //  FUNCTIONS
        // ===================================================================================================================
        public void RefreshList()
        {
            // Keeps inventory entries whose database definition is Medicine and whose Quantity is
            // above 0. It orders them by the definition's Subsort and then Name, and maps each
            // back to its inventory entry by ItemId. Two entries with the same ItemId both map to
            // the first such entry.
            _itemsCarried = MainData.PlayerData.Items.Select(i =>
            {
                EquippableItem definition = Database.Items.FirstOrDefault(db => { return db.Id == i.ItemId; });
                return (definition != null && definition.ItemType == ItemType.Medicine && i.Quantity > 0) ? definition : null;
            }).Where(i => i != null).OrderBy(i => i.Subsort).ThenBy(i => i.Name).Select(i => MainData.PlayerData.Items.First(d => d.ItemId == i.Id)).ToList();

            Texture2D tex = ResourceUtility.LoadTexture("Icons", "ItemIcons");

            // With nothing to show, a single entry with a null value is listed. It is drawn
            // disabled even when highlighted, and its null value makes UpdateSelectedItem hide the
            // info column.
            if (_itemsCarried.Count == 0)
            {
                _itemSelectionWindow.SetOptions(new UsableOption<InventoryItem>[]{
                    new UsableOption<InventoryItem>(null, SystemColor.ColorDisabled, "No Items", Sprite.Create(tex, EquippableItem.EmptyIconRect, Vector2.zero, 16), "")
                    { HighlightedColor = SystemColor.ColorDisabled}}, 0);
            }
            else
            {
                // A name measuring 100 or more in the list font is replaced by its Abbreviation,
                // but only if the abbreviation localizes to a non-empty string. The same width is
                // passed to each option.
                int abbreviationWidth = 100;

                List<UsableOption<InventoryItem>> itemOptions = new List<UsableOption<InventoryItem>>();
                foreach (InventoryItem item in _itemsCarried)
                {
                    // First is safe here because the filter above kept only entries with a
                    // matching definition.
                    EquippableItem definition = Database.Items.First(db => { return db.Id == item.ItemId; });
                    itemOptions.Add(new UsableOption<InventoryItem>(item, item.Quantity > 0 ? SystemColor.ColorDefault : SystemColor.ColorDisabled
                        , GameFont.MeasureStringWidth(definition.Name, _itemSelectionWindow.Font, true) >= abbreviationWidth && !string.IsNullOrEmpty(Localization.Localize(definition.Abbreviation)) ? definition.Abbreviation : definition.Name
                        , Sprite.Create(tex, definition.SpriteRect, Vector2.zero, 16), item.Quantity.ToString(), abbreviationWidth, ""));
                }
                _itemSelectionWindow.SetOptions(itemOptions, 0);
            }

            // Makes the list follow this window's own visibility, so a refresh while hidden does
            // not show the list.
            _itemSelectionWindow.Visible = Visible;
        }
        public void ResetIndex()
        {
            _itemSelectionWindow.ResetIndex();
        }

        // ===================================================================================================================
        //  FUNCTIONS   SET
        // ===================================================================================================================
        public void Display(PlayerBattler battler)
        {
            // The Visible setter shows every info control. UpdateSelectedItem must run afterwards
            // so it can hide them again when the placeholder is selected.
            Visible = true;

            _itemSelectionWindow.ResetIndex();
            UpdateSelectedItem();
        }

        // ===================================================================================================================
        //  FUNCTIONS   UPDATE/MOVEMENT
        // ===================================================================================================================
        public void Update()
        {
            if (!Active)
                return;

            // Comparing by reference before and after the list's Update means the info column is
            // redrawn only when the cursor lands on a different entry, not every frame.
            InventoryItem previousOption = _itemSelectionWindow.SelectedValue;

            _itemSelectionWindow.Update();

            if (previousOption != _itemSelectionWindow.SelectedValue)
                UpdateSelectedItem();
        }

        private void UpdateSelectedItem()
        {
            // Everything in the info column except the divider line is hidden while the
            // placeholder is selected.
            _name.Visible = _itemSelectionWindow.SelectedValue != null;
            _quantityHeldLabel.Visible = _itemSelectionWindow.SelectedValue != null;
            _descriptionLine1.Visible = _itemSelectionWindow.SelectedValue != null;
            _descriptionLine2.Visible = _itemSelectionWindow.SelectedValue != null;
            _descriptionLine3.Visible = _itemSelectionWindow.SelectedValue != null;
            _descriptionLine4.Visible = _itemSelectionWindow.SelectedValue != null;

            if (_itemSelectionWindow.SelectedValue == null)
                return;

            InventoryItem item = _itemSelectionWindow.SelectedValue;
            // First throws if no definition has this ItemId. Entries that reach the list already
            // passed that lookup in RefreshList.
            EquippableItem itemDefinition = Database.Items.First(i => { return i.Id == item.ItemId; });
            _name.SetIcon(Sprite.Create(_itemIconTexture, itemDefinition.SpriteRect, Vector2.zero, 16));
            _name.SetText(itemDefinition.Name);
            _quantityHeldLabel.UpdateValue(item, false);

            // BattleDescriptionLines must hold at least four lines, one per text block.
            _descriptionLine1.SetText(itemDefinition.BattleDescriptionLines[0]);
            _descriptionLine2.SetText(itemDefinition.BattleDescriptionLines[1]);
            _descriptionLine3.SetText(itemDefinition.BattleDescriptionLines[2]);
            _descriptionLine4.SetText(itemDefinition.BattleDescriptionLines[3]);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Each sub-window and control was created in the constructor and is owned here, so
            // each is disposed explicitly after the base window.
            _infoWindow.Dispose();
            _itemSelectionWindow.Dispose();

            _name.Dispose();
            _dividerLine.Dispose();
            _quantityHeldLabel.Dispose();
            _descriptionLine1.Dispose();
            _descriptionLine2.Dispose();
            _descriptionLine3.Dispose();
            _descriptionLine4.Dispose();
        }
    }
}
