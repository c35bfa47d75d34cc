/*
 * Runs a shop screen where the player buys from a vendor's inventory, sells held items, or buys
 * back items sold earlier. Start builds every window, tab and list once. Update then routes input
 * through one of three states: picking Buy, Sell or Buyback in the left window (_selectingMode),
 * browsing the item lists, or adjusting a quantity in the confirmation modal
 * (_confirmationActive). _mainOptionIndex and _itemListIndex together decide which list
 * SelectedList returns, and every method reads that property. Sold items go into a session-local
 * buyback list, and Close hands that list to VendorInventoryManager before the scene is removed.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Items;
using Assets.Scripts.Data.Shop;
using Assets.Scripts.DataManagers;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.ViewModels.Shop;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.Items;
using Assets.Scripts.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.UI.Menus
{
    /// <summary>
    /// A menu scene that owns every Unity object and control it creates and releases them all in
    /// Dispose.
    /// </summary>
    public class ShopMenu : MenuScene
    {
        #region Fields

        /// <summary>
        /// Left-hand window that frames the three main options and sits behind the option text.
        /// </summary>
        private Window _mainOptionWindow;
        /// <summary>
        /// True while the player picks among Buy/Sell/Buyback and false while browsing an item
        /// list; Update uses it to choose which input handler runs.
        /// </summary>
        private bool _selectingMode;
        /// <summary>
        /// Index of the main option, kept in the range 0 to 2 by the Up/Down handling: 0 means buy,
        /// 1 sell, 2 buyback, as read by the Is*Mode properties.
        /// </summary>
        private int _mainOptionIndex;
        private TextBlock _mainOptionBuy;
        private TextBlock _mainOptionSell;
        private TextBlock _mainOptionBuyback;
        /// <summary>
        /// Translucent white box behind the highlighted main option, pulsed by
        /// _mainOptionCursorColorAdjuster while in selecting mode.
        /// </summary>
        private GameObject _mainOptionCursor;
        private ColorAdjuster _mainOptionCursorColorAdjuster;
        /// <summary>
        /// The cursor alpha fades back and forth between these two bounds, taking
        /// MAIN_OPTION_CURSOR_FADE_DURATION for each leg.
        /// </summary>
        private const float MAIN_OPTION_CURSOR_MIN_OPACITY = 0.05f;
        private const float MAIN_OPTION_CURSOR_MAX_OPACITY = 0.2f;
        private const float MAIN_OPTION_CURSOR_FADE_DURATION = 1f; // seconds

        /// <summary>
        /// Dims the main options while a list is being browsed; ToggleBuySellDisplays switches it
        /// on and off opposite to _darkenLayerItemLists.
        /// </summary>
        private GameObject _darkenLayerMainOptions;

        private GameObject _darkenLayerItemLists;

        /// <summary>
        /// Buy tabs and buy lists are added in the same CreateItemCategory call, so index i of
        /// _buyItemTabs always pairs with index i of _buyItemLists; the same holds for the sell
        /// pair.
        /// </summary>
        private List<Tab> _buyItemTabs;

        private List<OptionListWindow<ShopListItemViewModel>> _buyItemLists;

        private List<Tab> _sellItemTabs;

        private List<OptionListWindow<ShopListItemViewModel>> _sellItemLists;

        /// <summary>
        /// Buyback has a single "All Items" tab and list, which CreateBuybackUI replaces whenever
        /// _buybackListOutdated is set.
        /// </summary>
        private Tab _buybackItemTab;

        private OptionListWindow<ShopListItemViewModel> _buybackItemList;

        /// <summary>
        /// Category index into the current mode's tab and list collections; ToggleBuySellDisplays
        /// resets it to 0, and Left/Right keep it inside the list count.
        /// </summary>
        private int _itemListIndex;

        /// <summary>
        /// Buyback entries for this session: a new list seeded from the global buyback items in
        /// Start, grown by sales, and passed to the manager in Close.
        /// </summary>
        private List<VendorInventoryItem> _localBuybackList = new List<VendorInventoryItem>();

        /// <summary>
        /// Vendor stock for this map event; buy prices are BuyValue times its PriceMultiplier,
        /// truncated to an int.
        /// </summary>
        private VendorInventory _inventory;

        private VendorInventoryManager _vendorInventoryManager;

        private int _mapId;

        private int _eventId;

        private int _vendorInventoryId;

        private ItemInfoWindow _itemInfoWindow;

        private Window _itemInfoWindowBackground;

        private TextBlock _itemCategoryLabel;

        private TextBlock _stockLabel;

        private TextBlock _heldLabel;

        private TextBlock _priceLabel;

        private DividerLine _dividerBar;

        private GameObject _playerCoinsIcon;

        private StatRow<PlayerData, int> _goldLabel;

        private Window _goldWindow;

        private Window _listWindow;

        /// <summary>
        /// While true, Update sends all input to the quantity modal and skips list navigation.
        /// </summary>
        private bool _confirmationActive;

        /// <summary>
        /// Quantity shown in the modal; ShowConfirmation sets it to 1, and Update keeps it between
        /// 1 and the computed maximum.
        /// </summary>
        private int _confirmationQuantity;

        private Window _confirmationWindow;

        private GameObject _confirmationItemIcon;

        private TextBlock _confirmationItemName;

        private StatRow<ShopListItemViewModel, int> _confirmationQuantityLabel;

        private StatRow<ShopListItemViewModel, int> _confirmationTotal;

        private ButtonTooltip _confirmationConfirmTooltip;

        private ButtonTooltip _confirmationCancelTooltip;

        /// <summary>
        /// Full-screen dark layer drawn just beneath the modal so the rest of the menu is dimmed
        /// while confirming.
        /// </summary>
        private GameObject _confirmationModalAlphaLayer;

        private ButtonTooltip _purchaseButtonTooltip;

        private ButtonTooltip _sellButtonTooltip;

        private List<ButtonTooltip> _buttonTooltips;

        /// <summary>
        /// Geometry saved by Start so that CreateBuybackUI can rebuild the buyback tab and list at
        /// the same place later.
        /// </summary>
        int _buybackX;
        int _buybackY;
        int _buybackZ;
        int _buybackTabX;
        int _buybackTabY;
        /// <summary>
        /// Set by ConfirmPurchase after a sale or buyback; ToggleBuySellDisplays checks it on
        /// entering buyback mode and rebuilds the list so that new or changed entries appear.
        /// </summary>
        bool _buybackListOutdated;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The three mode properties just test _mainOptionIndex, so exactly one of them is true at
        /// any time.
        /// </summary>
        private bool IsBuyMode
        {
            get { return _mainOptionIndex == 0; }
        }

        private bool IsSellMode
        {
            get { return _mainOptionIndex == 1; }
        }

        private bool IsBuybackMode
        {
            get { return _mainOptionIndex == 2; }
        }

        /// <summary>
        /// The list that input and display act on: the sell or buy list at _itemListIndex, or the
        /// one buyback list, where _itemListIndex is ignored. Index 0 always exists because Start
        /// creates an "All" list for buy and for sell even when it is empty.
        /// </summary>
        private OptionListWindow<ShopListItemViewModel> SelectedList
        {
            get
            {
                if (IsSellMode)
                    return _sellItemLists[_itemListIndex];

                if (IsBuybackMode)
                    return _buybackItemList;

                return _buyItemLists[_itemListIndex];
            }
        }

        /// <summary>
        /// Can be null when the current list has no options, so callers that might see an empty
        /// list check for null first.
        /// </summary>
        private ShopListItemViewModel SelectedItem
        {
            get { return SelectedList.SelectedValue; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Only stores identifiers and creates empty collections; nothing is built and the
        /// inventory is not fetched until Start.
        /// </summary>
        public ShopMenu(int mapId, int eventId, int vendorInventoryId, bool isSellMode)
        {
            _buyItemLists = new List<OptionListWindow<ShopListItemViewModel>>();
            _sellItemLists = new List<OptionListWindow<ShopListItemViewModel>>();
            _buyItemTabs = new List<Tab>();
            _sellItemTabs = new List<Tab>();
            _vendorInventoryManager = VendorInventoryManager.Instance;
            _mapId = mapId;
            _eventId = eventId;
            _vendorInventoryId = vendorInventoryId;
        }

        #endregion Constructors

        #region Public Override Methods

        /// <summary>
        /// Builds the whole UI in one pass: it gathers and filters the buy and sell items, lays out
        /// the fixed windows, creates one tab and list per non-empty category, then the buyback
        /// list and modal, and finally enters selecting mode with Buy highlighted.
        /// </summary>
        public override void Start()
        {
            base.Start();

            // base.Start can veto the scene; in that case no field below is set up.
            if (!CanStart)
                return;

            // Fetches the vendor's stock for this map, event and inventory id; every later price
            // calculation reads _inventory.PriceMultiplier from it.
            _inventory = _vendorInventoryManager.GetVendorInventory(_mapId, _eventId, _vendorInventoryId);

            // Vendor items are dropped when they are recipes the player already knows or upgrade
            // stones the player doesn't need. Any id not found in Database.Items becomes null and
            // is filtered out, and the rest are sorted by Subsort and then by Name.
            var buyItems = _inventory.Items
            .Where(i => !ItemIsRecipeAndPlayerAlreadyHasIt(i.ItemId) && !ItemIsUnneededUpgradeStone(i.ItemId))
            .Select(i =>
            {
                var item = Database.Items.FirstOrDefault(d => d.Id == i.ItemId);

                if (item == null)
                {
                    return null;
                }

                return new ShopListItemViewModel
                {
                    ShopItem = i,
                    Item = item
                };
            })
            .Where(i => i != null)
            .OrderBy(i => i.Item.Subsort)
            .ThenBy(i => i.Item.Name)
            .ToList();

            // Sell rows come from the player's own items. Each gets a new VendorInventoryItem that
            // only carries the held Quantity, which ConfirmPurchase later lowers on a sale.
            var sellItems = MainData.PlayerData.Items
                .Select(i =>
                {
                    var item = Database.Items.FirstOrDefault(db => db.Id == i.ItemId);
                    if (item == null)
                    {
                        return null;
                    }
                    return new ShopListItemViewModel()
                    {
                        Item = item,
                        ShopItem = new VendorInventoryItem()
                        {
                            Quantity = i.Quantity
                        }
                    };
                })
                .Where(i => i != null)
                .OrderBy(i => i.Item.Subsort)
                .ThenBy(i => i.Item.Name)
                .ToList();

            // ToList builds a separate list, so entries added during the session stay local until
            // Close passes them on.
            var buybacklist = _vendorInventoryManager.GetGlobalBuybackItems();

            // We need to clone this list to manipulate it for the current session.
            _localBuybackList = buybacklist.ToList();

            // Main Option UI
            int x = 0;
            // Screen coordinates here are on a 320×240 layout. z is the sorting base for text and
            // tabs, and windowZ is the base for the Window frames.
            int y = 15;
            int z = 32501;
            int windowZ = 0;

            int windowHeaderHeight = 30;
            int optionSpacing = 50;
            int mainOptionWindowWidth = 240;
            int mainOptionWindowHeight = 144;
            // 320 − 240 = 80 pixels left for the main option column beside the item list window.
            int bottomWindowWidth = 320 - mainOptionWindowWidth;

            // Category and cancel tooltips start hidden, and ToggleBuySellDisplays only changes
            // the purchase and sell tooltips.
            _buttonTooltips = new List<ButtonTooltip>
                {
                    new ButtonTooltip(Assets.Scripts.UI.Controls.HorizontalAlignment.Left, Assets.Scripts.UI.Controls.VerticalAlignment.Top, z, GameButton.Left, "Previous Category"),
                    new ButtonTooltip(Assets.Scripts.UI.Controls.HorizontalAlignment.Right, Assets.Scripts.UI.Controls.VerticalAlignment.Top, z, GameButton.Right, "Next Category"),
                };

            _purchaseButtonTooltip = new ButtonTooltip(Assets.Scripts.UI.Controls.HorizontalAlignment.Right, Assets.Scripts.UI.Controls.VerticalAlignment.Bottom, z, GameButton.Action, "Purchase Item");
            _sellButtonTooltip = new ButtonTooltip(Assets.Scripts.UI.Controls.HorizontalAlignment.Right, Assets.Scripts.UI.Controls.VerticalAlignment.Bottom, z, GameButton.Action, "Sell Item");
            _buttonTooltips.Add(new ButtonTooltip(Assets.Scripts.UI.Controls.HorizontalAlignment.Right, Assets.Scripts.UI.Controls.VerticalAlignment.Bottom, z, GameButton.Cancel, "Cancel"));

            _buttonTooltips.ForEach(t => t.Visible = false);

            int tabHeight = 23;

            _mainOptionWindow = new Window("Main Options", windowZ - 1, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint);
            // 210 − 23 + 2 = 189: the option window stops just above the gold window, which has
            // the height of one tab.
            int wHeight = 210 - tabHeight + 2;
            _mainOptionWindow.UpdatePositionAndBounds(x, y, bottomWindowWidth + 2, wHeight);
            _mainOptionWindow.ShowFrameAndBackground = true;

            // Covers the inside of the option column (78×185 at 2,17); sorting order 32596 keeps
            // it above the option text at z + 2 but below the raised selected option set in
            // ToggleBuySellDisplays.
            _darkenLayerMainOptions = TransitionManager.CreateAlphaWindow(x + 2, y + 2, bottomWindowWidth - 2, wHeight - 4, new Color(0f, 0f, 0f, DARKEN_LAYER_OPACITY), 32596);
            // Covers the item-list side (236×206 starting at x 82) while the player is still
            // choosing a main option.
            _darkenLayerItemLists = TransitionManager.CreateAlphaWindow(x + bottomWindowWidth + 2, y + 2, 320 - bottomWindowWidth - 4, 206, new Color(0f, 0f, 0f, DARKEN_LAYER_OPACITY), 32596);

            GameFontType fontType = GameFontType.MenuHeader;
            Color fontColor = GameFont.GetColor(SystemColor.ColorDefault);
            int mainOptionTextX = 8;
            // Options are stacked optionSpacing (50) apart, giving y 42, 92 and 142;
            // UpdateMainOptionSelection places the cursor with the same spacing.
            int mainOptionFirstOptionY = 42;

            _mainOptionBuy = new TextBlock(mainOptionTextX, mainOptionFirstOptionY, z + 2, "Buy", fontColor, fontType);
            mainOptionFirstOptionY += optionSpacing;
            _mainOptionSell = new TextBlock(mainOptionTextX, mainOptionFirstOptionY, z + 2, "Sell", fontColor, fontType);
            mainOptionFirstOptionY += optionSpacing;
            _mainOptionBuyback = new TextBlock(mainOptionTextX, mainOptionFirstOptionY, z + 2, "Buyback", fontColor, fontType);

            // Gold Window
            _goldWindow = new Window(string.Empty, windowZ, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint);
            _goldWindow.ShowFrameAndBackground = true;
            // 210 − 23 + 15 = 202: the gold window sits directly below the option window; the
            // label row is then moved 8 pixels lower.
            int goldWindowY = 210 - tabHeight + 15;
            _goldWindow.UpdatePositionAndBounds(0, goldWindowY, bottomWindowWidth + 2, tabHeight);
            goldWindowY += 8;
            int goldWindowLabelX = x + 8 + 5 + 8;

            _playerCoinsIcon = SpriteUtility.CreateSprite(x + 4, goldWindowY - 2, z + 3, ResourceUtility.LoadTexture("Icons", "Coins"));

            // The label reads PlayerData.Gold through the lambda and has to be refreshed with
            // UpdateValue after every change of gold, as ConfirmPurchase does.
            _goldLabel = new StatRow<PlayerData, int>(goldWindowLabelX, goldWindowY + 1, "Coins:", i => i.Gold, 0, 55, Assets.Scripts.UI.Controls.HorizontalAlignment.Left, Assets.Scripts.UI.Controls.HorizontalAlignment.Right, false, SystemColor.ColorDefault, windowZ + 7);
            _goldLabel.UpdateValue(MainData.PlayerData);

            // From here on x is the left edge of the item-list side (80).
            x += bottomWindowWidth;

            // Item List UI
            _listWindow = new Window(string.Empty, windowZ - 4, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint);
            _listWindow.ShowFrameAndBackground = true;
            // The list frame is 240×146 at (80,15); the item info window below starts at y 15 +
            // 144 = 159.
            _listWindow.UpdatePositionAndBounds(x, y, mainOptionWindowWidth, mainOptionWindowHeight + 2);

            int rowX = x;
            int rowY = y;

            // Categorize Buy Items
            int itemTextOffset = 8;
            int itemRowY = y + 42;
            // Each category is split out of the sorted buy list, so every per-category list keeps
            // the Subsort/Name order.
            var questItems = buyItems.Where(i => i.Item.ItemType == ItemType.Quest).ToList();
            var recipeItems = buyItems.Where(i => i.Item.ItemType == ItemType.Recipe).ToList();
            var medicineItems = buyItems.Where(i => i.Item.ItemType == ItemType.Medicine).ToList();
            var craftingItems = buyItems.Where(i => i.Item.ItemType == ItemType.Crafting).ToList();
            var enchantingItems = buyItems.Where(i => i.Item.ItemType == ItemType.Enchanting).ToList();
            var relicItems = buyItems.Where(i => i.Item.ItemType == ItemType.Relic).ToList();
            var treasureItems = buyItems.Where(i => i.Item.ItemType == ItemType.Treasure).ToList();

            // Categorize Sell Items
            var sellMedicineItems = sellItems.Where(i => i.Item.ItemType == ItemType.Medicine).ToList();
            var sellCraftingItems = sellItems.Where(i => i.Item.ItemType == ItemType.Crafting).ToList();
            var sellEnchantingItems = sellItems.Where(i => i.Item.ItemType == ItemType.Enchanting).ToList();
            // Relics and treasure with a SellValue of 0 are kept out of the sell lists completely;
            // the other sell categories are included whatever their value.
            var sellRelicItems = sellItems.Where(i => i.Item.ItemType == ItemType.Relic && i.Item.SellValue > 0).ToList();
            var sellTreasureItems = sellItems.Where(i => i.Item.ItemType == ItemType.Treasure && i.Item.SellValue > 0).ToList();

            // The buy "All" list puts categories in this order: quest, recipe, relic, medicine,
            // crafting, enchanting, treasure. The tabs created below use a different order.
            var buyAllItems = new List<ShopListItemViewModel>();

            if (questItems.Count > 0)
                buyAllItems.AddRange(questItems);
            if (recipeItems.Count > 0)
                buyAllItems.AddRange(recipeItems);
            if (relicItems.Count > 0)
                buyAllItems.AddRange(relicItems);
            if (medicineItems.Count > 0)
                buyAllItems.AddRange(medicineItems);
            if (craftingItems.Count > 0)
                buyAllItems.AddRange(craftingItems);
            if (enchantingItems.Count > 0)
                buyAllItems.AddRange(enchantingItems);
            if (treasureItems.Count > 0)
                buyAllItems.AddRange(treasureItems);

            // The sell "All" list holds only relic, medicine, crafting, enchanting and treasure
            // items, so other held item types never appear for sale.
            var sellOtherItems = new List<ShopListItemViewModel>();

            if (sellRelicItems.Count > 0)
                sellOtherItems.AddRange(sellRelicItems);
            if (sellMedicineItems.Count > 0)
                sellOtherItems.AddRange(sellMedicineItems);
            if (sellCraftingItems.Count > 0)
                sellOtherItems.AddRange(sellCraftingItems);
            if (sellEnchantingItems.Count > 0)
                sellOtherItems.AddRange(sellEnchantingItems);
            if (sellTreasureItems.Count > 0)
                sellOtherItems.AddRange(sellTreasureItems);

            // The buyback tab and list share the first tab slot and row position with the buy and
            // sell "All" tabs.
            _buybackX = rowX + itemTextOffset;
            _buybackY = itemRowY;
            _buybackZ = z;
            _buybackTabX = rowX;
            _buybackTabY = rowY;

            // Must run before the modal and the first ToggleBuySellDisplays, which read
            // _buybackItemTab and _buybackItemList.
            CreateBuybackUI();

            #region Buy Item UI Creation

            // The "All" category is created unconditionally, which guarantees that index 0 exists
            // in _buyItemLists for SelectedList.
            CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, buyAllItems, null, false);

            // Each tab takes a 24-pixel slot, so tab positions pack left to right and skip
            // categories with no items.
            rowX += 24;

            if (medicineItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, medicineItems, ItemType.Medicine, false);
                rowX += 24;
            }

            if (craftingItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, craftingItems, ItemType.Crafting, false);
                rowX += 24;
            }

            if (enchantingItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, enchantingItems, ItemType.Enchanting, false);
                rowX += 24;
            }

            if (relicItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, relicItems, ItemType.Relic, false);
                rowX += 24;
            }

            if (recipeItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, recipeItems, ItemType.Recipe, false);
                rowX += 24;
            }

            if (treasureItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, treasureItems, ItemType.Treasure, false);
                rowX += 24;
            }

            if (questItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, questItems, ItemType.Quest, false);
                rowX += 24;
            }

            #endregion

            // Sell tabs start again at the left edge of the list side, in the same slots the buy
            // tabs use; only one set is visible at a time.
            rowX = x;

            #region Sell Item UI Creation

            // Like the buy side, the sell "All" list always exists so _sellItemLists[0] is valid,
            // which ConfirmPurchase relies on after a buyback.
            CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, sellOtherItems, null, true);

            rowX += 24;

            if (sellMedicineItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, sellMedicineItems, ItemType.Medicine, true);
                rowX += 24;
            }

            if (sellCraftingItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, sellCraftingItems, ItemType.Crafting, true);
                rowX += 24;
            }

            if (sellEnchantingItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, sellEnchantingItems, ItemType.Enchanting, true);
                rowX += 24;
            }

            if (sellRelicItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, sellRelicItems, ItemType.Relic, true);
                rowX += 24;
            }

            if (sellTreasureItems.Count > 0)
            {
                CreateItemCategory(itemTextOffset + rowX, itemRowY, z, rowX, rowY, sellTreasureItems, ItemType.Treasure, true);
                rowX += 24;
            }

            #endregion

            // The column header row sits at y 41, and the header x offsets line up with the
            // columns set by the widths in CreateItemCategory.
            y += windowHeaderHeight - 4;
            _itemCategoryLabel = new TextBlock(x + 8, y, z + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            _stockLabel = new TextBlock(x + 123, y, z + 2, "Stock", GameFont.GetColor(SystemColor.ColorDefault));
            _heldLabel = new TextBlock(x + 165, y, z + 2, "Held", GameFont.GetColor(SystemColor.ColorDefault));
            _priceLabel = new TextBlock(x + 197, y, z + 2, "Price", GameFont.GetColor(SystemColor.ColorDefault));

            // Divider Line
            y += 8;
            _dividerBar = new DividerLine(x + 8, y, z + 5, mainOptionWindowWidth - 16 - 7);

            // Description Window
            _itemInfoWindow = new ItemInfoWindow(x - 2, 15 + mainOptionWindowHeight, z + 8, mainOptionWindowWidth + 1);

            // Description Window Background
            _itemInfoWindowBackground = new Window(string.Empty, windowZ - 3, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled);
            _itemInfoWindowBackground.ShowFrameAndBackground = true;
            // Background frame drawn behind the ItemInfoWindow, at the same position with a height
            // of 66.
            _itemInfoWindowBackground.UpdatePositionAndBounds(x, 15 + mainOptionWindowHeight, mainOptionWindowWidth, 66);

            CreateConfirmationModal();

            // Selecting mode is entered before the cursor is made, and the first
            // UpdateMainOptionSelection then places the cursor and hides or shows the lists for
            // Buy.
            _selectingMode = true;
            _purchaseButtonTooltip.Visible = false;
            _sellButtonTooltip.Visible = false;
            _mainOptionBuy.SetColor(GameFont.GetColor(SystemColor.Highlight));
            Color initialCursorColor = new Color(1, 1, 1, MAIN_OPTION_CURSOR_MIN_OPACITY);
            // Created at sorting order 32600, above the darken layer, so the pulsing box stays
            // visible. The y of 0 is replaced by UpdateMainOptionSelection.
            _mainOptionCursor = TransitionManager.CreateAlphaWindow(
                2,
                0,
                bottomWindowWidth - 2,
                optionSpacing - 15,
                initialCursorColor,
                32600);
            // The adjuster starts at the minimum opacity with no fade running, so the first Update
            // starts a fade toward the maximum.
            _mainOptionCursorColorAdjuster = new ColorAdjuster();
            _mainOptionCursorColorAdjuster.SetColor(initialCursorColor, 0f);
            UpdateMainOptionSelection();
        }

        /// <summary>
        /// Adds one tab and one hidden OptionListWindow to the buy or sell collections. A null
        /// itemType means the "All Items" category. Rows show vendor stock, player-held count and
        /// unit price, in the order of the Stock, Held and Price headers.
        /// </summary>
        private void CreateItemCategory(int x, int y, int z, int tabX, int tabY, List<ShopListItemViewModel> items, ItemType? itemType, bool isSellMode)
        {
            string resourceString = string.Empty;
            // Each item type maps to an icon resource name; null and any unlisted type fall back
            // to the all-items icon.
            switch (itemType)
            {
                case ItemType.Medicine:
                    resourceString = "ShopCategory_Potions";
                    break;
                case ItemType.Crafting:
                    resourceString = "ShopCategory_Crafting";
                    break;
                case ItemType.Enchanting:
                    resourceString = "ShopCategory_Enchanting";
                    break;
                case ItemType.Quest:
                    resourceString = "ShopCategory_Misc";
                    break;
                case ItemType.Relic:
                    resourceString = "ShopCategory_Relics";
                    break;
                case ItemType.Recipe:
                    resourceString = "ShopCategory_Recipes";
                    break;
                case ItemType.Treasure:
                    resourceString = "ShopCategory_Treasure";
                    break;
                default:
                    resourceString = "ShopCategory_AllItems";
                    break;
            }

            Texture2D iconTexture = ResourceUtility.LoadTexture("Icons", resourceString);

            if (isSellMode)
            {
                // Tabs are placed z − 4, one layer below the list text.
                _sellItemTabs.Add(new Tab(tabX, tabY, z - 4, itemType.HasValue ? itemType.Value.GetDescription() : "All Items", iconTexture, MenuTabStyle.Shop));
            }
            else
            {
                _buyItemTabs.Add(new Tab(tabX, tabY, z - 4, itemType.HasValue ? itemType.Value.GetDescription() : "All Items", iconTexture, MenuTabStyle.Shop));
            }

            int stockColumnWidth = 140;
            int priceColumnWidth = 35;
            Texture2D itemIconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");

            var itemOptions = items
                .Select(i =>
                {
                    bool alreadyKnowsRecipe = ItemIsRecipeAndPlayerAlreadyHasIt(i.Item.Id);
                    // Whatever its name, this string holds the unit price column: "-" for a known
                    // recipe or an item worth nothing when sold, SellValue in sell mode, otherwise
                    // the truncated buy price (for example 25 × 1.5 = 37.5 gives "37").
                    string stock = alreadyKnowsRecipe ? "-" : isSellMode && i.Item.SellValue == 0 ? "-" : isSellMode && i.Item.SellValue > 0 ? i.Item.SellValue.ToString() : ((int)(i.Item.BuyValue * _inventory.PriceMultiplier)).ToString();
                    // This is the vendor stock column: empty in sell mode, "--" for unlimited
                    // stock, otherwise the remaining quantity.
                    string held = isSellMode ? string.Empty : i.ShopItem.UnlimitedQuantity ? "--" : i.ShopItem.Quantity.ToString();

                    // Known recipes use a descriptor color; other rows are normal when the action
                    // is possible now and disabled otherwise. The same rule sets the highlight
                    // color two lines down.
                    SystemColor stockColor = alreadyKnowsRecipe ? SystemColor.ColorDescriptor : isSellMode && CanSellItem(i) || !isSellMode && CanBuyItem(i) ? SystemColor.ColorDefault : SystemColor.DisabledButtonText;
                    // Despite its name, this holds how many of the item the player owns, shown in
                    // the Held column.
                    string price = alreadyKnowsRecipe ? "-" : MainData.PlayerData.TotalOfItem(i.Item.Id).ToString();

                    SystemColor priceColor = alreadyKnowsRecipe ? SystemColor.DescriptionText : isSellMode && CanSellItem(i) || !isSellMode && CanBuyItem(i) ? SystemColor.Highlight : SystemColor.DescriptionText;

                    // Icons are cut from the shared ItemIcons sheet using the item's SpriteRect at
                    // 16 pixels per unit.
                    return new UsableOption<ShopListItemViewModel>(i, stockColor, i.Item.Name, Sprite.Create(itemIconTexture, i.Item.SpriteRect, Vector2.zero, 16), held, stockColumnWidth, price, priceColumnWidth, stock, priceColumnWidth)
                    {
                        HighlightedColor = priceColor
                    };
                })
                .ToList();

            // With y = 57 the height comes to 240 − 57 − 66 − 15 − 1 = 101 pixels, which ends the
            // list above the 66-pixel info window. The window z is given relative to the 32501
            // base, so z = 32501 becomes 0.
            var itemList = new OptionListWindow<ShopListItemViewModel>(string.Empty, 1, x, y, 240, 240 - y - 66 - 15 - 1, z - 32501, 13, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
            itemList.SetOptions(itemOptions);

            if (isSellMode)
            {
                _sellItemLists.Add(itemList);
            }
            else
            {
                _buyItemLists.Add(itemList);
            }

            // Lists start hidden, and UpdateDisplayedList shows only SelectedList.
            itemList.Visible = false;
        }

        /// <summary>
        /// Builds the buyback tab and list from the current _localBuybackList and clears the
        /// outdated flag. Callers dispose the old tab and list first, as ToggleBuySellDisplays
        /// does.
        /// </summary>
        private void CreateBuybackUI()
        {
            _buybackListOutdated = false;
            Texture2D iconTexture = ResourceUtility.LoadTexture("Icons", "ShopCategory_AllItems");

            _buybackItemTab = new Tab(_buybackTabX, _buybackTabY, _buybackZ - 4, "All Items", iconTexture, MenuTabStyle.Shop);

            int stockColumnWidth = 140;
            int priceColumnWidth = 35;
            Texture2D itemIconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");

            // Null entries and ids missing from the database are skipped. Each row wraps the
            // buyback entry itself as ShopItem, so changing a row's quantity changes the local
            // list entry.
            var itemOptions = _localBuybackList
                .Select(i =>
                {
                    if (i == null)
                        return null;

                    var item = Database.Items.FirstOrDefault(db => db.Id == i.ItemId);

                    if (item == null)
                        return null;

                    var shopItem = new ShopListItemViewModel()
                    {
                        Item = item,
                        ShopItem = i
                    };

                    // Buyback affordability is checked against SellValue, the price the item was
                    // sold for.
                    bool usable = CanBuyItem(shopItem, true);

                    // Columns are the buyback quantity, the player-held count and the SellValue
                    // price.
                    return new UsableOption<ShopListItemViewModel>(shopItem, usable ? SystemColor.ColorDefault : SystemColor.DisabledButtonText, shopItem.Item.Name, Sprite.Create(itemIconTexture, shopItem.Item.SpriteRect, Vector2.zero, 16), i.Quantity.ToString(), stockColumnWidth, MainData.PlayerData.TotalOfItem(shopItem.Item.Id).ToString(), priceColumnWidth, shopItem.Item.SellValue.ToString(), priceColumnWidth)
                    {
                        HighlightedColor = usable ? SystemColor.Highlight : SystemColor.DescriptionText
                    };
                })
                .Where(i => i != null)
                .ToList();

            // The same height formula as the category lists, based on the saved _buybackY.
            _buybackItemList = new OptionListWindow<ShopListItemViewModel>(string.Empty, 1, _buybackX, _buybackY, 240, 240 - _buybackY - 66 - 15 - 1, _buybackZ - 32501, 13, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
            _buybackItemList.SetOptions(itemOptions);

            _buybackItemList.Visible = false;
        }

        /// <summary>
        /// Hands the local buyback list to the manager, but only if it has any entries, then
        /// removes the scene with 0.4 s timings.
        /// </summary>
        private void Close()
        {
            if (_localBuybackList.Count > 0)
            {
                _vendorInventoryManager.AddToBuybackList(_localBuybackList);
            }
            GameScene.RemoveCurrentScene(0.4f, 0.4f, null);
        }

        /// <summary>
        /// Builds the quantity modal centered on the 320×240 screen and leaves it hidden. Its
        /// labels read _confirmationQuantity and SelectedItem through lambdas, so UpdateValue must
        /// be called whenever either changes.
        /// </summary>
        private void CreateConfirmationModal()
        {
            int lineSpacing = 12;
            int size = 150;
            int height = 48;
            // 160 − 75 = 85 and 120 − 24 = 96 center the 150×48 box.
            int x = 160 - (size / 2);
            int y = 120 - (height / 2);
            int windowZ = 105;
            // z = 32606 puts the modal above everything else in the menu, and the alpha layer goes
            // 3 below it.
            int z = 32501 + windowZ;

            _confirmationConfirmTooltip = new ButtonTooltip(x, y + height + 2, z, GameButton.Action, "Confirm", false);

            // The Cancel tooltip is right-aligned inside the box: box width minus the text width,
            // minus 16 for the button icon and 6 for padding.
            _confirmationCancelTooltip = new ButtonTooltip(x + size - GameFont.MeasureStringWidth("Cancel", GameFontType.MenuText, true) - 16 - 6, y + height + 2, z, GameButton.Cancel, "Cancel", false);

            _confirmationWindow = new Window(string.Empty, windowZ - 1, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
            _confirmationWindow.UpdatePositionAndBounds(x, y, size, height);
            // Full opacity so that the list behind does not show through the modal.
            _confirmationWindow.BackgroundOpacity = 255;
            _confirmationWindow.ShowFrameAndBackground = true;

            x += 8;
            y += 8;

            _confirmationItemIcon = SpriteUtility.CreateSprite(x, y + 8, null, new Rect(0, 0, 16, 11), z, string.Empty, 1.0f);
            x += 16 + 4;

            _confirmationItemName = new TextBlock(x, y, z, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            y += lineSpacing + 2;
            x += 16 + 24;

            _confirmationQuantityLabel = new StatRow<ShopListItemViewModel, int>(x, y, "Quantity:", a => _confirmationQuantity, 0, 72, Assets.Scripts.UI.Controls.HorizontalAlignment.Left, Assets.Scripts.UI.Controls.HorizontalAlignment.Right, false, SystemColor.Highlight, windowZ + 1);
            y += lineSpacing;
            // The total uses the truncated buy price only in buy mode; sell and buyback both use
            // SellValue. This matches the gold that ConfirmPurchase moves.
            _confirmationTotal = new StatRow<ShopListItemViewModel, int>(x, y, "Total:", a => _confirmationQuantity * (IsBuyMode ? (int)(SelectedItem.Item.BuyValue * _inventory.PriceMultiplier) : SelectedItem.Item.SellValue), 0, 72, Assets.Scripts.UI.Controls.HorizontalAlignment.Left, Assets.Scripts.UI.Controls.HorizontalAlignment.Right, false, SystemColor.ColorDefault, windowZ + 1);

            _confirmationModalAlphaLayer = TransitionManager.CreateAlphaWindow(0, 0, 320, 240, new Color(0f, 0f, 0f, 0.85f));
            // Sorting order is set by hand so that the dimming sits just below the modal window
            // and text.
            _confirmationModalAlphaLayer.GetComponent<SpriteRenderer>().sortingOrder = z - 3;

            // Hides every modal part and clears _confirmationActive so Update starts in list
            // input.
            HideConfirmation();
        }

        #endregion Public Override Methods

        #region Public Override FrameUpdate Members

        public override GameSceneType GameSceneType
        {
            get { return GameSceneType.Shop; }
        }

        #endregion Public Override FrameUpdate Members

        #region Private Methods

        /// <summary>
        /// Applies the confirmed quantity. The selected row's ShopItem quantity drops, gold moves,
        /// items are added or removed, sales go into the local buyback list, and buybacks are added
        /// back into the first sell list. Then every list's columns and colors are refreshed and
        /// the modal closes.
        /// </summary>
        private void ConfirmPurchase()
        {
            // ShopItem is the vendor stock entry in buy mode, the held-count placeholder in sell
            // mode and the local buyback entry in buyback mode, so this one subtraction updates
            // the matching count for each mode.
            SelectedItem.ShopItem.Quantity -= _confirmationQuantity;
            // Sales and buybacks both change _localBuybackList, so the buyback list is rebuilt the
            // next time it is opened.
            _buybackListOutdated = IsSellMode || IsBuybackMode;

            if (IsSellMode)
            {
                MainData.PlayerData.Gold += _confirmationQuantity * SelectedItem.Item.SellValue;
                MainData.PlayerData.RemoveItem(SelectedItem.Item.Id, _confirmationQuantity);

                // Buyback entries hold at most 99 each. For example, selling 10 while an entry of
                // the same item holds 95 raises it to 99 and creates a new entry of 6.
                var tempQty = _confirmationQuantity;

                // If we have items not full stacked, go ahead and add to those first
                var localItem = _localBuybackList.FirstOrDefault(x => x.ItemId == SelectedItem.Item.Id && x.Quantity < 99);

                // Only the first entry of this item that is not full is topped up.
                if (localItem != null)
                {
                    var remainingCapacity = Mathf.Min(99 - localItem.Quantity, tempQty);
                    localItem.Quantity += remainingCapacity;
                    tempQty -= remainingCapacity;
                }

                // If we still have items to add, create a new localItem
                if (tempQty > 0)
                {
                    // The remainder becomes a new entry with a fresh BuybackId.
                    _localBuybackList.Add(
                        new VendorInventoryItem
                        {
                            BuybackId = Guid.NewGuid(),
                            ItemId = SelectedItem.Item.Id,
                            Quantity = tempQty,
                        });
                }
            }
            else
            {
                // Buying back costs SellValue per item; a normal purchase costs the truncated
                // BuyValue × PriceMultiplier.
                int cost = IsBuybackMode ? SelectedItem.Item.SellValue : (int)(SelectedItem.Item.BuyValue * _inventory.PriceMultiplier);
                MainData.PlayerData.Gold -= cost * _confirmationQuantity;
                MainData.PlayerData.AddItem(SelectedItem.Item.Id, _confirmationQuantity, true, false);
            }

            // After a buyback, the matching row in the sell "All" list, if there is one, gets its
            // held quantity raised so the sell side reflects the returned items.
            if (IsBuybackMode)
            {
                var item = _sellItemLists[0].Options.FirstOrDefault(x => x.Value != null && x.Value.Item.Id == SelectedItem.Item.Id);

                if (item != null)
                {
                    item.Value.ShopItem.Quantity += _confirmationQuantity;
                }
            }

            // Gold and held counts have changed, so the colors and columns of all rows may change
            // as well.
            UpdateAffordabilities();
            _goldLabel.UpdateValue(MainData.PlayerData);
            HideConfirmation();
        }

        /// <summary>
        /// Rewrites the stock, held and price columns and the normal and highlight colors of every
        /// row in every buy, sell and buyback list, using current gold and holdings.
        /// </summary>
        private void UpdateAffordabilities()
        {
            foreach (var opList in _buyItemLists)
            {
                for (int i = 0; i < opList.Options.Count; i++)
                {
                    var optionData = opList.Options[i].Value;
                    bool canAfford = CanBuyItem(optionData);
                    // The argument order here (stock, held count, price) matches the columns built
                    // in CreateItemCategory.
                    opList.SetOptionProperties(i, optionData.ShopItem.UnlimitedQuantity ? "--" : optionData.ShopItem.Quantity.ToString(), MainData.PlayerData.TotalOfItem(optionData.Item.Id).ToString(), ((int)(optionData.Item.BuyValue * _inventory.PriceMultiplier)).ToString(), canAfford ? SystemColor.ColorDefault : SystemColor.DisabledButtonText);
                    opList.SetOptionHighlightColor(i, canAfford ? SystemColor.Highlight : SystemColor.DescriptionText);
                }
            }

            foreach (var opList in _sellItemLists)
            {
                for (int i = 0; i < opList.Options.Count; i++)
                {
                    var optionData = opList.Options[i].Value;
                    bool canAfford = CanSellItem(optionData);
                    // Sell rows get an empty stock column, and their color depends only on whether
                    // the player still holds the item.
                    opList.SetOptionProperties(i, string.Empty, MainData.PlayerData.TotalOfItem(optionData.Item.Id).ToString(), optionData.Item.SellValue.ToString(), canAfford ? SystemColor.ColorDefault : SystemColor.DisabledButtonText);
                    opList.SetOptionHighlightColor(i, canAfford ? SystemColor.Highlight : SystemColor.DescriptionText);
                }
            }

            // Buyback rows use the remaining entry quantity as stock and SellValue as price.
            for (int i = 0; i < _buybackItemList.Options.Count; i++)
            {
                var optionData = _buybackItemList.Options[i].Value;
                bool canAfford = CanBuyItem(optionData, true);
                _buybackItemList.SetOptionProperties(i, optionData.ShopItem.Quantity.ToString(), MainData.PlayerData.TotalOfItem(optionData.Item.Id).ToString(), optionData.Item.SellValue.ToString(), canAfford ? SystemColor.ColorDefault : SystemColor.DisabledButtonText);
                _buybackItemList.SetOptionHighlightColor(i, canAfford ? SystemColor.Highlight : SystemColor.DescriptionText);
            }
        }

        /// <summary>
        /// Delegates the upgrade-stone check to PlayerData.
        /// </summary>
        private bool ItemIsUnneededUpgradeStone(int itemId)
        {
            return MainData.PlayerData.ItemIsUnneededUpgradeStone(itemId);
        }

        /// <summary>
        /// True for the four ids tied to the LearnedTier1–4Potions flags when that flag is set. It
        /// is also true for an id in 1175–1208 whose matching crafting recipe the player has.
        /// </summary>
        private bool ItemIsRecipeAndPlayerAlreadyHasIt(int itemId)
        {
            if ((itemId == 1171 && MainData.PlayerData.LearnedTier1Potions) ||
                (itemId == 1172 && MainData.PlayerData.LearnedTier2Potions) ||
                (itemId == 1173 && MainData.PlayerData.LearnedTier3Potions) ||
                (itemId == 1174 && MainData.PlayerData.LearnedTier4Potions))
            {
                return true;
            }

            // Ids in this range map to Enchantment values by subtracting 1174, so 1175 becomes
            // Enchantment 1 and 1208 becomes 34.
            if (itemId >= 1175 && itemId <= 1208)
            {
                Enchantment enchantment = (Enchantment)(itemId - 1174);
                CraftingRecipe recipe = Database.CraftingRecipes.FirstOrDefault(x => x.Enchantment == enchantment);

                if (recipe == null)
                {
                    return false;
                }

                // If the database has no recipe for that enchantment, the item is not treated as
                // known.
                return MainData.PlayerData.CraftingRecipes.Any(x => x == recipe.Id);
            }

            return false;
        }

        /// <summary>
        /// Buyable when all of these hold: the price (SellValue for buyback, the truncated
        /// multiplied BuyValue otherwise) is at most current gold; held plus equipped copies are
        /// under 99; there is stock or it is unlimited; and it isn't an already known recipe.
        /// </summary>
        private bool CanBuyItem(ShopListItemViewModel item, bool useSellValue = false)
        {
            return (useSellValue ? item.Item.SellValue : ((int)(item.Item.BuyValue * _inventory.PriceMultiplier))) <= MainData.PlayerData.Gold
                && MainData.PlayerData.TotalOfItem(item.ShopItem.ItemId) + MainData.PlayerData.TotalOfItemEquipped(item.ShopItem.ItemId) < 99
                && (item.ShopItem.UnlimitedQuantity || item.ShopItem.Quantity > 0)
                && !ItemIsRecipeAndPlayerAlreadyHasIt(item.Item.Id);
        }

        /// <summary>
        /// Sellable as long as at least one copy is held; equipped copies are not counted here.
        /// </summary>
        private bool CanSellItem(ShopListItemViewModel item)
        {
            return MainData.PlayerData.TotalOfItem(item.Item.Id) > 0;
        }

        /// <summary>
        /// Opens the modal for SelectedItem with quantity 1. The caller has already checked that
        /// SelectedItem is not null and is buyable or sellable.
        /// </summary>
        private void ShowConfirmation()
        {
            _confirmationQuantity = 1;
            _confirmationQuantityLabel.UpdateValue(SelectedItem);
            _confirmationTotal.UpdateValue(SelectedItem);
            _confirmationItemName.SetText(SelectedItem.Item.Name);
            var texture = ResourceUtility.LoadTexture("Icons", "ItemIcons");
            _confirmationItemIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, SelectedItem.Item.SpriteRect, Vector2.zero, 16);
            _confirmationActive = true;
            _confirmationWindow.Visible = true;
            _confirmationItemIcon.SetActive(true);
            _confirmationItemName.Visible = true;
            _confirmationQuantityLabel.Visible = true;
            _confirmationTotal.Visible = true;
            _confirmationConfirmTooltip.Visible = true;
            _confirmationCancelTooltip.Visible = true;
            _confirmationModalAlphaLayer.SetActive(true);
        }

        /// <summary>
        /// Hides every modal part and clears _confirmationActive so the next Update returns to list
        /// input.
        /// </summary>
        private void HideConfirmation()
        {
            _confirmationActive = false;
            _confirmationWindow.Visible = false;
            _confirmationItemIcon.SetActive(false);
            _confirmationItemName.Visible = false;
            _confirmationQuantityLabel.Visible = false;
            _confirmationTotal.Visible = false;
            _confirmationConfirmTooltip.Visible = false;
            _confirmationCancelTooltip.Visible = false;
            _confirmationModalAlphaLayer.SetActive(false);
        }

        /// <summary>
        /// Applies the current mode. It raises the chosen option's text above the darken layer,
        /// swaps the darken layers, hides all tabs and lists, shows the tabs for the mode and
        /// rebuilds buyback if outdated. It resets to the first category and then lets
        /// UpdateDisplayedList show the list.
        /// </summary>
        private void ToggleBuySellDisplays()
        {
            // 32599 sits above the darken layer at 32596 and 32506 below it, so only the active
            // option stays bright while browsing.
            _mainOptionBuy.Z = !_selectingMode && _mainOptionIndex == 0 ? 32599 : 32506;
            _mainOptionSell.Z = !_selectingMode && _mainOptionIndex == 1 ? 32599 : 32506;
            _mainOptionBuyback.Z = !_selectingMode && _mainOptionIndex == 2 ? 32599 : 32506;

            // The side not in use is dimmed: the options while browsing, the lists while
            // selecting.
            _darkenLayerMainOptions.SetActive(!_selectingMode);
            _darkenLayerItemLists.SetActive(_selectingMode);

            _buyItemTabs.ForEach(x => x.Visible = false);
            _buyItemLists.ForEach(x => x.Visible = false);

            _sellItemTabs.ForEach(x => x.Visible = false);
            _sellItemLists.ForEach(x => x.Visible = false);

            _buybackItemList.Visible = false;
            _buybackItemTab.Visible = false;
            _purchaseButtonTooltip.Visible = false;
            _sellButtonTooltip.Visible = false;

            // Every mode change, including a return to selecting mode, starts again at the first
            // category.
            _itemListIndex = 0;

            if (IsSellMode)
            {
                _sellItemTabs.ForEach(x => x.Visible = true);
            }
            else if (IsBuybackMode)
            {
                // Disposes the stale tab and list before CreateBuybackUI replaces the fields;
                // without this the old objects would be left alive.
                if (_buybackListOutdated)
                {
                    _buybackItemTab.Dispose();
                    _buybackItemList.Dispose();

                    CreateBuybackUI();
                }

                _buybackItemTab.Visible = true;
            }
            else
            {
                _buyItemTabs.ForEach(x => x.Visible = true);
            }

            // The Action tooltip reads "Sell Item" in sell mode and "Purchase Item" in buy and
            // buyback mode, and neither shows while selecting.
            _purchaseButtonTooltip.Visible = !_selectingMode && !IsSellMode;
            _sellButtonTooltip.Visible = !_selectingMode && IsSellMode;
            _stockLabel.Visible = !IsSellMode;

            UpdateDisplayedList();
        }

        /// <summary>
        /// Shows only SelectedList, resets its cursor to the top, highlights the matching tab and
        /// sets the category label. The list takes input only when not in selecting mode, and the
        /// info window is then refreshed.
        /// </summary>
        private void UpdateDisplayedList()
        {
            // In selecting mode every list is inactive, so the list behind the darken layer shows
            // no cursor and UpdateSelectedItem clears the info window.
            if (_selectingMode)
            {
                _buyItemLists.ForEach(x => x.Active = false);
                _sellItemLists.ForEach(x => x.Active = false);
                _buybackItemList.Active = false;
            }

            if (IsSellMode)
            {
                _sellItemLists.ForEach(x => x.Visible = false);
                _sellItemTabs.ForEach(x => x.Highlighted = false);
            }
            else if (!IsBuybackMode)
            {
                _buyItemLists.ForEach(x => x.Visible = false);
                _buyItemTabs.ForEach(x => x.Highlighted = false);
            }

            // ResetIndex runs on every category or mode change, so the cursor never carries over
            // between lists.
            SelectedList.Visible = true;
            SelectedList.ResetIndex();

            if (!_selectingMode)
            {
                SelectedList.Active = true;
            }

            if (IsSellMode)
            {
                _sellItemTabs[_itemListIndex].Highlighted = true;
                _itemCategoryLabel.SetText(_sellItemTabs[_itemListIndex].Value);
            }
            else if (IsBuybackMode)
            {
                _buybackItemList.Visible = true;
                _buybackItemTab.Highlighted = true;
            }
            else
            {
                _buyItemTabs[_itemListIndex].Highlighted = true;
                _itemCategoryLabel.SetText(_buyItemTabs[_itemListIndex].Value);
            }

            UpdateSelectedItem();
        }

        /// <summary>
        /// The info window shows the selected item's shop description only while the list is active
        /// and has a selection; otherwise it is cleared with null.
        /// </summary>
        private void UpdateSelectedItem()
        {
            var equippableItem = !SelectedList.Active || SelectedList.SelectedValue == null ? null : SelectedList.SelectedValue.Item;
            _itemInfoWindow.SetItem(equippableItem, equippableItem == null ? null : equippableItem.ShopMenuDescriptionLines);
        }

        /// <summary>
        /// Input while choosing a main option. It pulses the cursor, enters list browsing on
        /// Action, closes the shop on Cancel and moves between the three options on Up/Down without
        /// wrapping.
        /// </summary>
        private void UpdateMainOptionInput()
        {
            // Animates the selection box while a main option is being chosen
            if (_selectingMode)
            {
                // The adjuster is advanced every frame, and its current color is copied to the
                // cursor sprite below.
                _mainOptionCursorColorAdjuster.Update();

                if (!_mainOptionCursorColorAdjuster.IsChangingColor)
                {
                    // When a fade finishes, the next target is the other bound: the minimum leads
                    // to 0.2, anything else leads to 0.05.
                    float nextOpacity = _mainOptionCursorColorAdjuster.CurrentColor.a == MAIN_OPTION_CURSOR_MIN_OPACITY ? MAIN_OPTION_CURSOR_MAX_OPACITY : MAIN_OPTION_CURSOR_MIN_OPACITY;
                    _mainOptionCursorColorAdjuster.SetColor(new Color(1f, 1f, 1f, nextOpacity), MAIN_OPTION_CURSOR_FADE_DURATION);
                }

                _mainOptionCursor.GetComponent<SpriteRenderer>().color = _mainOptionCursorColorAdjuster.CurrentColor;
            }

            // Leaving selecting mode before ToggleBuySellDisplays lets it raise the chosen option,
            // swap the darken layers and activate the list.
            if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                _selectingMode = false;
                SoundEffects.PlayDecision();
                ToggleBuySellDisplays();
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                SoundEffects.PlayCancel();
                Close();
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
            {
                // Up stops at Buy (index 0) and Down stops at Buyback (index 2); there is no sound
                // at either end.
                if (_mainOptionIndex > 0)
                {
                    SoundEffects.PlayCursor();
                    _mainOptionIndex--;
                    UpdateMainOptionSelection();
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
            {
                if (_mainOptionIndex < 2)
                {
                    SoundEffects.PlayCursor();
                    _mainOptionIndex++;
                    UpdateMainOptionSelection();
                }
            }
        }

        /// <summary>
        /// Recolors the three options, moves the cursor to the option at _mainOptionIndex and
        /// previews that mode's tabs and list behind the darken layer.
        /// </summary>
        private void UpdateMainOptionSelection()
        {
            _mainOptionBuy.SetColor(GameFont.GetColor(_mainOptionIndex == 0 ? SystemColor.Highlight : SystemColor.ColorDefault));
            _mainOptionSell.SetColor(GameFont.GetColor(_mainOptionIndex == 1 ? SystemColor.Highlight : SystemColor.ColorDefault));
            _mainOptionBuyback.SetColor(GameFont.GetColor(_mainOptionIndex == 2 ? SystemColor.Highlight : SystemColor.ColorDefault));
            // The pixel y of the option band, 50 × (index + 1) + 13, is scaled by −1/16, matching
            // the 16 pixels per unit used for sprites here, and offset by 15. For example, index 0
            // gives 63 × −0.0625 + 15 = 11.0625.
            _mainOptionCursor.transform.position = new Vector3(_mainOptionCursor.transform.position.x, (50 * (_mainOptionIndex + 1) + 15 - 2) * -0.0625f + 15 /* position of window on screen */);
            ToggleBuySellDisplays();
        }

        #endregion Private Methods

        #region Frame Update

        /// <summary>
        /// Per frame, only one input handler runs: main option selection, then the confirmation
        /// modal, then list browsing. Each earlier branch returns before the later ones.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (_selectingMode)
            {
                UpdateMainOptionInput();
                return;
            }

            // While the modal is open, Action confirms, Cancel closes, Up/Down change the quantity
            // by 1 and Left/Right by 10.
            if (_confirmationActive)
            {
                int direction = 0;

                if (GameInput.Instance.IsTriggered(GameButton.Action))
                {
                    AudioInterface.PlaySound("Coins", 100, 100, 50);
                    ConfirmPurchase();
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
                {
                    SoundEffects.PlayCancel();
                    HideConfirmation();
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
                {
                    // Up/Down adds or removes one, and Left/Right below subtracts or adds ten.
                    direction = 1;
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
                {
                    direction = -1;
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left))
                {
                    direction = -10;
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right))
                {
                    direction = 10;
                }

                if (direction != 0)
                {
                    // The unit price used for the gold limit: truncated buy price in buy mode,
                    // SellValue otherwise.
                    int goldAtomSize = IsBuyMode ? (int)(SelectedItem.Item.BuyValue * _inventory.PriceMultiplier) : SelectedItem.Item.SellValue;
                    // Held plus equipped copies, used to keep the total after purchase at 99 or
                    // less.
                    int maxByInventoryQuantity = MainData.PlayerData.TotalOfItem(SelectedItem.Item.Id) + MainData.PlayerData.TotalOfItemEquipped(SelectedItem.Item.Id);

                    // The vendor's stock of this item, from the first matching inventory entry;
                    // FirstOrDefault gives 0 when there is none.
                    int playerSellQuantity = _inventory.Items.
                        Where(x => x.ItemId == SelectedItem.Item.Id).
                        Select(x => x.Quantity).
                        FirstOrDefault();

                    // Quantity of the local buyback entry that is the selected row's ShopItem, or
                    // 0 if no entry matches.
                    int playerBuybackQuantity = _localBuybackList.
                        Where(x => x == SelectedItem.ShopItem).
                        Select(x => x.Quantity).
                        FirstOrDefault();

                    // Unlimited stock gives int.MaxValue, which leaves the wallet and the 99 cap
                    // to decide the maximum.
                    int maxByStockQuantity = IsBuybackMode ? playerBuybackQuantity : SelectedItem.ShopItem.UnlimitedQuantity ? int.MaxValue : playerSellQuantity;
                    // For example, with 250 gold, a price of 30 and 95 copies held or equipped,
                    // this gives min(4, 8) = 4. Max(1, …) avoids dividing by zero for free items.
                    int maxByWallet = Math.Min(99 - maxByInventoryQuantity, MainData.PlayerData.Gold / Mathf.Max(1, goldAtomSize));
                    int maxQuantity = Math.Min(maxByStockQuantity, maxByWallet);
                    int minQuantity = MainData.PlayerData.TotalOfItem(SelectedItem.Item.Id);
                    // In sell mode the upper bound is simply the held count, because this value is
                    // the number of unequipped copies the player holds, not a minimum. For
                    // example, holding 12 allows 1–12.
                    int maxSellQuantity = IsSellMode ? minQuantity : maxQuantity;
                    int initialQuantity = _confirmationQuantity;

                    if (direction > 0)
                    {
                        // A fresh Up/Right press at the maximum wraps to 1, but a held repeat
                        // stops there. For example, with a maximum of 7 and a quantity of 7, one
                        // Right press gives 1.
                        if (!GameInput.Instance.IsRepeated(GameButton.Up) && !GameInput.Instance.IsRepeated(GameButton.Right) && _confirmationQuantity != 1 && _confirmationQuantity == maxSellQuantity)
                        {
                            _confirmationQuantity = 1;
                        }
                        else if (_confirmationQuantity < maxSellQuantity)
                        {
                            // Steps of 10 are clamped to the maximum, so 5 + 10 with a maximum of
                            // 12 gives 12.
                            _confirmationQuantity = Mathf.Min(maxSellQuantity, _confirmationQuantity + direction);
                        }
                    }
                    else
                    {
                        // A fresh Down/Left press at 1 wraps to the maximum when that is above 1;
                        // a held repeat stays at 1.
                        if (!GameInput.Instance.IsRepeated(GameButton.Down) && !GameInput.Instance.IsRepeated(GameButton.Left) && _confirmationQuantity == 1 && maxSellQuantity > 1)
                        {
                            _confirmationQuantity = maxSellQuantity;
                        }
                        else if (_confirmationQuantity > 1)
                        {
                            // Steps down are clamped at 1, so the quantity never drops to 0 or
                            // below.
                            _confirmationQuantity = Mathf.Max(1, _confirmationQuantity + direction);
                        }
                    }

                    // Sound and label refreshes happen only when the value really changed, so
                    // pressing against a limit stays silent.
                    if (_confirmationQuantity != initialQuantity)
                    {
                        SoundEffects.PlayCursor();
                        _confirmationQuantityLabel.UpdateValue(SelectedItem);
                        _confirmationTotal.UpdateValue(SelectedItem);
                    }
                }

                return;
            }

            // The selection before the list's own Update is remembered so that the info window is
            // redrawn only when the cursor moves to another item.
            var initialItem = SelectedItem;
            SelectedList.Update();

            if (SelectedItem != initialItem)
            {
                UpdateSelectedItem();
            }

            // Buyback has a single list, so category switching is skipped there.
            if (!IsBuybackMode)
            {
                if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left) || GameInput.Instance.IsTriggered(GameButton.PageLeft) || GameInput.Instance.IsRepeated(GameButton.PageLeft))
                {
                    if (_itemListIndex > 0)
                    {
                        _itemListIndex--;
                        SoundEffects.PlayCursor();
                        UpdateDisplayedList();
                    }
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right) || GameInput.Instance.IsTriggered(GameButton.PageRight) || GameInput.Instance.IsRepeated(GameButton.PageRight))
                {
                    // The upper bound is the list count for the current mode, and _itemListIndex
                    // never passes the last category.
                    if (_itemListIndex < (IsSellMode ? _sellItemLists.Count : _buyItemLists.Count) - 1)
                    {
                        _itemListIndex++;
                        SoundEffects.PlayCursor();
                        UpdateDisplayedList();
                    }
                }
            }

            if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                // SelectedItem is null when the category is empty. Buyback rows are checked with
                // the SellValue price, like the costs charged in ConfirmPurchase.
                if (SelectedItem != null && ((IsSellMode && CanSellItem(SelectedItem)) || (!IsSellMode && CanBuyItem(SelectedItem, IsBuybackMode))))
                {
                    SoundEffects.PlayDecision();
                    ShowConfirmation();
                }
                else
                {
                    SoundEffects.PlayBuzzer();
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                SoundEffects.PlayCancel();
                // Cancel returns to the main options; ToggleBuySellDisplays then deactivates the
                // list and swaps the darken layers back.
                _selectingMode = true;
                ToggleBuySellDisplays();
            }
        }

        #endregion Frame Update

        #region Cleanup

        /// <summary>
        /// Releases everything Start created: raw GameObjects go through Object.Destroy, and
        /// controls and windows are disposed. The buyback tab and list are disposed from their
        /// current fields, which CreateBuybackUI may have replaced.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            UnityEngine.Object.Destroy(_confirmationModalAlphaLayer);
            UnityEngine.Object.Destroy(_confirmationItemIcon);
            _dividerBar.Dispose();
            UnityEngine.Object.Destroy(_playerCoinsIcon);
            UnityEngine.Object.Destroy(_darkenLayerMainOptions);
            UnityEngine.Object.Destroy(_darkenLayerItemLists);
            UnityEngine.Object.Destroy(_mainOptionCursor);
            _purchaseButtonTooltip.Dispose();
            _sellButtonTooltip.Dispose();
            _buttonTooltips.ForEach(x => x.Dispose());
            _buyItemTabs.ForEach(x => x.Dispose());
            _sellItemTabs.ForEach(x => x.Dispose());
            _buybackItemTab.Dispose();
            _buyItemLists.ForEach(x => x.Dispose());
            _sellItemLists.ForEach(x => x.Dispose());
            _buybackItemList.Dispose();
            _confirmationCancelTooltip.Dispose();
            _confirmationConfirmTooltip.Dispose();
            _confirmationTotal.Dispose();
            _confirmationQuantityLabel.Dispose();
            _confirmationItemName.Dispose();
            _confirmationWindow.Dispose();
            _listWindow.Dispose();
            _goldWindow.Dispose();
            _goldLabel.Dispose();
            _priceLabel.Dispose();
            _stockLabel.Dispose();
            _heldLabel.Dispose();
            _itemCategoryLabel.Dispose();
            _itemInfoWindowBackground.Dispose();
            _itemInfoWindow.Dispose();
            _mainOptionBuy.Dispose();
            _mainOptionSell.Dispose();
            _mainOptionBuyback.Dispose();
            _mainOptionWindow.Dispose();
        }

        #endregion Cleanup
    }
}
