/*
 * Shows the player's inventory sorted into seven categories, each with its own tab and list
 * window, and lets the player move between a tab bar and the visible list. Start builds every
 * window, tab, list, info pane and tooltip once, and Update then reads input each frame. Two
 * fields drive the screen: _selectedItemListIndex picks the list, tab and header label by matching
 * index, and _cursorInTopBar decides whether input steers the tabs or the current list. After
 * either changes, UpdateSelectedList brings visibility, tab layout, header text, list activity and
 * the info pane back in line, and Dispose tears down what Start created.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Items;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.Items;
using UnityEngine;

namespace Assets.Scripts.UI.Menus
{
    /// <summary>
    /// Pairs a database item with the quantity the player holds, built in Start from the player's
    /// inventory entries.
    /// </summary>
    public class ItemMenuViewModel
    {
        public EquippableItem Item { get; set; }

        public int Quantity;
    }

    public class ItemMenu : MenuScene
    {
        private Window _listBackground;
        private List<TextTab> _tabs;
        private List<string> _tabLabels;
        private List<OptionListWindow<EquippableItem>> _itemLists;
        private TextBlock _categoryHeader;
        private GameObject _categoryHeaderDividerLine;
        /// <summary>
        /// Index shared by _itemLists, _tabs and _tabLabels, so all three must keep the same order;
        /// Update keeps it between 0 and the list count minus one.
        /// </summary>
        private int _selectedItemListIndex;

        /// <summary>
        /// Value of the highlighted row in the current list, read before and after each frame's
        /// list updates to spot a change.
        /// </summary>
        private EquippableItem SelectedItem { get { return _itemLists[_selectedItemListIndex].SelectedValue; } }

        private HighlightCursor _modalCursor;
        private GameObject _alphaLayer;
        private bool _showingSelectActorWindow;
        private Window _modalBackground;
        private Window _modalHelpBackground;
        private LabeledTextBlock _modalHelpText;
        private List<ActorVerticalSummaryWindow> _modalActorWindows;
        private int _modalSelectedActorIndex;

        private ItemInfoWindow _itemInfoWindow;
        private Window _itemInfoWindowBackground;
        /// <summary>
        /// Overlay shown over the tab bar while the player browses a list; _darkenLayerItems plays
        /// the opposite role, dimming the list while the tab bar has the cursor.
        /// </summary>
        private GameObject _darkenLayerTabs;
        private GameObject _darkenLayerItems;

        private List<ButtonTooltip> _buttonTooltips;
        private ButtonTooltip _selectCategoryButtonTooltip;


        /// <summary>
        /// True while Left, Right and Action drive the tab bar; false while the current list is
        /// active and shown in the info pane.
        /// </summary>
        private bool _cursorInTopBar;

        public ItemMenu()
        {

        }

        public override void Start()
        {
            base.Start();

            // When the base scene reports it cannot start, no windows or fields are created here.
            if (!CanStart)
                return;

            _cursorInTopBar = true;

            #region Positioning

            int x = 0;
            int y = 15;
            // The background window uses z - 32501, which is 0, while tabs and text sit at 32501
            // and above so they draw over it.
            int z = 32501;

            int mainSummaryBackgroundWidth = 320;

            int paddingTop = 11;
            #endregion

            _listBackground = new Window(string.Empty, z - 32501, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint);
            _listBackground.UpdatePositionAndBounds(x, y, mainSummaryBackgroundWidth, 145);
            _listBackground.ShowFrameAndBackground = true;

            _tabs = new List<TextTab>();
            int tabHeight = 20;

            _darkenLayerTabs = TransitionManager.CreateAlphaWindow(2, y + 2, mainSummaryBackgroundWidth - 4, 20, new Color(0, 0, 0, DARKEN_LAYER_OPACITY));
            int y2 = y + tabHeight + paddingTop * 2 + 2;
            // With y = 15, tabHeight = 20 and paddingTop = 11, y2 is 15 + 20 + 22 + 2 = 59, and
            // the overlay height is 225 - 59 - 2 = 164.
            _darkenLayerItems = TransitionManager.CreateAlphaWindow(2, y2, mainSummaryBackgroundWidth - 4, 225 - y2 - 2, new Color(0, 0, 0, DARKEN_LAYER_OPACITY));

            _tabLabels = new List<string> { "All Items", "Potions", "Quest Items", "Crafting Materials", "Enchanting Materials", "Relics", "Treasure" };
            int tabsCount = 7;
            // With a 320 pixel width and seven tabs this is 320 - 2 - 6 * 24 = 174, leaving 24
            // pixels for each of the other six tabs.
            int tabWidth = mainSummaryBackgroundWidth - 2 - (tabsCount - 1) * 24;

            Texture2D itemIconTexture = ResourceUtility.LoadTexture(@"Icons", "ItemIcons");
            _tabs.Add(new TextTab(x, y, z, tabWidth, tabHeight, "All", itemIconTexture, EquippableItem.GetIconRect(6, 7)));
            // Each tab starts where the previous one ends, using its actual Width.
            x += _tabs[_tabs.Count - 1].Width;
            _tabs.Add(new TextTab(x, y, z, tabWidth, tabHeight, "Potions", itemIconTexture, EquippableItem.GetIconRect(11, 7)));
            x += _tabs[_tabs.Count - 1].Width;
            _tabs.Add(new TextTab(x, y, z, tabWidth, tabHeight, "Quest", itemIconTexture, EquippableItem.GetIconRect(8, 21)));
            x += _tabs[_tabs.Count - 1].Width;
            _tabs.Add(new TextTab(x, y, z, tabWidth, tabHeight, "Crafting", itemIconTexture, EquippableItem.GetIconRect(6, 20)));
            x += _tabs[_tabs.Count - 1].Width;
            _tabs.Add(new TextTab(x, y, z, tabWidth, tabHeight, "Enchanting", itemIconTexture, EquippableItem.GetIconRect(4, 8)));
            x += _tabs[_tabs.Count - 1].Width;
            _tabs.Add(new TextTab(x, y, z, tabWidth, tabHeight, "Relics", itemIconTexture, EquippableItem.GetIconRect(14, 3)));
            x += _tabs[_tabs.Count - 1].Width;
            _tabs.Add(new TextTab(x, y, z, tabWidth, tabHeight, "Treasure", itemIconTexture, EquippableItem.GetIconRect(7, 3)));

            y += _tabs[_tabs.Count - 1].Height;

            y += 8; // extra padding
            x = 8;

            _categoryHeader = new TextBlock(x, y, z + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader);
            
            y += paddingTop;

            _categoryHeaderDividerLine = SpriteUtility.CreateSprite(x - 1, y, z + 2, ResourceUtility.LoadTexture(@"Menus", "ItemMenu_DividerBar"), null, "");

            y += paddingTop;
            
            // The category header and divider take the space between the tabs and this point, so
            // every list starts here.
            int listTopY = y;
            int listWidth = mainSummaryBackgroundWidth - 16;
            int listBottomY = 158;
            // Lists end 3 pixels above 158, where the item info pane begins.
            int listHeight = listBottomY - listTopY - 3;

            // Create our lists
            _itemLists = new List<OptionListWindow<EquippableItem>>();

            // First throws when an inventory entry's ItemId has no matching database item, so
            // every held item must exist in the database.
            List<ItemMenuViewModel> items = MainData.PlayerData.Items.Select(i => new ItemMenuViewModel {Item = Models.Database.Items.First(db => db.Id == i.ItemId), Quantity = i.Quantity}).ToList();

            // Each category keeps only one ItemType and sorts by Subsort, then by Name; items of
            // any other type appear in no list.
            var medicine = items.Where(i => i.Item.ItemType == ItemType.Medicine).OrderBy(i => i.Item.Subsort).ThenBy(i => i.Item.Name).ToList();
            var quests = items.Where(i => i.Item.ItemType == ItemType.Quest).OrderBy(i => i.Item.Subsort).ThenBy(i => i.Item.Name).ToList();
            var crafting = items.Where(i => i.Item.ItemType == ItemType.Crafting).OrderBy(i => i.Item.Subsort).ThenBy(i => i.Item.Name).ToList();
            var enchantments = items.Where(i => i.Item.ItemType == ItemType.Enchanting).OrderBy(i => i.Item.Subsort).ThenBy(i => i.Item.Name).ToList();
            var treasure = items.Where(i => i.Item.ItemType == ItemType.Treasure).OrderBy(i => i.Item.Subsort).ThenBy(i => i.Item.Name).ToList();
            var relics = items.Where(i => i.Item.ItemType == ItemType.Relic).OrderBy(i => i.Item.Subsort).ThenBy(i => i.Item.Name).ToList();

            // The All list joins the categories in the same order as the tabs that follow it, each
            // block keeping its own sort.
            var allItems = new List<ItemMenuViewModel>();
            if(medicine.Count > 0)
                allItems.AddRange(medicine);
            if (quests.Count > 0)
                allItems.AddRange(quests);
            if (crafting.Count > 0)
                allItems.AddRange(crafting);
            if (enchantments.Count > 0)
                allItems.AddRange(enchantments);
            if (relics.Count > 0)
                allItems.AddRange(relics);
            if (treasure.Count > 0)
                allItems.AddRange(treasure);

            // Lists are added in tab order so that index 0 is All and index 6 is Treasure,
            // matching _tabs and _tabLabels.
            _itemLists.Add(CreateItemList(allItems, x, y, listWidth, listHeight));
            _itemLists.Add(CreateItemList(medicine, x, y, listWidth, listHeight));
            _itemLists.Add(CreateItemList(quests, x, y, listWidth, listHeight));
            _itemLists.Add(CreateItemList(crafting, x, y, listWidth, listHeight));
            _itemLists.Add(CreateItemList(enchantments, x, y, listWidth, listHeight));
            _itemLists.Add(CreateItemList(relics, x, y, listWidth, listHeight));
            _itemLists.Add(CreateItemList(treasure, x, y, listWidth, listHeight));

            _itemInfoWindowBackground = new Window("Item Info", 10, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
            // The info pane sits directly under the lists at listBottomY and spans the full menu
            // width.
            _itemInfoWindowBackground.UpdatePositionAndBounds(x - 8, listBottomY, mainSummaryBackgroundWidth, 67);
            _itemInfoWindowBackground.ShowFrameAndBackground = true;
            _itemInfoWindow = new ItemInfoWindow(x - 8, listBottomY, z + 10, mainSummaryBackgroundWidth);

            // Add our button tooltips
            _buttonTooltips = new List<ButtonTooltip>();
            _buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Top, z, GameButton.PageLeft, "Previous"));
            _buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Top, z, GameButton.PageRight, "Next"));
            _selectCategoryButtonTooltip = new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, z, GameButton.Action, "Browse Items");

            // The menu opens with the cursor in the tab bar, so the tab overlay is hidden and the
            // list overlay is left as created.
            _darkenLayerTabs.SetActive(false);
            _selectedItemListIndex = 0;
            UpdateSelectedList();
        }

        /// <summary>
        /// Builds one list window whose rows show an icon, the item name or abbreviation, a divider
        /// and the held quantity; selection starts on the first row.
        /// </summary>
        private OptionListWindow<EquippableItem> CreateItemList(List<ItemMenuViewModel> items, int x, int y, int width, int height)
        {
            string dividerText = " : ";
            var maxDividerTextLength = GameFont.MeasureStringWidth(dividerText, GameFontType.MenuText, true);

            // The width of five digits serves as the fixed width of the quantity column.
            int maxQuantityTextLength = GameFont.MeasureStringWidth("55555", GameFontType.MenuText, true);

            Texture2D itemIconTexture = ResourceUtility.LoadTexture(@"Icons", "ItemIcons");

            OptionListWindow<EquippableItem> list = new OptionListWindow<EquippableItem>(string.Empty, 2, x, y, width, height, 1, 13,
                WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
            list.PaddingBetweenColumns = 20;
            // The name column gets 152 pixels minus the divider, the quantity column and half the
            // 20 pixel column gap, which is 10.
            int textColumnWidth = 152 - maxDividerTextLength - maxQuantityTextLength - list.PaddingBetweenColumns/2;

            var itemOptions = items.Select(i =>
            {
                var dbItem = Models.Database.Items.FirstOrDefault(db => db.Id == i.Item.Id);

                // When the measured name plus 18 pixels reaches the column width, the shorter
                // Abbreviation is used, but only if the item has one; otherwise the full name is
                // kept.
                string itemString = GameFont.MeasureStringWidth(dbItem.Name, true) + 16 + 2 >= textColumnWidth && !string.IsNullOrEmpty(dbItem.Abbreviation)
                    ? dbItem.Abbreviation
                    : dbItem.Name;

                UsableOption<EquippableItem> option = new UsableOption<EquippableItem>(i.Item, SystemColor.ColorDefault, itemString, Sprite.Create(itemIconTexture, dbItem.SpriteRect, Vector2.zero, 16f), dividerText, textColumnWidth, i.Quantity.ToString(), maxQuantityTextLength);

                return option;
            }).Where(i => i != null);
            int itemSelection = 0;
            list.SetOptions(itemOptions, itemSelection);

            return list;
        }

        /// <summary>
        /// Re-applies the selected index and cursor mode to every list and tab; ViewItems,
        /// ViewTabs, Start and tab changes in Update all rely on it.
        /// </summary>
        private void UpdateSelectedList()
        {
            // Set our lists and tabs to the correct position.
            int tabX;
            for (int i = 0; i < _itemLists.Count; i++)
            {
                _itemLists[i].Visible = _selectedItemListIndex == i;
            }

            tabX = 0;
            // Tabs are laid out again from x = 0 because expanding or collapsing changes their
            // widths, and each tab's x depends on the widths before it.
            for (int i = 0; i < _tabs.Count; i++)
            {
                if (_selectedItemListIndex == i)
                    _tabs[i].Expand(tabX);
                else
                    _tabs[i].Collapse(tabX);

                _tabs[i].Highlighted = _selectedItemListIndex == i;
                tabX += _tabs[i].Width;
            }

            _categoryHeader.SetText(_tabLabels[_selectedItemListIndex]);

            // Every list is deactivated first, so at most one list, the selected one, is active,
            // and only when the cursor is out of the tab bar.
            _itemLists.ForEach(x => { x.Active = false; });

            _itemLists[_selectedItemListIndex].Active = !_cursorInTopBar;

            UpdateSelectedItem();
        }

        private void UpdateSelectedItem()
        {

            // In tab bar mode the info pane is given a null item and null lines, so it shows no
            // item.
            EquippableItem selectedItem = !_cursorInTopBar ? SelectedItem : null;
            _itemInfoWindow.SetItem(selectedItem, selectedItem?.ItemMenuDescriptionLines);
        }

        /// <summary>
        /// Moves input to the current list; UpdateSelectedList must follow so the list becomes
        /// Active and the info pane shows its item.
        /// </summary>
        private void ViewItems()
        {
            _cursorInTopBar = false;
            _darkenLayerTabs.SetActive(true);
            _darkenLayerItems.SetActive(false);

            _selectCategoryButtonTooltip.Visible = false;

            UpdateSelectedList();
        }

        /// <summary>
        /// Moves input back to the tab bar, dimming the list and showing the Browse Items tooltip
        /// again.
        /// </summary>
        private void ViewTabs()
        {
            _cursorInTopBar = true;
            _darkenLayerTabs.SetActive(false);
            _darkenLayerItems.SetActive(true);

            _selectCategoryButtonTooltip.Visible = true;

            UpdateSelectedList();
        }

        protected override void Update()
        {
            base.Update();

            // Returns right after switching so this frame's list update does not also handle the
            // same press.
            if (_cursorInTopBar && GameInput.Instance.IsTriggered(GameButton.Down))
            {
                SoundEffects.PlayCursor();
                ViewItems();
                return;
            }
            // Up leaves the list only when its selection is at index 0 or 1; from further down, Up
            // is left to the list.
            if (!_cursorInTopBar && _itemLists[_selectedItemListIndex].SelectedIndex <= 1 && GameInput.Instance.IsTriggered(GameButton.Up))
            {
                SoundEffects.PlayCursor();
                ViewTabs();
                return;
            }

            // Every list is updated, but only the active one should react, and the info pane is
            // refreshed only when the selected value changed.
            EquippableItem prevItem = this.SelectedItem;

            _itemLists.ForEach(x => { x.Update(); });

            EquippableItem selectedItem = this.SelectedItem;
            if(prevItem != selectedItem)
                UpdateSelectedItem();

            // PageLeft works in either mode, while the Left direction changes tabs only from the
            // tab bar; held buttons repeat, and the index stops at 0.
            if (GameInput.Instance.IsTriggered(GameButton.PageLeft) || GameInput.Instance.IsRepeated(GameButton.PageLeft) ||
                _cursorInTopBar && (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left)))
            {
                if (_selectedItemListIndex > 0)
                {
                    _selectedItemListIndex--;
                    SoundEffects.PlayCursor();
                    UpdateSelectedList();
                }
            }

            // Cancel and Action are checked only when no rightward move happened this frame,
            // because they are else branches of this test.
            if( GameInput.Instance.IsTriggered(GameButton.PageRight) || GameInput.Instance.IsRepeated(GameButton.PageRight) ||
                _cursorInTopBar && (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right)))
            {
                if (_selectedItemListIndex + 1 < _itemLists.Count)
                {
                    _selectedItemListIndex++;
                    SoundEffects.PlayCursor();
                    UpdateSelectedList();
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                // Cancel closes the menu from the tab bar but only returns to the tabs from a
                // list.
                if (_cursorInTopBar)
                {
                    SoundEffects.PlayCancel();
                    GameScene.RemoveCurrentScene();
                }
                else
                {
                    SoundEffects.PlayCancel();
                    ViewTabs();
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Action) && _cursorInTopBar)
            {
                // An empty category cannot be entered; the buzzer plays and the cursor stays in
                // the tab bar.
                if (_itemLists[_selectedItemListIndex].Options.Count > 0)
                {
                    SoundEffects.PlayDecision();
                    ViewItems();
                }
                else
                    SoundEffects.PlayBuzzer();
            }
        }

        /// <summary>
        /// Releases everything Start created: windows, tabs and tooltips through Dispose, and the
        /// plain GameObjects through Object.Destroy.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _listBackground.Dispose();
            _itemLists.ForEach(x => { x.Dispose(); });
            _tabs.ForEach(x => { x.Dispose(); });
            _itemInfoWindowBackground.Dispose();
            _itemInfoWindow.Dispose();

            _buttonTooltips.ForEach(x => { x.Dispose(); });

            _selectCategoryButtonTooltip.Dispose();

            _categoryHeader.Dispose();

            Object.Destroy(_darkenLayerTabs);
            Object.Destroy(_darkenLayerItems);
            
            Object.Destroy(_categoryHeaderDividerLine);
        }
    }
}
