/*
 * Builds and runs an in-game crafting screen made of a row of category tabs, each backed by a
 * recipe list. The first list is always potions, followed by one gear-upgrade list for each party
 * member of the Archer, Warrior, Bard or Mage class. Start lays out every widget once, and records
 * in _classIndexes which list index belongs to which class. Update then sends each frame's input
 * to the topmost layer: the crafted-item modal, then the hold-to-craft confirmation, then the
 * lists, the enchanting sub-list and the materials modal. UpdateSelectedRecipe redraws the info
 * panel and the component tree from GetRecipeViewModel. DoneCraftingItem uses that same view model
 * to consume materials before it grants the item or enchantment and refreshes the lists.
 */
using System.Collections.Generic;
using System.Linq;
using static UnityEngine.Object;
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Items;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.Crafting;
using Assets.Scripts.UI.ViewModels.Crafting;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.Crafting;
using Assets.Scripts.UI.Windows.Items;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.UI.Menus
{
	/// <summary>
	/// Start must run before Update or Dispose, because it creates every widget field. Row indexes
	/// in a gear list carry meaning throughout: rows 0 to 4 are the Weapon, Offhand, Helm, Armor
	/// and Accessory slots, and rows 5 to 8 are accessory enchantment slots of tier 1 to 4.
	/// </summary>
	public class CraftingMenu : MenuScene
	{
		/// <summary>
		/// Passed to the crafting progress bar in CreateRecipeConfirmationModal. The bar's
		/// Completed flag is what makes Update call DoneCraftingItem.
		/// </summary>
		private const float CRAFTING_DURATION = 1.6f;
		private const float POST_CRAFTING_DELAY = 0.1f;

		/// <summary>
		/// Mirrors whether the progress bar was charging on the previous check. Update compares it
		/// with the bar's Charging flag to decide when to call BeginCraftingItem or
		/// StopCraftingItem.
		/// </summary>
		private bool _craftingInProgress;
		private Window _listBackground;
		private Window _itemInfoBackground;
		private Window _recipeWindowBackground;

		/// <summary>
		/// Active only on a gear tab whose list has more than five rows, that is, when enchantment
		/// rows follow the five slot rows.
		/// </summary>
		private GameObject _enchantLinkBar;

		/// <summary>
		/// One plus-icon sprite per class tab. Each is placed at the tab position before that tab
		/// is created, and only ToggleGreenPlusIcons turns one on.
		/// </summary>
		private GameObject _hasUpgradesIconLita;
		private GameObject _hasUpgradesIconAdrian;
		private GameObject _hasUpgradesIconSeri;
		private GameObject _hasUpgradesIconDoren;

		/// <summary>
		/// _recipeLists and _recipeTabs are parallel: index i of each refers to the same category.
		/// ShowRecipeList relies on this when it highlights a tab and copies its Value into the
		/// header label.
		/// </summary>
		private List<OptionListWindow<CraftingRecipe>> _recipeLists;
		private List<Tab> _recipeTabs;
		private TextBlock _recipeListHeaderLabel;
		private GameObject _recipeHeaderDivider;
		/// <summary>
		/// Four tier badges stacked at the same spot. UpdateSelectedRecipe shows at most one,
		/// picked by the recipe's Tier from 1 to 4.
		/// </summary>
		private List<GameObject> _romanNumerals;

		/// <summary>
		/// Index into both _recipeLists and _recipeTabs. Index 0 is the potion list, and
		/// ActorForRecipeList is only valid for 1 and up.
		/// </summary>
		private int _currentRecipeListIndex;
		private CraftingMatsModal _craftingMatsModal;
		/// <summary>
		/// While true, list and enchanting navigation stop, and the materials modal receives Update
		/// each frame.
		/// </summary>
		private bool _showingMatsWindow;
		private CraftingUpgradePreviewWindow _itemInfoWindow;

		private ItemInfoWindow _craftingResultModal;
		private ButtonTooltip _craftingResultModalButtonTooltip;
		private Window _craftingResultModalBackground;

		/// <summary>
		/// While true, the enchanting list replaces the gear list and tabs, and the selected recipe
		/// is read from _enchantingListWindow instead of a recipe list.
		/// </summary>
		private bool _isEnchantingMode;
		private EnchantingListWindow _enchantingListWindow;
		private EnchantingPreviewWindow _enchantingInfoWindow;

		private GameObject _recipeProductDisplay;
		private GameObject _recipeProductDisplayBackground;
		/// <summary>
		/// Disposed and rebuilt on every UpdateSelectedRecipe call, so it only ever holds the tree
		/// for the current selection.
		/// </summary>
		private List<RecipeTreeComponentDisplay> _recipeTreeComponentDisplays;

		private TextBlock _itemCannotBeUpgradedMessage;

		private TextBlock _confirmationWindowMessage;
		private GameObject _confirmationWindowIconBackground;
		private GameObject _confirmationWindowIcon;
		/// <summary>
		/// Reads _confirmationQuantity through its lambda only when UpdateValue(this) is called, so
		/// it must be refreshed after each quantity change.
		/// </summary>
		private StatRow<CraftingMenu, int> _confirmationQuantityLabel;

		private ButtonTooltip _cancelConfirmationModalTooltip;
		private ButtonTooltip _okConfirmationModalTooltip;
		private Window _confirmationWindow;
		private GameObject _confirmationBackgroundAlpha;

		/// <summary>
		/// True while the confirmation modal is open. Update then handles only the progress bar,
		/// quantity and Cancel input.
		/// </summary>
		private bool _awaitingConfirmation;
		/// <summary>
		/// Kept between 1 and the number of crafts the materials allow. It is reset to 1 each time
		/// the confirmation opens and only changes for potion recipes.
		/// </summary>
		private int _confirmationQuantity;
		/// <summary>
		/// Set only when the confirmed recipe produces a Medicine item. It enables quantity
		/// editing, and DoneCraftingItem multiplies material removal by the quantity.
		/// </summary>
		private CraftingRecipe _confirmingPotionRecipe;
		private List<ButtonTooltip> _buttonTooltips;

		/// <summary>
		/// Live crafting notifications. Each has a ScreenPosition row that AddNotification checks
		/// to find the lowest free row.
		/// </summary>
		private List<Notification> _craftingResultNotifications;

		private TextBlock _craftingInProgressHeader;
		private InteractiveProgressBar _craftingProgressBar;

		/// <summary>
		/// Maps a gear list's index to its owner's class. Index 0 has no key, so ActorForRecipeList
		/// must only get indexes of 1 or more.
		/// </summary>
		private Dictionary<int, CharacterBaseClass> _classIndexes;

		#region Start

		public override void Start()
		{
			base.Start();

			// Everything below assumes the scene started; when CanStart is false no widget is
			// created.
			if (!CanStart)
				return;

			// Gives every equipped piece of every party member at least one inventory entry. Later
			// code finds equipped gear in MainData.PlayerData.Items, such as the accessory check
			// in GetListItemsForGear and the removal of the replaced piece in DoneCraftingItem.
			foreach (var player in MainData.PlayerData.Party)
			{
				if (player == null) continue;
				if (player.Weapon != null && !MainData.PlayerData.Items.Any(i => i.ItemId == player.Weapon.Id))
				{
					MainData.PlayerData.AddItem(player.Weapon.Id, 1, true, false);
				}
				if (player.Shield != null && !MainData.PlayerData.Items.Any(i => i.ItemId == player.Shield.Id))
				{
					MainData.PlayerData.AddItem(player.Shield.Id, 1, true, false);
				}
				if (player.Helmet != null && !MainData.PlayerData.Items.Any(i => i.ItemId == player.Helmet.Id))
				{
					MainData.PlayerData.AddItem(player.Helmet.Id, 1, true, false);
				}
				if (player.Armor != null && !MainData.PlayerData.Items.Any(i => i.ItemId == player.Armor.Id))
				{
					MainData.PlayerData.AddItem(player.Armor.Id, 1, true, false);
				}
				if (player.Accessory != null && !MainData.PlayerData.Items.Any(i => i.ItemId == player.Accessory.Id))
				{
					MainData.PlayerData.AddItem(player.Accessory.Id, 1, true, false);
				}
			}

			_craftingResultNotifications = new List<Notification>();

			// Turns the player's known recipe ids into database recipes, dropping ids that match
			// no recipe.
			var recipes = MainData.PlayerData.CraftingRecipes.Select(r => Models.Database.CraftingRecipes.FirstOrDefault(cr => cr.Id == r)).Where(r => r != null).ToList();

			// Layout works in a 320-wide space. The list column is INFO_LIST_WIDTH wide, and the
			// description and component panels fill the remaining 212.
			const int LIST_HEIGHT = 210;
			const int LIST_WIDTH = 320;

			int tabX = 1;
			int X = 0;
			int y = 15;

			int windowZ = 3;
			// Two depth scales are in use here. Window and OptionListWindow take small layer
			// numbers, while sprites and text take absolute sorting orders offset by 32501; this z
			// is 32504, and CreateRecipeList subtracts 32501 to convert back.
			int z = 32501 + windowZ;
			const int PADDING_Y = 11;

			const int INFO_LIST_WIDTH = 108;

			const int INFO_LIST_HEIGHT = 69;

			_buttonTooltips = new List<ButtonTooltip>();

			// These labels match Update, where Left or Right (and PageLeft or PageRight) move
			// between category tabs.
			_buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Top, z, GameButton.Left, "Previous Category"));
			_buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Top, z, GameButton.Right, "Next Category"));

			var recipeTooltip = new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, z, GameButton.Action, "Craft Item");
			_buttonTooltips.Add(recipeTooltip);
			// Placed at x 0 on the same row as the Craft Item tooltip, reusing its computed Y.
			_buttonTooltips.Add(new ButtonTooltip(0, recipeTooltip.Y, z, GameButton.MoreInfo, "View Your Materials", false));


			_recipeTabs = new List<Tab>();
			_recipeLists = new List<OptionListWindow<CraftingRecipe>>();
			_listBackground = new Window("Recipe List", windowZ - 1, WindowCorner.Bejeweled, WindowCorner.Plain, WindowCorner.Bejeweled, WindowCorner.Plain);
			_listBackground.UpdatePositionAndBounds(X, y, INFO_LIST_WIDTH, LIST_HEIGHT);
			_listBackground.ShowFrameAndBackground = true;

			// The tabs and plus icons share the row at the original y; the header label sits 29
			// below it and the divider one padding step lower.
			int tabY = y;
			y += 29;

			_recipeListHeaderLabel = new TextBlock(X + 8, y, z + 6, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader);
			y += PADDING_Y;

			_recipeHeaderDivider = SpriteUtility.CreateSprite(X + 8 - 1, y, z + 6, ResourceUtility.LoadTexture("Menus", "CraftingMenu_DividerBar"), null);

			y += PADDING_Y;


			// The Potions tab is always first. Each tab's width is added to tabX so the next tab
			// starts where this one ends.
			_recipeTabs.Add(new Tab(tabX, tabY, z, "Potions", ResourceUtility.LoadTexture("Icons", "CraftingCategory_Potions"), MenuTabStyle.Crafting));
			tabX += _recipeTabs[_recipeTabs.Count - 1].Width;

			_enchantingListWindow = new EnchantingListWindow(X, 15, z + 10, INFO_LIST_WIDTH);

			var greenPlusTexture = ResourceUtility.LoadTexture("Icons", "PlusIcon");

			_classIndexes = new Dictionary<int, CharacterBaseClass>();
			// By now y has moved from 15 to 66 (15 + 29 + 11 + 11), so the lists are 240 - 66 - 15
			// = 159 high.
			int listHeight = 240 - y - 15;
			// The potion list is built with X - 5 while gear lists use X, so after
			// CreateRecipeList adds 8 it sits at x 3 and gear lists at x 8.
			CreateRecipeList(X - 5, y, z, INFO_LIST_WIDTH, listHeight, recipes, ItemType.Medicine);
			// Created before the class check at the current tabX, so it lands over the tab this
			// class would get. Icons for absent classes are hidden later and never shown again.
			_hasUpgradesIconLita = SpriteUtility.CreateSprite(tabX + 14, tabY + 14, z + 10, greenPlusTexture);
			var actor = MainData.PlayerData.Party.FirstOrDefault(p => p.BaseClass == CharacterBaseClass.Archer);
			if (actor != null)
			{
				// The key is the list count before CreateRecipeList appends, so it equals the new
				// list's index. For example, with only a Warrior and a Mage in the party, the
				// Warrior list is 1 and the Mage list is 2.
				_classIndexes[_recipeLists.Count] = CharacterBaseClass.Archer;
				CreateRecipeList(X, y, z, INFO_LIST_WIDTH, listHeight, actor);
				_recipeTabs.Add(new Tab(tabX, tabY, z, "Lita", ResourceUtility.LoadTexture("Icons", "CraftingCategory_Lita"), MenuTabStyle.Crafting));
				tabX += _recipeTabs[_recipeTabs.Count - 1].Width;
			}

			_hasUpgradesIconAdrian = SpriteUtility.CreateSprite(tabX + 14, tabY + 14, z + 10, greenPlusTexture);
			actor = MainData.PlayerData.Party.FirstOrDefault(p => p.BaseClass == CharacterBaseClass.Warrior);
			if (actor != null)
			{
				_classIndexes[_recipeLists.Count] = CharacterBaseClass.Warrior;
				CreateRecipeList(X, y, z, INFO_LIST_WIDTH, listHeight, actor);
				_recipeTabs.Add(new Tab(tabX, tabY, z, "Adrian", ResourceUtility.LoadTexture("Icons", "CraftingCategory_Adrian"), MenuTabStyle.Crafting));
				tabX += _recipeTabs[_recipeTabs.Count - 1].Width;
			}

			_hasUpgradesIconDoren = SpriteUtility.CreateSprite(tabX + 14, tabY + 14, z + 10, greenPlusTexture);
			actor = MainData.PlayerData.Party.FirstOrDefault(p => p.BaseClass == CharacterBaseClass.Bard);
			if (actor != null)
			{
				_classIndexes[_recipeLists.Count] = CharacterBaseClass.Bard;
				CreateRecipeList(X, y, z, INFO_LIST_WIDTH, listHeight, actor);
				_recipeTabs.Add(new Tab(tabX, tabY, z, "Doren", ResourceUtility.LoadTexture("Icons", "CraftingCategory_Doren"), MenuTabStyle.Crafting));
				tabX += _recipeTabs[_recipeTabs.Count - 1].Width;
			}


			_hasUpgradesIconSeri = SpriteUtility.CreateSprite(tabX + 14, tabY + 14, z + 10, greenPlusTexture);
			actor = MainData.PlayerData.Party.FirstOrDefault(p => p.BaseClass == CharacterBaseClass.Mage);
			if (actor != null)
			{
				_classIndexes[_recipeLists.Count] = CharacterBaseClass.Mage;
				CreateRecipeList(X, y, z, INFO_LIST_WIDTH, listHeight, actor);
				_recipeTabs.Add(new Tab(tabX, tabY, z, "Seri", ResourceUtility.LoadTexture("Icons", "CraftingCategory_Seri"), MenuTabStyle.Crafting));
				tabX += _recipeTabs[_recipeTabs.Count - 1].Width;
			}
			
			// The second column starts at x 108. windowZ and z go up by one so the description
			// panel draws above the list background.
			X = INFO_LIST_WIDTH;
			y = 15;
			windowZ++;
			z++;

			_itemInfoBackground = new Window("Description", windowZ, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint);
			_itemInfoBackground.UpdatePositionAndBounds(X - 2, y, LIST_WIDTH - INFO_LIST_WIDTH + 2, INFO_LIST_HEIGHT + 2);
			_itemInfoBackground.ShowFrameAndBackground = true;
			// 320 - 108 - 2 = 210, the width of the description content and of the result modal.
			const int X_WIDTH = LIST_WIDTH - INFO_LIST_WIDTH - 2;

			_itemInfoWindow = new CraftingUpgradePreviewWindow(X, y, z + 10, X_WIDTH, true);
			_enchantingInfoWindow = new EnchantingPreviewWindow(X - 2, y, z + 10, LIST_WIDTH - INFO_LIST_WIDTH + 2, INFO_LIST_HEIGHT + 2);

			// Centres the result modal: x is 160 - 105 = 55, and with height 76 its top is 120 -
			// 38 = 82, so it is centred on y 120.
			int x = 320 / 2 - X_WIDTH / 2;
			const int height = 38 * 2;
			_craftingResultModalBackground = new Window("Description", 149, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
			_craftingResultModalBackground.UpdatePositionAndBounds(320 / 2 - X_WIDTH / 2, 120 - height / 2, X_WIDTH, height);
			_craftingResultModalBackground.ShowFrameAndBackground = true;
			_craftingResultModal = new ItemInfoWindow(x, 120 - height / 2, z + 150, X_WIDTH);
			// Anchored at the modal's right edge, 2 below its bottom at 120 + 38 + 2 = 160.
			_craftingResultModalButtonTooltip = new ButtonTooltip(x + X_WIDTH, 120 + height / 2 + 2, z + 150, GameButton.Action, "Continue", true);
			_craftingResultModal.Visible = false;
			_craftingResultModalBackground.Visible = false;
			_craftingResultModalButtonTooltip.Visible = false;

			// The component-tree panel starts under the description panel, at y 15 + 69 = 84.
			y += INFO_LIST_HEIGHT;

			windowZ++;
			z++;
			_recipeWindowBackground = new Window("Recipe Component Tree", windowZ, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled);
			// 210 - 69 = 141 high, so the tree panel ends where the list background ends.
			_recipeWindowBackground.UpdatePositionAndBounds(X - 2, y, LIST_WIDTH - INFO_LIST_WIDTH + 2, LIST_HEIGHT - INFO_LIST_HEIGHT);
			_recipeWindowBackground.ShowFrameAndBackground = true;

			// Shown by UpdateSelectedRecipe only when the Archer's accessory row is selected.
			_itemCannotBeUpgradedMessage = new TextBlock(X + 8, y + 8, z + 1, "Cannot be upgraded", GameFont.GetColor(SystemColor.ColorDisabled));

			X += 8;
			_romanNumerals = new List<GameObject>();

			const int romanNumeralHeight = 26; // height of "Crafting_Tier1", "Crafting_Tier2", and "Crafting_Tier3" graphics
			const int romanNumeralPadding = 4;
			// With X now 116, each badge sits at x 114 and y 15 + 210 - 3 - 26 - 4 = 192, in the
			// tree panel's lower left.
			_romanNumerals.Add(SpriteUtility.CreateSprite(X - 2, 15 + LIST_HEIGHT - 3 - romanNumeralHeight - romanNumeralPadding, z + 3, ResourceUtility.LoadTexture("Menus", "Crafting_Tier1")));
			_romanNumerals.Add(SpriteUtility.CreateSprite(X - 2, 15 + LIST_HEIGHT - 3 - romanNumeralHeight - romanNumeralPadding, z + 3, ResourceUtility.LoadTexture("Menus", "Crafting_Tier2")));
			_romanNumerals.Add(SpriteUtility.CreateSprite(X - 2, 15 + LIST_HEIGHT - 3 - romanNumeralHeight - romanNumeralPadding, z + 3, ResourceUtility.LoadTexture("Menus", "Crafting_Tier3")));
			_romanNumerals.Add(SpriteUtility.CreateSprite(X - 2, 15 + LIST_HEIGHT - 3 - romanNumeralHeight - romanNumeralPadding, z + 3, ResourceUtility.LoadTexture("Menus", "Crafting_Tier4")));


			_recipeTreeComponentDisplays = new List<RecipeTreeComponentDisplay>();

			const int heightReduction = 3;

			var displayTexture = ResourceUtility.LoadTexture("Menus", "Crafting_RecipeResultBorder");
			// Centres the product border vertically in the tree panel: 84 plus half of 141
			// (integer 70), minus a quarter of the border texture's height.
			y += (LIST_HEIGHT - INFO_LIST_HEIGHT) / 2 - displayTexture.height / 4;
			// Right-aligns the product border 8 from the screen edge, using half the texture
			// width.
			int newX = 320 - displayTexture.width / 2 - 8;
			_recipeProductDisplayBackground = SpriteUtility.CreateSprite(newX, y - heightReduction, displayTexture, null, z + 1, null, 0.5f);
			// The product icon has no sprite yet; UpdateSelectedRecipe assigns one and sets it
			// inside the border at offset (10, 26).
			_recipeProductDisplay = SpriteUtility.CreateSprite(newX + 10, y + 26 - heightReduction, z + 2, null, 1f);

			_craftingMatsModal = new CraftingMatsModal();

			CreateRecipeConfirmationModal();

			// Hides every icon first, so icons of classes absent from the party stay off.
			// ToggleGreenPlusIcons then shows those of present members with upgradable gear.
			_hasUpgradesIconLita.SetActive(false);
			_hasUpgradesIconAdrian.SetActive(false);
			_hasUpgradesIconDoren.SetActive(false);
			_hasUpgradesIconSeri.SetActive(false);
			ToggleGreenPlusIcons();

			// Uses an absolute position and sorting order. It stays hidden until a gear list with
			// enchantment rows is shown.
			_enchantLinkBar = SpriteUtility.CreateSprite(16, 134, 32504, ResourceUtility.LoadTexture("Menus", "CraftingMenu_EnchantLink"));
			_enchantLinkBar.SetActive(false);

			// Must run after every widget exists, because these calls touch the link bar, the list
			// at _currentRecipeListIndex (still 0) and UpdateSelectedRecipe. ShowRecipeList(0)
			// goes last to activate the potion list and highlight its tab.
			HideEnchantmentsMode();
			HideMatsWindow();
			HideRecipeConfirmation();
			ShowRecipeList(0);
		}

		#endregion


		#region Crafting List

		/// <summary>
		/// Restores the list view after enchanting mode. The link bar comes back only on a gear tab
		/// with enchantment rows, and the info panel and plus icons are refreshed from the current
		/// state.
		/// </summary>
		private void HideEnchantmentsMode()
		{
			_isEnchantingMode = false;
			_enchantingInfoWindow.Visible = false;
			_enchantingListWindow.Visible = false;
			_enchantLinkBar.SetActive(_currentRecipeListIndex > 0 && _recipeLists[_currentRecipeListIndex].Options.Count > 5);
			_recipeTabs.ForEach(x => x.Visible = true);
			_recipeLists[_currentRecipeListIndex].Visible = true;
			_itemInfoWindow.Visible = true;
			_recipeHeaderDivider.SetActive(true);
			_recipeListHeaderLabel.Visible = true;
			_itemInfoBackground.Visible = true;
			UpdateSelectedRecipe();
			ToggleGreenPlusIcons();
		}

		/// <summary>
		/// Called only from Update on a gear tab with an enchantment row selected. SelectedIndex -
		/// 4 turns the row into the slot tier, so row 5 is tier 1 and row 8 is tier 4.
		/// </summary>
		private void ShowEnchantmentsMode()
		{
			_isEnchantingMode = true;
			var accessory = ActorForRecipeList(_currentRecipeListIndex).GetEquippedItem(ItemType.Accessory);
			_recipeHeaderDivider.SetActive(false);
			_recipeListHeaderLabel.Visible = false;

			_recipeTabs.ForEach(x => x.Visible = false);
			_hasUpgradesIconLita.SetActive(false);
			_hasUpgradesIconAdrian.SetActive(false);
			_hasUpgradesIconDoren.SetActive(false);
			_hasUpgradesIconSeri.SetActive(false);
			_recipeLists[_currentRecipeListIndex].Visible = false;
			_itemInfoWindow.Visible = false;
			_itemInfoBackground.Visible = false;
			_enchantLinkBar.SetActive(false);
			_enchantingListWindow.Visible = true;
			_enchantingListWindow.SetAccessory(accessory, _recipeLists[_currentRecipeListIndex].SelectedIndex - 4);
			_enchantingInfoWindow.Visible = true;
			UpdateSeletedEnchantment();
		}

		/// <summary>
		/// Builds the preview from the enchantment held by the selected slot and the one
		/// highlighted in the enchanting list. Row 5 reads Enchantment, and rows 6 to 8 read
		/// EnchantmentTier2 to EnchantmentTier4. Any other row, or an actor with no accessory
		/// inventory item, shows None, as does an empty enchanting selection.
		/// </summary>
		private void UpdateSeletedEnchantment()
		{
			var actor = ActorForRecipeList(_currentRecipeListIndex);
			var equippedEnchantment = actor.AccessoryInventoryItem == null ? Enchantment.None : _recipeLists[_currentRecipeListIndex].SelectedIndex == 5 ? actor.Enchantment : _recipeLists[_currentRecipeListIndex].SelectedIndex == 6 ? actor.EnchantmentTier2 : _recipeLists[_currentRecipeListIndex].SelectedIndex == 7 ? actor.EnchantmentTier3 : _recipeLists[_currentRecipeListIndex].SelectedIndex == 8 ? actor.EnchantmentTier4 : Enchantment.None;
			var selectedEnchantment = _enchantingListWindow.SelectedEnchantmentRecipe == null ? Enchantment.None : _enchantingListWindow.SelectedEnchantmentRecipe.Enchantment;
			_enchantingInfoWindow.SetItem(equippedEnchantment, selectedEnchantment);
			UpdateSelectedRecipe();
		}

		/// <summary>
		/// Returns the first party member whose class matches the list's key, or null when none
		/// does. It throws KeyNotFoundException for index 0, which has no key.
		/// </summary>
		protected GameActor ActorForRecipeList(int recipeListIndex)
		{
			return MainData.PlayerData.Party.FirstOrDefault(x => x.BaseClass == _classIndexes[recipeListIndex]);
		}

		/// <summary>
		/// Finds the crafting recipe whose product is the actor's next upgrade for the slot. It
		/// returns null when there is no upgrade or no recipe makes it.
		/// </summary>
		private CraftingRecipe GetUpgradeRecipeForActor(ItemType itemType, GameActor actor)
		{
			var upgradeItem = actor.GetUpgradeForSlot(itemType);
			if (upgradeItem == null)
			{
				return null;
			}

			return Models.Database.CraftingRecipes.FirstOrDefault(x => x.ItemId == upgradeItem.Id);
		}

		/// <summary>
		/// Builds one gear list, with its rows from GetListItemsForGear and row 0 selected. It is
		/// appended to _recipeLists, so its index matches the _classIndexes key the caller set just
		/// before.
		/// </summary>
		private void CreateRecipeList(int x, int y, int z, int width, int height, GameActor actor)
		{
			var recipeList = new OptionListWindow<CraftingRecipe>(string.Empty, 1, x + 8, y, width, height, z - 32501, 15, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);

			if (actor == null)
				return;
		
			recipeList.PaddingBetweenColumns = 0;

			recipeList.SetOptions(GetListItemsForGear(actor), 0);

			_recipeLists.Add(recipeList);
		}

		/// <summary>
		/// The five slot rows come in a fixed order that GetItemSlotForIndex and
		/// UpdateRecipeListItems rely on. CreateListItemForGear never returns null, so all five are
		/// kept.
		/// </summary>
		private List<UsableOption<CraftingRecipe>> GetListItemsForGear(GameActor actor)
		{
			var listItems = new[] { ItemType.Weapon, ItemType.Offhand, ItemType.Helm, ItemType.Armor, ItemType.Accessory }.Select(s => CreateListItemForGear(s, actor)).Where(c => c != null).ToList();

			var greenPlusTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");

			var accessory = actor.GetEquippedItem(ItemType.Accessory);

			// Enchantment rows are added only when the equipped accessory is also in the
			// inventory. Each tier from 1 up to the accessory's Tier adds one row, so a tier 2
			// accessory adds rows 5 and 6.
			if (accessory != null && MainData.PlayerData.Items.FirstOrDefault(r => r.ItemId == accessory.Id) != null)
			{
				if (accessory.Tier >= 1)
				{
					// Each row's value is the recipe whose Enchantment equals the one in that
					// slot. When no recipe matches, the row shows "None".
					listItems.Add(CreateEnchantmentGearListItem(Models.Database.CraftingRecipes.FirstOrDefault(r => r.Enchantment == actor.Enchantment), 1));
				}
				if (accessory.Tier >= 2)
				{
					listItems.Add(CreateEnchantmentGearListItem(Models.Database.CraftingRecipes.FirstOrDefault(r => r.Enchantment == actor.EnchantmentTier2), 2));
				}
				if (accessory.Tier >= 3)
				{
					listItems.Add(CreateEnchantmentGearListItem(Models.Database.CraftingRecipes.FirstOrDefault(r => r.Enchantment == actor.EnchantmentTier3), 3));
				}
				if (accessory.Tier >= 4)
				{
					listItems.Add(CreateEnchantmentGearListItem(Models.Database.CraftingRecipes.FirstOrDefault(r => r.Enchantment == actor.EnchantmentTier4), 4));
				}
			}



			return listItems;
		}

		/// <summary>
		/// Labels the row with the enchantment's description, or "None" for a null recipe. The icon
		/// cell comes from GetIconRect(15, slotTier - 1), so tier 3 uses (15, 2).
		/// </summary>
		private UsableOption<CraftingRecipe> CreateEnchantmentGearListItem(CraftingRecipe enchantmentRecipe, int slotTier)
		{
			var enchantmentIconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");

			var enchantmentHighlightedColor = SystemColor.ColorCritical;

			return new UsableOption<CraftingRecipe>(enchantmentRecipe, SystemColor.ColorDefault, enchantmentRecipe == null ? "None" : enchantmentRecipe.Enchantment.GetDescription(), Sprite.Create(enchantmentIconTexture, enchantmentRecipe == null ? EquippableItem.EmptyIconRect : EquippableItem.GetIconRect(15, slotTier - 1), Vector2.zero, 16), string.Empty, 93, string.Empty, 0, string.Empty, 0, enchantmentHighlightedColor);
		}

		/// <summary>
		/// Builds a slot row. Its value is the recipe for the next upgrade (null when there is
		/// none), and it shows the equipped item's name and icon, or "None" with the empty icon.
		/// </summary>
		private UsableOption<CraftingRecipe> CreateListItemForGear(ItemType slot, GameActor actor)
		{
			var iconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");
			var recipeForNextUpgrade = GetUpgradeRecipeForActor(slot, actor);
			var currentItem = actor.GetEquippedItem(slot);

			var color = GetColorForItem(currentItem);
			// Writes the equipped tier as a numeral built from lowercase l, V and lV; for example,
			// tier 4 gives "lV" and tier 6 gives "Vl". A missing item or a tier outside 1 to 6
			// gives an empty suffix.
			var secondarySuffix = currentItem == null ? "" : currentItem.Tier == 1 ? "l" : currentItem.Tier == 2 ? "ll" : currentItem.Tier == 3 ? "lll" : currentItem.Tier == 4 ? "lV" : currentItem.Tier == 5 ? "V" : currentItem.Tier == 6 ? "Vl" : "";
			var createListItem = new UsableOption<CraftingRecipe>(recipeForNextUpgrade, color, currentItem == null ? "None" : currentItem.Name, Sprite.Create(iconTexture, currentItem == null ? EquippableItem.EmptyIconRect : currentItem.SpriteRect, Vector2.zero, 16), secondarySuffix, 93, string.Empty, 0, string.Empty, 0, SystemColor.ColorCritical);
			// Disabled rows get the Highlight colour when selected, and all other rows HighlightD.
			createListItem.HighlightedColor = color == SystemColor.ColorDisabled ? SystemColor.Highlight : SystemColor.HighlightD;

			return createListItem;
		}

		/// <summary>
		/// Builds the potion list from recipes whose ItemType matches. Each product must exist in
		/// Models.Database.Items, because First throws otherwise.
		/// </summary>
		private void CreateRecipeList(int x, int y, int z, int width, int height, List<CraftingRecipe> recipes, ItemType itemType)
		{
			var eligibleItems = new List<EquippableItem>(recipes.Where(r => r.ItemType == itemType).Select(r => Models.Database.Items.First(i => i.Id == r.ItemId)));
			var iconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");

			const int ICON_WIDTH = 16;

			OptionListWindow<CraftingRecipe> recipeList;
			recipeList = new OptionListWindow<CraftingRecipe>(string.Empty, 1, x + 8, y, width, height, z - 32501, 13, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
			recipeList.PaddingBetweenColumns = 0;

			recipeList.NoScrollbar = true;

			// Sorted by Subsort, then by Name. Each entry is coloured by CanCraft, which sees
			// _currentRecipeListIndex as 0 during Start.
			recipeList.SetOptions(eligibleItems.OrderBy(i => i.Subsort).ThenBy(i => i.Name).Select(i =>
			{
				// When two recipes make the same item, both entries get the first recipe.
				var recipe = recipes.First(r => r.ItemId == i.Id);
				var canCraft = CanCraft(recipe);
				var color = canCraft ? SystemColor.ColorDefault : SystemColor.ColorDisabled;
				var highlightColor = canCraft ? SystemColor.HighlightD : SystemColor.Highlight;
				return new UsableOption<CraftingRecipe>(recipe, color, i.Name, Sprite.Create(iconTexture, i.SpriteRect, Vector2.zero, ICON_WIDTH), "", 0, string.Empty, 0, string.Empty, 0) { HighlightedColor = highlightColor };
			}).Where(c => c != null).ToList(), 0);

			_recipeLists.Add(recipeList);
		}

		/// <summary>
		/// Lays out the confirmation box at (50, 85), size 220 by 70, together with its overlay,
		/// message, icon and hold-to-craft progress bar.
		/// </summary>
		private void CreateRecipeConfirmationModal()
		{
			const int X = 50;
			const int Y = 85;
			const int WIDTH = 220;
			const int HEIGHT = 70;

			const int z = 32550 + 1;
			// Converts the absolute order 32551 back to the window layer scale (50), as
			// CreateRecipeList does.
			int adjustedZ = z - 32501;

			_cancelConfirmationModalTooltip = new ButtonTooltip(X + WIDTH, Y + HEIGHT + 8 - 7, z, GameButton.Cancel, "Cancel", true);

			// Crafting starts by holding Action on the progress bar; a single press does not
			// craft.
			_okConfirmationModalTooltip = new ButtonTooltip(X, _cancelConfirmationModalTooltip.Y, z, GameButton.Action, "Hold to Craft", false);
			_confirmationBackgroundAlpha = TransitionManager.CreateTransition("Alpha - confirmation background");
			_confirmationBackgroundAlpha.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0.85f);
			// Order 32521 puts the dark overlay above the main screen's widgets and below the
			// modal's own sprites at 32551 and up.
			_confirmationBackgroundAlpha.GetComponent<SpriteRenderer>().sortingOrder = 32500 + 21;

			_confirmationWindow = new Window("Confirmation", adjustedZ - 1, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
			_confirmationWindow.ShowFrameAndBackground = true;
			_confirmationWindow.BackgroundOpacity = 255;
			_confirmationWindow.UpdatePositionAndBounds(X, Y, WIDTH, HEIGHT);
			const int NUMBER_X = X + 58;
			const int NUMBER_WIDTH = 72;

			_confirmationQuantityLabel = new StatRow<CraftingMenu, int>(NUMBER_X, Y + 29, "Quantity:", m => _confirmationQuantity, 0, NUMBER_WIDTH, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.Highlight, adjustedZ + 1);

			_confirmationWindowMessage = new TextBlock(NUMBER_X - 4, Y + 20, z, string.Empty);

			var confirmationItemIconBackgroundTexture = ResourceUtility.LoadTexture("Menus", "Crafting_RecipeResultBorder");
			// Centres the icon border on the box's middle, Y + 35, less a quarter of the texture
			// height.
			var yAdjustedForIconOverlap = Y + HEIGHT / 2 - confirmationItemIconBackgroundTexture.height / 4;
			const int confirmationIconX = X + 9;
			_confirmationWindowIconBackground = SpriteUtility.CreateSprite(confirmationIconX, yAdjustedForIconOverlap, confirmationItemIconBackgroundTexture, null, z + 1, null, 0.5f);
			_confirmationWindowIcon = SpriteUtility.CreateSprite(confirmationIconX + 10, yAdjustedForIconOverlap + 26, z + 2, null, 1f);

			// The progress bar and "Crafting..." header start 38 right of the icon border, and the
			// bar is 220 - 60 = 160 wide.
			const int totalX = confirmationIconX + 38;
			const int totalY = Y + 28;

			_craftingInProgressHeader = new TextBlock(totalX + 4, totalY - 8, z, "Crafting...");
			_craftingProgressBar = new InteractiveProgressBar(totalX, totalY, z, WIDTH - 60, GameButton.Action, "Charge Up", "Item1", CRAFTING_DURATION);
		}

		#endregion


		#region Crafting Confirmation

		/// <summary>
		/// Hides and deactivates every list, then shows, activates and resets the chosen one. The
		/// tab with the same index is highlighted, and its Value becomes the header text.
		/// </summary>
		private void ShowRecipeList(int index)
		{
			_recipeLists.ForEach(x => { x.Visible = false; x.Active = false; });
			_currentRecipeListIndex = index;

			_recipeLists[_currentRecipeListIndex].Visible = true;
			_recipeLists[_currentRecipeListIndex].Active = true;
			_recipeLists[_currentRecipeListIndex].ResetIndex();

			for (var i = 0; i < _recipeTabs.Count; i++)
			{
				_recipeTabs[i].Highlighted = _currentRecipeListIndex == i;
			}

			_enchantLinkBar.SetActive(_currentRecipeListIndex > 0 && _recipeLists[_currentRecipeListIndex].Options.Count > 5);
			_recipeListHeaderLabel.SetText(_recipeTabs[_currentRecipeListIndex].Value);
			UpdateSelectedRecipe();
		}

		/// <summary>
		/// Refreshes the info panel, tier badge, component tree and product icon for the current
		/// selection.
		/// </summary>
		private void UpdateSelectedRecipe()
		{
			// The selected recipe is the enchanting list's pick in enchanting mode. It is null on
			// a gear tab's enchantment rows (5 and up), and otherwise the visible list's value.
			// Outside enchanting mode the only visible list is the current one.
			var selectedRecipe = _isEnchantingMode ? _enchantingListWindow.SelectedEnchantmentRecipe : _currentRecipeListIndex > 0 && _recipeLists[_currentRecipeListIndex].SelectedIndex >= 5 ? null : _recipeLists.First(x => x.Visible).SelectedValue;

			bool showInvalidRecipeMessage = false;

			if (!_isEnchantingMode)
			{
				var selectedIndex = _recipeLists[_currentRecipeListIndex].SelectedIndex;
				// An enchantment row shows the enchantment preview instead of item info. It also
				// returns later with no component tree, because selectedRecipe is null here.
				if (_currentRecipeListIndex > 0 && selectedIndex >= 5)
				{
					_itemInfoWindow.Visible = false;
					_itemInfoBackground.Visible = false;
					_enchantingInfoWindow.Visible = true;
					var actor = ActorForRecipeList(_currentRecipeListIndex);
					var accessory = actor.GetEquippedItem(ItemType.Accessory);
					var invItem = MainData.PlayerData.Items.FirstOrDefault(x => x.ItemId == accessory.Id);
					// Row 7 reads EnchantmentTier3, 6 EnchantmentTier2, 5 Enchantment, and any
					// other row EnchantmentTier4. When the accessory is not in the inventory, the
					// preview shows None.
					var enchantment = invItem == null ? Enchantment.None : selectedIndex == 7 ? actor.EnchantmentTier3 : selectedIndex == 6 ? actor.EnchantmentTier2 : selectedIndex == 5 ? actor.Enchantment : actor.EnchantmentTier4;

					_enchantingInfoWindow.SetItem(invItem == null ? Enchantment.None : enchantment, Enchantment.None);
				}
				else
				{
					_itemInfoWindow.Visible = true;
					_itemInfoBackground.Visible = true;
					_enchantingInfoWindow.Visible = false;
					if (_currentRecipeListIndex == 0)
					{
						// On the potion tab the panel shows the potion itself, with nothing to
						// compare it to.
						_itemInfoWindow.SetItem(selectedRecipe == null ? null : Models.Database.Items.FirstOrDefault(x => x.Id == selectedRecipe.ItemId), null);
					}
					else
					{
						var itemSlot = GetItemSlotForIndex(_recipeLists[_currentRecipeListIndex].SelectedIndex);

						var actor = ActorForRecipeList(_currentRecipeListIndex);
						// On a gear tab the panel compares the equipped item with the actor's
						// upgrade for that slot.
						_itemInfoWindow.SetItem(actor.GetEquippedItem(itemSlot), actor.GetUpgradeForSlot(itemSlot));

						showInvalidRecipeMessage = itemSlot == ItemType.Accessory && actor.BaseClass == CharacterBaseClass.Archer;
					}
				}
			}

			_itemCannotBeUpgradedMessage.Visible = showInvalidRecipeMessage;
			_recipeProductDisplay.SetActive(selectedRecipe != null);
			_recipeProductDisplayBackground.SetActive(selectedRecipe != null);
			// Old tree displays are disposed before the new tree is built, so a changed selection
			// never leaves stale rows.
			_recipeTreeComponentDisplays.ForEach(x => x.Dispose());
			_recipeTreeComponentDisplays.Clear();
			_romanNumerals.ForEach(x => x.SetActive(false));

			if (selectedRecipe == null)
				return;

			// A tier outside 1 to 4 leaves every badge hidden.
			if (selectedRecipe.Tier > 0 && selectedRecipe.Tier <= 4)
			{
				_romanNumerals[selectedRecipe.Tier - 1].SetActive(true);
			}

			const int X = 34;
			const int WIDTH = 157;
			// Centres the component rows, each 34 high, in a 140-high band that starts at 87.
			// Three components start at 87 + (140 - 102) / 2 = 106; four start at 89.
			int y = 87 + (140 - selectedRecipe.Components.Length * X) / 2;
			const int Z = 32510 + 1;

			var hadSmallerItems = false;
			var lineTexture = ResourceUtility.LoadTexture("Menus", "CraftingMenuLine");

			const int WINDOW_Y_MIN = 130; // super hacky!
			const int WINDOW_Y_MAX = 168;

			foreach (var recipeComponent in GetRecipeViewModel(selectedRecipe).Components)
			{
				var hasSmallerItems = recipeComponent.Submats.Count > 1;
				// Adds 6 extra pixels between two consecutive components that each list more than
				// one sub-material.
				if (hasSmallerItems && hadSmallerItems)
				{
					y += 6;
				}

				const int LONGER_OR_SHORTER_Y_POSITION_DIFFERENCE = 11;
				// The connector line starts at x 181 (157 + 24), 11 below the row's top.
				var yPosition = y + LONGER_OR_SHORTER_Y_POSITION_DIFFERENCE;
				const int HORIZONTAL_LINE_SCALE_X_1 = 24;
				var horizontalLine = SpriteUtility.CreateSprite(WIDTH + HORIZONTAL_LINE_SCALE_X_1, yPosition, Z, lineTexture, 0.5f);
				// Connectors whose y falls outside 130 to 168 get a longer horizontal line (113)
				// and a vertical segment. Those inside the band get a 90-long line only. For
				// example, y 117 gives length 113 and a vertical scale of 130 - 117 - 6 = 7,
				// placed at 117 + 7.
				var horizontalLineScaleX = yPosition < WINDOW_Y_MIN || yPosition > WINDOW_Y_MAX ? 113 : 90;
				horizontalLine.transform.localScale = new Vector3(horizontalLineScaleX, 0.5f, 1f);

				GameObject verticalLine = null;

				if (yPosition < WINDOW_Y_MIN || yPosition > WINDOW_Y_MAX)
				{
					var verticalLineScaleY = yPosition < WINDOW_Y_MIN ? WINDOW_Y_MIN - yPosition - 6 : yPosition - WINDOW_Y_MAX - 6;
					var yPositionAdj = yPosition < WINDOW_Y_MIN ? verticalLineScaleY : 0;

					verticalLine = SpriteUtility.CreateSprite(WIDTH + HORIZONTAL_LINE_SCALE_X_1 + horizontalLineScaleX, yPosition + yPositionAdj, Z, lineTexture, 0.5f);
					verticalLine.transform.localScale = new Vector3(0.5f, verticalLineScaleY, 1f);

					if (yPosition < WINDOW_Y_MIN)
					{
						// Only upper connectors are raised by 1/32 of a world unit.
						verticalLine.transform.position = new Vector3(verticalLine.transform.position.x, verticalLine.transform.position.y + 1/32f);
					}
				}

				_recipeTreeComponentDisplays.Add(new RecipeTreeComponentDisplay(WIDTH, y, Z, recipeComponent, horizontalLine, verticalLine));

				// The next component starts one row (34) lower.
				y += X;
				hadSmallerItems = hasSmallerItems;
			}

			if (selectedRecipe == null)
			{
				_recipeProductDisplay.SetActive(false);
				_recipeProductDisplayBackground.SetActive(false);
				return;
			}

			_recipeProductDisplay.SetActive(true);
			_recipeProductDisplayBackground.SetActive(true);

			const int NUMBER_OF_ITEM_TYPE_ICONS_PER_ROW = 16;

			var iconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");

			// Enchanting recipes always show icon cell (10, 10); other recipes show their
			// product's icon. The final 16 is Sprite.Create's pixels-per-unit, the same value the
			// list icons use.
			var productSpriteRect = _isEnchantingMode ? EquippableItem.GetIconRect(10, 10) : Models.Database.Items.First(x => x.Id == selectedRecipe.ItemId).SpriteRect;
			_recipeProductDisplay.GetComponent<SpriteRenderer>().sprite = Sprite.Create(iconTexture, productSpriteRect, Vector2.zero, NUMBER_OF_ITEM_TYPE_ICONS_PER_ROW);
		}

		/// <summary>
		/// After a craft, rebuilds the selected gear row when a slot row (below 5) is selected, so
		/// its name, tier and next recipe match the new equipment. It then recolours every list.
		/// </summary>
		private void UpdateRecipeListItems()
		{
			var itemTypes = new[] { ItemType.Weapon, ItemType.Offhand, ItemType.Helm, ItemType.Armor, ItemType.Accessory };

			if (_currentRecipeListIndex > 0 && _recipeLists[_currentRecipeListIndex].SelectedIndex < 5)
			{
				var recipeList = _recipeLists[_currentRecipeListIndex];
				recipeList.OverwriteOption(recipeList.SelectedIndex, CreateListItemForGear(itemTypes[recipeList.SelectedIndex], ActorForRecipeList(_currentRecipeListIndex)));
			}

			for (var i = 0; i < _recipeLists.Count; i++)
			{
				var recipeList = _recipeLists[i];
				if (i == 0)
				{
					// Potion rows are recoloured by GetColorForItem, which checks whether the
					// materials currently cover that potion's recipe.
					for (var j = 0; j < recipeList.Options.Count; j++)
					{
						var itemId = _recipeLists[i].Options[j].Value == null ? 0 : _recipeLists[i].Options[j].Value.ItemId;
						var item = Models.Database.Items.FirstOrDefault(x => x.Id == itemId);
						var color = GetColorForItem(item);
						var highlightedColor = color == SystemColor.ColorDisabled ? SystemColor.Highlight : SystemColor.HighlightD;
						recipeList.SetOptionTextColor(j, color);
						recipeList.SetOptionHighlightColor(j, highlightedColor);
					}
				}
				else
				{
					var actor = ActorForRecipeList(i);
					for (var j = 0; j < itemTypes.Length; j++)
					{
						// Only slot rows that exist are recoloured. Enchantment rows keep their
						// colours.
						if (j >= recipeList.Options.Count)
							continue;

						var item = actor.GetEquippedItem(itemTypes[j]);
						var color = GetColorForItem(item);
						var highlightedColor = color == SystemColor.ColorDisabled ? SystemColor.Highlight : SystemColor.HighlightD;
						recipeList.SetOptionTextColor(j, color);
						recipeList.SetOptionHighlightColor(j, highlightedColor);
					}
				}
			}
		}

		/// <summary>
		/// Returns the colour that also means craftable: ColorDefault is craftable, ColorCritical
		/// marks maxed gear, and ColorDisabled marks everything else. A null item is disabled.
		/// </summary>
		private SystemColor GetColorForItem(EquippableItem item)
		{
			if (item == null)
			{
				return SystemColor.ColorDisabled;
			}

			// A potion is default only when a recipe makes it and TotalOfItem covers every
			// non-null component's Quantity.
			if (item.ItemType == ItemType.Medicine)
			{
				var recipe = Models.Database.CraftingRecipes.FirstOrDefault(x => x.ItemId == item.Id);
				if (recipe == null)
				{
					return SystemColor.ColorDisabled;
				}

				for (var i = 0; i < recipe.Components.Length; i++)
				{
					if (recipe.Components[i] != null && MainData.PlayerData.TotalOfItem(recipe.Components[i].ItemId) < recipe.Components[i].Quantity)
						return SystemColor.ColorDisabled;
				}

				return SystemColor.ColorDefault;
			}

			var tier = item == null ? 0 : item.Tier;
			// Gear counts as maxed at tier 4, or when it is an Archer accessory with any tier
			// above 0. A tier 1 Archer accessory is therefore ColorCritical whatever CanUpgrade
			// returns.
			var isMaxedArcherAccessory = item.ItemType == ItemType.Accessory && item.IntendedUser == CharacterBaseClass.Archer && tier > 0;
			var isMaxedTier = tier == 4 || isMaxedArcherAccessory;

			var actor = MainData.PlayerData.Party.FirstOrDefault(x => x.BaseClass == item.IntendedUser);

			// With no party member of the item's intended class the result is disabled. Otherwise
			// it is default only when the item is not maxed and the owner can upgrade that slot.
			return actor == null ? SystemColor.ColorDisabled : (!isMaxedTier && actor.CanUpgrade(item.ItemType)) ? SystemColor.ColorDefault : isMaxedTier ? SystemColor.ColorCritical : SystemColor.ColorDisabled;
		}

		/// <summary>
		/// Goes through each gear list, picks the icon by the owner's class, and shows it only when
		/// the owner has upgradable gear. Any class other than Archer, Warrior or Bard falls
		/// through to _hasUpgradesIconSeri.
		/// </summary>
		private void ToggleGreenPlusIcons()
		{
			for (var i = 1; i < _recipeLists.Count; i++)
			{
				var actor = ActorForRecipeList(i);
				if (actor == null)
				{
					continue;
				}

				(actor.BaseClass == CharacterBaseClass.Archer ? _hasUpgradesIconLita : actor.BaseClass == CharacterBaseClass.Warrior ? _hasUpgradesIconAdrian : actor.BaseClass == CharacterBaseClass.Bard ? _hasUpgradesIconDoren : _hasUpgradesIconSeri).SetActive(actor.HasUpgradableGear());
			}
		}

		/// <summary>
		/// Fills the first free line with the stat name and its signed value, for example 5 as
		/// "+5", -3 as "-3", or with "%" when isPercentage is set. Negative values get the critical
		/// colour. It returns the remaining lines so calls can chain, and passes the input back
		/// unchanged for a zero value or when no lines are left.
		/// </summary>
		private IEnumerable<LabeledTextBlock> PopulateAvailableStatLine(IEnumerable<LabeledTextBlock> availableStatLines, string statName, int statValue, bool isPercentage = false)
		{
			if (statValue == 0 || !availableStatLines.Any())
				return availableStatLines;

			var lineList = availableStatLines.ToList();

			var label = statName + (statValue < 0 ? "" : "");
			var value = (statValue > 0 ? "+" : "") + statValue + (isPercentage ? "%" : "");
			lineList[0].SetLabel(label);
			lineList[0].SetValue(value);
			lineList[0].SetValueColor(GameFont.GetColor(statValue < 0 ? SystemColor.ColorCritical : SystemColor.Highlight));
			lineList.RemoveAt(0);
			return lineList;
		}

		#endregion


		#region Crafting Confirmation Window

		private void UpdateMatsModalQuantities()
		{
			_craftingMatsModal.UpdateMatsModalQuantities();
		}

		/// <summary>
		/// The materials modal shares the dark overlay with the confirmation modal, so hiding it
		/// also hides the overlay.
		/// </summary>
		private void ShowMatsWindow()
		{
			_showingMatsWindow = true;
			_craftingMatsModal.Visible = true;
			_confirmationBackgroundAlpha.SetActive(true);
		}

		private void HideMatsWindow()
		{
			_showingMatsWindow = false;
			_craftingMatsModal.Visible = false;
			_confirmationBackgroundAlpha.SetActive(false);
		}

		/// <summary>
		/// Opens the confirmation for the current selection. The caller has already checked that it
		/// is non-null and craftable.
		/// </summary>
		private void ShowRecipeConfirmation()
		{
			var selectedRecipe = _isEnchantingMode ? _enchantingListWindow.SelectedEnchantmentRecipe : _recipeLists.First(x => x.Visible).SelectedValue;

			var messageBuilder = string.Empty;

			// The crafting process names the bar's charge-up sound. A process with no case leaves
			// the name empty, and enchanting mode always uses "Enchanting".
			switch (selectedRecipe.CraftingProcess)
			{
				case CraftingProcess.Alchemy:
					messageBuilder = "Alchemy";
					break;
				case CraftingProcess.Carpentry:
					messageBuilder = "Carpentry";
					break;
				case CraftingProcess.Clothcraft:
					messageBuilder = "Clothcraft";
					break;
				case CraftingProcess.Goldsmithing:
					messageBuilder = "Goldsmithing";
					break;
				case CraftingProcess.Leatherworking:
					messageBuilder = "Leatherworking";
					break;
				case CraftingProcess.Smithing:
					messageBuilder = "Smithing";
					break;
			}

			if (_isEnchantingMode)
			{
				messageBuilder = "Enchanting";
			}

			_craftingProgressBar.ChargeUpSoundEffectName = messageBuilder;

			_craftingProgressBar.ListenForInput = true;
			_awaitingConfirmation = true;
			_confirmationBackgroundAlpha.SetActive(true);
			_confirmationWindow.Visible = true;

			_okConfirmationModalTooltip.Visible = true;
			_cancelConfirmationModalTooltip.Visible = true;

			// Every confirmation starts at quantity 1, even for a potion that was confirmed
			// earlier at a larger amount.
			_confirmationQuantity = 1;

			var selectedRecipeInList = _isEnchantingMode ? _enchantingListWindow.SelectedEnchantmentRecipe : _recipeLists.First(x => x.Visible).SelectedValue;

			var confirmationTextFormat = _isEnchantingMode ? "Enchant with {0}?" : "Craft {0}?";
			var confirmationMessage = _isEnchantingMode ? selectedRecipeInList.Enchantment.GetDescription() : Models.Database.Items.First(x => x.Id == selectedRecipeInList.ItemId).Name;
			var productSpriteRect = _isEnchantingMode ? EquippableItem.GetIconRect(10, 10) : Models.Database.Items.First(x => x.Id == selectedRecipeInList.ItemId).SpriteRect;

			const int NUMBER_OF_ITEM_TYPE_ICONS_PER_ROW = 16;

			// Only Medicine recipes get a quantity. For other recipes the label stays hidden from
			// the last HideRecipeConfirmation.
			_confirmingPotionRecipe = selectedRecipeInList.ItemType == ItemType.Medicine ? selectedRecipeInList : null;
			if (_confirmingPotionRecipe != null)
			{
				_confirmationQuantityLabel.Visible = true;
				_confirmationQuantityLabel.UpdateValue(this);
			}

			_confirmationWindowMessage.SetText(confirmationTextFormat, confirmationMessage);
			_confirmationWindowMessage.Visible = true;

			var iconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");
			_confirmationWindowIconBackground.SetActive(true);
			_confirmationWindowIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(iconTexture, productSpriteRect, Vector2.zero, NUMBER_OF_ITEM_TYPE_ICONS_PER_ROW);
			_confirmationWindowIcon.SetActive(true);
		}

		/// <summary>
		/// Passing false keeps the dark overlay, so the crafted-item modal can show over it. Update
		/// hides the overlay when that modal is dismissed.
		/// </summary>
		private void HideRecipeConfirmation(bool hideAlphaLayer = true)
		{
			_craftingInProgressHeader.Visible = false;
			_craftingProgressBar.ListenForInput = false;
			_awaitingConfirmation = false;
			_confirmationWindow.Visible = false;
			if (hideAlphaLayer)
			{
				_confirmationBackgroundAlpha.SetActive(false);
			}
			_okConfirmationModalTooltip.Visible = false;
			_cancelConfirmationModalTooltip.Visible = false;

			_confirmationQuantityLabel.Visible = false;
			_confirmationWindowMessage.Visible = false;
			_confirmationWindowIcon.SetActive(false);
			_confirmationWindowIconBackground.SetActive(false);
		}

		/// <summary>
		/// Counts only copies that are not equipped, so equipped gear is never treated as spare
		/// material. Holding 3 with 1 equipped gives 2.
		/// </summary>
		private int GetAmountOfMatInInventory(int itemId)
		{
			return (MainData.PlayerData.TotalOfItem(itemId) - MainData.PlayerData.TotalOfItemEquipped(itemId));
		}

		/// <summary>
		/// Gives the craftability used when the list is built and when Action is pressed outside
		/// enchanting mode.
		/// </summary>
		private bool CanCraft(CraftingRecipe recipe)
		{
			if (recipe.Enchantment != Enchantment.None)
			{
				// An enchantment recipe fails when its Tier is above the slot tier of the selected
				// row (SelectedIndex - 4, or 0 on the potion tab). Row 6 is tier 2, so a tier 3
				// recipe fails there.
				var tier = _currentRecipeListIndex == 0 ? 0 : _recipeLists[_currentRecipeListIndex].SelectedIndex - 4;
				if (recipe.Tier > tier)
				{
					return false;
				}
			}

			EquippableItem item;

			// A potion is judged by its own product. Gear is judged by the item equipped in the
			// selected row's slot, so the result depends on the current selection.
			if (recipe.ItemType == ItemType.Medicine)
			{
				item = Models.Database.Items.FirstOrDefault(x => x.Id == recipe.ItemId);
			}
			else
			{
				var itemType = GetItemSlotForIndex(_recipeLists[_currentRecipeListIndex].SelectedIndex);
				item = ActorForRecipeList(_currentRecipeListIndex).GetEquippedItem(itemType);
			}

			return GetColorForItem(item) == SystemColor.ColorDefault;
		}

		/// <summary>
		/// Maps slot rows 0 to 4 to Weapon, Offhand, Helm, Armor and Accessory, the order
		/// GetListItemsForGear uses. Any other index throws IndexOutOfRangeException.
		/// </summary>
		private ItemType GetItemSlotForIndex(int index)
		{
			var itemTypes = new[] { ItemType.Weapon, ItemType.Offhand, ItemType.Helm, ItemType.Armor, ItemType.Accessory };

			return itemTypes[index];
		}

		/// <summary>
		/// Works out, for one craft, how much of each component and sub-material comes from stock.
		/// The same view model drives both the tree display and material removal in
		/// DoneCraftingItem.
		/// </summary>
		public CraftingRecipeViewModel GetRecipeViewModel(CraftingRecipe recipe)
		{
			var result = new CraftingRecipeViewModel();

			var iconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");

			const int ICON_WIDTH = 16;

			// Stock for each item id is read once and then drawn down across all components and
			// sub-materials, so a material used in several places is never counted twice.
			var totals = new Dictionary<int, int>();

			foreach (var mat in recipe.Components)
			{
				var matType = Models.Database.Items.FirstOrDefault(x => x.Id == mat.ItemId);
				// A component whose item is not in the database is skipped and gets no row.
				if (matType == null)
					continue;

				var model = new CraftingComponentViewModel
				{
					ItemId = mat.ItemId,
					Name = !string.IsNullOrWhiteSpace(matType.Abbreviation) ? matType.Abbreviation : matType.Name,
					Icon = Sprite.Create(iconTexture, matType.SpriteRect, Vector2.zero, ICON_WIDTH)
				};

				if (!totals.ContainsKey(mat.ItemId))
				{
					totals[mat.ItemId] = GetAmountOfMatInInventory(mat.ItemId);
				}

				var total = totals[mat.ItemId];
				// Uses what is held up to the needed amount and subtracts it from the running
				// total. Needing 3 with 1 held takes 1 and leaves 0.
				var subtotal = total > mat.Quantity ? mat.Quantity : total;
				totals[mat.ItemId] -= subtotal;

				var quantityOfMatialsFromComponentsIfNeeded = -1;

				// Only one level of sub-crafting is considered: if the component has its own
				// recipe, the shortfall is covered from its direct sub-materials.
				var recipeForMaterial = Models.Database.CraftingRecipes.FirstOrDefault(x => x.ItemId == mat.ItemId);
				if (recipeForMaterial != null)
				{
					var quantityBeingCrafted = total < mat.Quantity ? mat.Quantity - total : 0;

					foreach (var submat in recipeForMaterial.Components)
					{
						if (!totals.ContainsKey(submat.ItemId))
						{
							totals[submat.ItemId] = GetAmountOfMatInInventory(submat.ItemId);
						}

						var submatTotal = totals[submat.ItemId];
						// Each sub-material is needed Quantity times the shortfall, and its stock
						// is drawn down the same way. Needing 3 of A with 1 held leaves a
						// shortfall of 2; with 2 B per A, B needs 4, so 3 held B gives 3 / 2 = 1 A
						// from sub-crafting.
						var submatQuantityNeeded = submat.Quantity * quantityBeingCrafted;
						var submatSubtotal = submatTotal > submatQuantityNeeded ? submatQuantityNeeded : submatTotal;
						totals[submat.ItemId] -= submatSubtotal;

						// -1 marks that no sub-material has been seen. The smallest whole number
						// of crafts any sub-material allows wins.
						if (quantityOfMatialsFromComponentsIfNeeded == -1 || (submatSubtotal / submat.Quantity) < quantityOfMatialsFromComponentsIfNeeded)
						{
							quantityOfMatialsFromComponentsIfNeeded = (submatSubtotal / submat.Quantity);
						}

						var submatType = Models.Database.Items.First(x => x.Id == submat.ItemId);

						var submatModel = new CraftingSubComponentViewModel
						{
							ItemId = submat.ItemId,
							Name = !string.IsNullOrWhiteSpace(submatType.Abbreviation) ? submatType.Abbreviation : submatType.Name,
							Icon = Sprite.Create(iconTexture, submatType.SpriteRect, Vector2.zero, ICON_WIDTH),
							QuantityNeeded = submatQuantityNeeded,
							QuantityHeldToBeConsumed = submatSubtotal,
							QuantityInInventory = submatTotal
						};

						model.Submats.Add(submatModel);
					}
				}

				// A component with no recipe, or a recipe with no sub-materials, ends at 0
				// sub-crafts.
				if (quantityOfMatialsFromComponentsIfNeeded < 0)
				{
					quantityOfMatialsFromComponentsIfNeeded = 0;
				}

				model.QuantityHeldToBeConsumed = subtotal;
				model.QuantityNeeded = mat.Quantity;
				// Sub-crafts count only when stock alone falls short of the needed quantity.
				model.QuantityProvidedFromSubcrafts = subtotal < mat.Quantity ? quantityOfMatialsFromComponentsIfNeeded : 0;
				model.QuantityInInventory = total;

				result.Components.Add(model);
			}

			return result;
		}

		/// <summary>
		/// Runs when charging starts: the message and quantity are swapped for the progress header
		/// until the bar completes or is released.
		/// </summary>
		private void BeginCraftingItem()
		{
			_craftingInProgress = true;
			_confirmationWindowMessage.Visible = false;
			_confirmationQuantityLabel.Visible = false;
			_craftingInProgressHeader.SetText(_isEnchantingMode ? "Enchanting..." : "Crafting...");
			_craftingInProgressHeader.Visible = true;
		}

		/// <summary>
		/// Runs when the bar is released before completing. It restores the message, and the
		/// quantity label only for Medicine recipes.
		/// </summary>
		private void StopCraftingItem()
		{
			_craftingInProgress = false;
			_confirmationWindowMessage.Visible = true;
			var selectedRecipeInList = _isEnchantingMode ? _enchantingListWindow.SelectedEnchantmentRecipe : _recipeLists.First(x => x.Visible).SelectedValue;
			_confirmationQuantityLabel.Visible = selectedRecipeInList.ItemType == ItemType.Medicine;
			_craftingInProgressHeader.SetText(_isEnchantingMode ? "Enchanting..." : "Crafting...");
			_craftingInProgressHeader.Visible = false;
		}

		/// <summary>
		/// Finishes a completed craft: consumes materials, applies the result, updates achievements
		/// and switches, and refreshes every view.
		/// </summary>
		private void DoneCraftingItem()
		{
			_craftingInProgressHeader.Visible = false;
			var recipe = _isEnchantingMode ? _enchantingListWindow.SelectedEnchantmentRecipe : _recipeLists.First(x => x.Visible).SelectedValue;

			// The view model covers a single craft, so potion removal is multiplied by the chosen
			// quantity. Gear and enchantments always use 1.
			var craftQuantity = _confirmingPotionRecipe != null ? _confirmationQuantity : 1;

			foreach (var recipeComponent in GetRecipeViewModel(recipe).Components)
			{
				if (recipeComponent.QuantityHeldToBeConsumed > 0)
				{
					MainData.PlayerData.RemoveItem(recipeComponent.ItemId, recipeComponent.QuantityHeldToBeConsumed * craftQuantity);
				}

				foreach (var subComponent in recipeComponent.Submats)
				{
					if (subComponent.QuantityHeldToBeConsumed > 0)
					{
						MainData.PlayerData.RemoveItem(subComponent.ItemId, subComponent.QuantityHeldToBeConsumed * craftQuantity);
					}
				}
			}

			var alreadyHadItem = false;

			if (_isEnchantingMode)
			{
				const int INCREASE_AMOUNT = 15;

				var actor = ActorForRecipeList(_currentRecipeListIndex);
				MainData.PlayerData.Items.First(i => i.ItemId == actor.GetEquippedItem(ItemType.Accessory).Id);

				var selectedIndex = _recipeLists[_currentRecipeListIndex].SelectedIndex;
				var equippedEnchantment = selectedIndex == 7 ? actor.EnchantmentTier3 : selectedIndex == 6 ? actor.EnchantmentTier2 : selectedIndex == 5 ? actor.Enchantment : actor.EnchantmentTier4;
				// Subtracts the bonus of the enchantment the slot holds now, using the same
				// amounts the next switch adds, so a replacement leaves only the new bonus.
				// Enchantments with no case, such as the HP ones, change no stat here.
				switch (equippedEnchantment)
				{
					case Enchantment.WisdomI:
						actor.BonusWisdom -= 5;
						break;
					case Enchantment.WisdomII:
						actor.BonusWisdom -= 20;
						break;
					case Enchantment.SpeedI:
						actor.BonusSpeed -= 5;
						break;
					case Enchantment.SpeedII:
						actor.BonusSpeed -= 20;
						break;
					case Enchantment.DefenseI:
						actor.BonusDefense -= 5;
						break;
					case Enchantment.DefenseII:
						actor.BonusDefense -= 20;
						break;
					case Enchantment.BlockRateI:
						actor.BonusBlockRate -= 5;
						break;
					case Enchantment.BlockRateII:
						actor.BonusBlockRate -= 15;
						break;
					case Enchantment.CritI:
						actor.BonusCritRate -= 3;
						break;
					case Enchantment.CritII:
						actor.BonusCritRate -= 5;
						break;
					case Enchantment.CritIII:
						actor.BonusCritRate -= 15;
						break;
					case Enchantment.MPRegenI:
						actor.BonusMpRegen -= 2;
						break;
					case Enchantment.MPRegenII:
						actor.BonusMpRegen -= 10;
						break;
					case Enchantment.Dodge:
						actor.BonusDodgeRate -= 10;
						break;
					case Enchantment.Blessed:
						actor.BonusPower -= INCREASE_AMOUNT;
						// Blessed moves Power, Agility, Wisdom and Defense by INCREASE_AMOUNT (15)
						// each, both when removed and when added.
						actor.BonusAgility -= INCREASE_AMOUNT;
						actor.BonusWisdom -= INCREASE_AMOUNT;
						actor.BonusDefense -= INCREASE_AMOUNT;
						break;
				}

				switch (_enchantingListWindow.SelectedEnchantmentRecipe.Enchantment)
				{
					case Enchantment.WisdomI:
						actor.BonusWisdom += 5;
						break;
					case Enchantment.WisdomII:
						actor.BonusWisdom += 20;
						break;
					case Enchantment.SpeedI:
						actor.BonusSpeed += 5;
						break;
					case Enchantment.SpeedII:
						actor.BonusSpeed += 20;
						break;
					case Enchantment.DefenseI:
						actor.BonusDefense += 5;
						break;
					case Enchantment.DefenseII:
						actor.BonusDefense += 20;
						break;
					case Enchantment.BlockRateI:
						actor.BonusBlockRate += 5;
						break;
					case Enchantment.BlockRateII:
						actor.BonusBlockRate += 15;
						break;
					case Enchantment.CritI:
						actor.BonusCritRate += 3;
						break;
					case Enchantment.CritII:
						actor.BonusCritRate += 5;
						break;
					case Enchantment.CritIII:
						actor.BonusCritRate += 15;
						break;
					case Enchantment.MPRegenI:
						actor.BonusMpRegen += 2;
						break;
					case Enchantment.MPRegenII:
						actor.BonusMpRegen += 10;
						break;
					case Enchantment.Dodge:
						actor.BonusDodgeRate += 10;
						break;
					case Enchantment.Blessed:
						actor.BonusPower += INCREASE_AMOUNT;
						actor.BonusAgility += INCREASE_AMOUNT;
						actor.BonusWisdom += INCREASE_AMOUNT;
						actor.BonusDefense += INCREASE_AMOUNT;
						break;
				}

				// The new enchantment goes into the slot of the selected row, 5 to 8.
				if (selectedIndex == 5)
				{
					actor.Enchantment = _enchantingListWindow.SelectedEnchantmentRecipe.Enchantment;
				}
				else if (selectedIndex == 6)
				{
					actor.EnchantmentTier2 = _enchantingListWindow.SelectedEnchantmentRecipe.Enchantment;
				}
				else if (selectedIndex == 7)
				{
					actor.EnchantmentTier3 = _enchantingListWindow.SelectedEnchantmentRecipe.Enchantment;
				}
				else if (selectedIndex == 8)
				{
					actor.EnchantmentTier4 = _enchantingListWindow.SelectedEnchantmentRecipe.Enchantment;
				}

				// Bonus HP is recomputed from all four slots, counting an HP enchantment only in
				// its matching tier slot. HPI in the first slot and HPIII in the third give 10 +
				// 40 = 50.
				actor.BonusHp = (actor.Enchantment == Enchantment.HPI ? 10 : 0) + (actor.EnchantmentTier2 == Enchantment.HPII ? 20 : 0) + (actor.EnchantmentTier3 == Enchantment.HPIII ? 40 : 0) + (actor.EnchantmentTier4 == Enchantment.HPIV ? 100 : 0);


				var tierNumber = selectedIndex - 4;
				// Refreshes that row's label and icon, because its value is now the new
				// enchantment's recipe.
				_recipeLists[_currentRecipeListIndex].OverwriteOption(selectedIndex, CreateEnchantmentGearListItem(_enchantingListWindow.SelectedEnchantmentRecipe, tierNumber));
			}
			else
			{
				var itemToCraft = Models.Database.Items.First(x => x.Id == recipe.ItemId);

				// On a gear tab the crafted item is an upgrade for equipped gear. The flag later
				// also keeps the overlay under the result modal.
				alreadyHadItem = _currentRecipeListIndex > 0;
				MainData.PlayerData.AddItem(recipe.ItemId, craftQuantity);
				if (alreadyHadItem)
				{
					// Gear upgrades set switch 1074; every completed craft sets switch 4895
					// further down.
					MainData.SetSwitch(1074, true);
					var actor = ActorForRecipeList(_currentRecipeListIndex);
					var currentDatabaseItem = actor.GetEquippedItem(itemToCraft.ItemType);
					// The previously equipped piece is looked up in the inventory before EquipItem
					// replaces it. One copy is then removed, so the upgrade uses up the old piece.
					var currentItem = currentDatabaseItem == null ? null : MainData.PlayerData.Items.FirstOrDefault(x => x.ItemId == currentDatabaseItem.Id);

					actor.EquipItem(itemToCraft.ItemType, itemToCraft);
					if (currentItem != null)
					{
						MainData.PlayerData.RemoveItem(currentItem.ItemId, 1);
					}

					// An accessory upgrade can change its tier and so its enchantment rows, so the
					// whole list is rebuilt and the selection put back on the accessory row (4).
					if (itemToCraft.ItemType == ItemType.Accessory)
					{
						_recipeLists[_currentRecipeListIndex].SetOptions(GetListItemsForGear(ActorForRecipeList(_currentRecipeListIndex)), 0);
						_recipeLists[_currentRecipeListIndex].SetSelectedIndex(4);
						_enchantLinkBar.SetActive(true);
					}
				}

				var iconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");
				// Potions get a stacking notification. Gear opens the result modal and sets
				// alreadyHadItem, so the overlay stays under it.
				if (itemToCraft.ItemType == ItemType.Medicine)
				{
					AddNotification(iconTexture, itemToCraft.SpriteRect, itemToCraft.Name, craftQuantity.ToString());
				}
				else
				{
					_craftingResultModal.SetItem(itemToCraft, itemToCraft.CraftingMenuDescriptionLines);
					_craftingResultModal.Visible = true;
					_craftingResultModalBackground.Visible = true;
					_craftingResultModalButtonTooltip.Visible = true;
					alreadyHadItem = true;
				}

				ToggleGreenPlusIcons();
			}

			_awaitingConfirmation = false;
			// The overlay is hidden only when no result modal will show, that is, after potions
			// and enchantments.
			HideRecipeConfirmation(!alreadyHadItem);
			if (_isEnchantingMode)
			{
				HideEnchantmentsMode();
			}

			// Counts tier 4 pieces in five slots and non-None enchantments in four slots across
			// the party. The thresholds, 20 and 16, equal every slot of four members.
			var maxedGearCount = 0;
			var maxedEnchantmentCount = 0;
			for (var i = 0; i < MainData.PlayerData.Party.Length; i++)
			{
				var actor = MainData.PlayerData.Party[i];
				if (actor != null)
				{
					maxedGearCount += (actor.Helmet == null || actor.Helmet.Tier < 4 ? 0 : 1) + (actor.Armor == null || actor.Armor.Tier < 4 ? 0 : 1) + (actor.Weapon == null || actor.Weapon.Tier < 4 ? 0 : 1) + (actor.Shield == null || actor.Shield.Tier < 4 ? 0 : 1) + (actor.Accessory == null || actor.Accessory.Tier < 4 ? 0 : 1);
					maxedEnchantmentCount += (actor.Enchantment == Enchantment.None ? 0 : 1) + (actor.EnchantmentTier2 == Enchantment.None ? 0 : 1) + (actor.EnchantmentTier3 == Enchantment.None ? 0 : 1) + (actor.EnchantmentTier4 == Enchantment.None ? 0 : 1);
				}
			}
			if (maxedEnchantmentCount >= 16)
			{
				AchievementHandler.UnlockAchievement(Achievements.HaveMaxEnchantmentsActive);
			}
			if (maxedGearCount >= 20)
			{
				AchievementHandler.UnlockAchievement(Achievements.MaxAllGear);
			}

			MainData.SetSwitch(4895, true);

			// List colours are refreshed first, then the info panel and tree, which re-read
			// material stock, and then the materials modal.
			UpdateRecipeListItems();
			UpdateSelectedRecipe();
			UpdateMatsModalQuantities();
		}

		private void CancelRecipe()
		{
			_awaitingConfirmation = false;
			HideRecipeConfirmation();
		}

		#endregion


		#region Notifications

		/// <summary>
		/// Picks the lowest row index no live notification uses. It checks indexes 0 to Count, so a
		/// free row is always found. Row r sits at y 208 - r * 21, stacking upward; with rows 0 and
		/// 2 taken, the new one goes in row 1 at 187.
		/// </summary>
		private void AddNotification(Texture2D icon, Rect iconSpriteRect, string text, string cornerNumber)
		{
			const int Height = 20;

			const int AbsoluteStartingY = 208;
			const int Padding = 1;

			int row = 0;

			for (var i = 0; i < _craftingResultNotifications.Count + 1; i++)
			{
				bool hasNotification = false;
				for (var j = 0; j < _craftingResultNotifications.Count; j++)
				{
					if (_craftingResultNotifications[j].ScreenPosition == i)
					{
						hasNotification = true;
						break;
					}
				}

				if (!hasNotification)
				{
					row = i;
					break;
				}
			}

			var startingY = AbsoluteStartingY - row * (Height + Padding);
			_craftingResultNotifications.Add(new Notification(GameScreen.MinScreenX - 1, startingY, 32500 + 200 + 1, Height, text, icon, iconSpriteRect, cornerNumber, row, false));
		}

		#endregion


		/// <summary>
		/// Each frame, notifications and the progress bar update first. Input then goes to the
		/// result modal, else the confirmation, else the list layer, and the first two return early
		/// so no lower layer sees the input.
		/// </summary>
		protected override void Update()
		{
			base.Update();
			UpdateNotifications();
			_craftingProgressBar.Update();

			// Once the bar reports Completed, DoneCraftingItem runs, and it also closes the
			// confirmation.
			if (_craftingProgressBar.Completed)
			{
				DoneCraftingItem();
				_craftingProgressBar.ListenForInput = false;
			}

			if (_craftingResultModal.Visible)
			{
				// The result modal takes all input until Action or Cancel dismisses it along with
				// the overlay.
				if (GameInput.Instance.IsTriggered(GameButton.Action) || GameInput.Instance.IsTriggered(GameButton.Cancel))
				{
					SoundEffects.PlayDecision();
					_craftingResultModal.Visible = false;
					_craftingResultModalBackground.Visible = false;
					_craftingResultModalButtonTooltip.Visible = false;
					_confirmationBackgroundAlpha.SetActive(false);
				}
				return;
			}
			else if (_awaitingConfirmation)
			{
				// Charging starts or stops the crafting state. While charging continues, quantity
				// and Cancel input are ignored.
				if (_craftingProgressBar.Charging && _craftingInProgress == false)
				{
					BeginCraftingItem();
				}
				else if (!_craftingProgressBar.Charging && _craftingInProgress)
				{
					StopCraftingItem();
				}
				else if (_craftingProgressBar.Charging)
				{
					return;
				}

				if (_confirmingPotionRecipe != null)
				{
					var changeQuantity = 0;
					if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
					{
						changeQuantity = 1;
					}
					else if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
					{
						changeQuantity = -1;
					}
					else if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left))
					{
						changeQuantity = -10;
					}
					else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right))
					{
						changeQuantity = 10;
					}

					if (changeQuantity != 0)
					{
						// The cap is the smallest floor(stock / per-craft quantity) over all
						// components. Holding 7 of one needing 2 and 10 of another needing 3 gives
						// min(3, 3) = 3.
						int highestPossible = int.MaxValue;
						for (int i = 0; i < _confirmingPotionRecipe.Components.Length; i++)
						{
							var maxForThisMat = Mathf.FloorToInt(MainData.PlayerData.TotalOfItem(_confirmingPotionRecipe.Components[i].ItemId) / _confirmingPotionRecipe.Components[i].Quantity);
							if (maxForThisMat < highestPossible)
							{
								highestPossible = maxForThisMat;
							}
						}

						var currentQuantity = _confirmationQuantity;

						if (changeQuantity > 0)
						{
							// A fresh Up or Right press at the cap wraps to 1, while a held repeat
							// stops at the cap. With cap 3, Up at 3 gives 1, and Right at 8 with
							// cap 25 gives 18.
							if (!GameInput.Instance.IsRepeated(GameButton.Up) && !GameInput.Instance.IsRepeated(GameButton.Right) && _confirmationQuantity != 1 && _confirmationQuantity == highestPossible)
							{
								_confirmationQuantity = 1;
							}
							else if (_confirmationQuantity < highestPossible)
							{
								_confirmationQuantity = Mathf.Min(highestPossible, _confirmationQuantity + changeQuantity);
							}
						}
						else
						{
							// A fresh Down or Left press at 1 jumps to the cap when the cap is
							// above 1. Otherwise the quantity drops but never below 1.
							if (!GameInput.Instance.IsRepeated(GameButton.Down) && !GameInput.Instance.IsRepeated(GameButton.Left) && _confirmationQuantity == 1 && highestPossible > 1)
							{
								_confirmationQuantity = highestPossible;
							}
							else if (_confirmationQuantity > 1)
							{
								_confirmationQuantity = Mathf.Max(1, _confirmationQuantity + changeQuantity);
							}
						}

						// A cursor sound and a label refresh happen only when the quantity really
						// changed.
						if (_confirmationQuantity != currentQuantity)
						{
							SoundEffects.PlayCursor();
							_confirmationQuantityLabel.UpdateValue(this);
						}
					}
				}

				if (GameInput.Instance.IsTriggered(GameButton.Cancel))
				{
					SoundEffects.PlayCancel();
					CancelRecipe();
				}
				return;
			}
			else
			{
				// Tab switching and list navigation work only outside enchanting mode with the
				// materials modal closed. Left and Right stop at the first and last tab and do not
				// wrap.
				if (!_showingMatsWindow && !_isEnchantingMode)
				{
					var oldIndex = _recipeLists[_currentRecipeListIndex].SelectedIndex;
					_recipeLists[_currentRecipeListIndex].Update();
					// The info panel and tree are redrawn only when the list's selection moved
					// this frame.
					if (oldIndex != _recipeLists[_currentRecipeListIndex].SelectedIndex)
					{
						UpdateSelectedRecipe();
					}

					if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left) || GameInput.Instance.IsTriggered(GameButton.PageLeft) || GameInput.Instance.IsRepeated(GameButton.PageLeft))
					{
						if (_currentRecipeListIndex > 0)
						{
							SoundEffects.PlayCursor();
							ShowRecipeList(_currentRecipeListIndex - 1);
						}
					}
					else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right) || GameInput.Instance.IsTriggered(GameButton.PageRight) || GameInput.Instance.IsRepeated(GameButton.PageRight))
					{
						if (_currentRecipeListIndex + 1 < _recipeLists.Count)
						{
							SoundEffects.PlayCursor();
							ShowRecipeList(_currentRecipeListIndex + 1);
						}
					}
				}

				if (_isEnchantingMode && !_showingMatsWindow)
				{
					var old = _enchantingListWindow.SelectedEnchantmentRecipe;
					_enchantingListWindow.Update();
					if (old != _enchantingListWindow.SelectedEnchantmentRecipe)
					{
						UpdateSeletedEnchantment();
					}
				}

				if (GameInput.Instance.IsTriggered(GameButton.Action))
				{
					// Action on an enchantment row opens enchanting mode only if the actor has an
					// accessory that is in the inventory and above tier 0. Otherwise the buzzer
					// plays. The return skips the crafting check.
					if (!_isEnchantingMode && _currentRecipeListIndex > 0 && _recipeLists[_currentRecipeListIndex].SelectedIndex >= 5)
					{
						var actor = ActorForRecipeList(_currentRecipeListIndex);
						if (actor.Accessory == null || actor.AccessoryInventoryItem == null || actor.Accessory.Tier == 0)
						{
							SoundEffects.PlayBuzzer();
						}
						else
						{
							SoundEffects.PlayDecision();
							ShowEnchantmentsMode();
						}
						return;
					}
					else
					{
						// The confirmation opens only for a non-null, craftable selection: the
						// enchanting list's own check in enchanting mode, and CanCraft otherwise.
						// Action does nothing while the materials modal is open.
						var selectedList = _isEnchantingMode ? _enchantingListWindow.SelectedEnchantmentRecipe : _recipeLists[_currentRecipeListIndex].SelectedValue;
						if (!_showingMatsWindow)
						{
							if (selectedList != null && ((_isEnchantingMode && _enchantingListWindow.CanCraftEnchantment(selectedList)) || (!_isEnchantingMode && CanCraft(selectedList))))
							{
								SoundEffects.PlayDecision();
								ShowRecipeConfirmation();
							}
							else
							{
								SoundEffects.PlayBuzzer();
							}
						}
					}
				}
				else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
				{
					// Cancel backs out one layer at a time: the materials modal, then enchanting
					// mode, then the whole scene.
					if (_showingMatsWindow)
					{
						SoundEffects.PlayCancel();
						HideMatsWindow();
					}
					else if (_isEnchantingMode)
					{
						SoundEffects.PlayCancel();
						HideEnchantmentsMode();
					}
					else
					{
						SoundEffects.PlayCancel();
						RemoveCurrentScene();
					}
				}
				else if (GameInput.Instance.IsTriggered(GameButton.MoreInfo))
				{
					// MoreInfo toggles the materials modal.
					if (!_showingMatsWindow)
					{
						SoundEffects.PlayDecision();
						ShowMatsWindow();
					}
					else if (_showingMatsWindow)
					{
						SoundEffects.PlayCancel();
						HideMatsWindow();
					}
				}
			}

			// The materials modal runs its own Update after input handling, on any frame it is
			// open.
			if (_showingMatsWindow)
			{
				_craftingMatsModal.Update();
			}
		}

		/// <summary>
		/// Disposed notifications are collected first and removed after the loop, so the list is
		/// not changed while it is iterated. Their rows then become free for AddNotification.
		/// </summary>
		private void UpdateNotifications()
		{
			_craftingResultNotifications.ForEach(x => x.Update());
			var removeNotifications = new List<Notification>();
			for (var i = 0; i < _craftingResultNotifications.Count; i++)
			{
				_craftingResultNotifications[i].Update();
				if (_craftingResultNotifications[i].Disposed)
				{
					removeNotifications.Add(_craftingResultNotifications[i]);
				}
			}

			for (var i = 0; i < removeNotifications.Count; i++)
			{
				_craftingResultNotifications.Remove(removeNotifications[i]);
			}
		}

		/// <summary>
		/// Releases every widget made in Start, calling Dispose on controls and Destroy on plain
		/// GameObjects, after the base scene is disposed.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			_craftingMatsModal.Dispose();
			_craftingProgressBar.Dispose();
			_craftingResultModal.Dispose();
			_craftingResultModalBackground.Dispose();
			_craftingResultModalButtonTooltip.Dispose();

			Destroy(_enchantLinkBar);

			Destroy(_hasUpgradesIconLita);
			Destroy(_hasUpgradesIconAdrian);
			Destroy(_hasUpgradesIconSeri);
			Destroy(_hasUpgradesIconDoren);

			_confirmationQuantityLabel.Dispose();
			_okConfirmationModalTooltip.Dispose();
			_cancelConfirmationModalTooltip.Dispose();

			_itemInfoBackground.Dispose();
			_listBackground.Dispose();
			_recipeWindowBackground.Dispose();

			_itemInfoWindow.Dispose();
			_recipeLists.ForEach(x => x.Dispose());
			_recipeTabs.ForEach(x => x.Dispose());
			_craftingResultNotifications.ForEach(x => { if (x != null) { x.Dispose(); } });

			_itemInfoWindow.Dispose();

			_confirmationWindow.Dispose();

			Destroy(_recipeHeaderDivider);
			_recipeListHeaderLabel.Dispose();

			_buttonTooltips.ForEach(x => x.Dispose());

			_confirmationWindowMessage.Dispose();
			Destroy(_confirmationWindowIconBackground);
			Destroy(_confirmationWindowIcon);

			Destroy(_recipeProductDisplay);
			Destroy(_recipeProductDisplayBackground);
			_recipeTreeComponentDisplays.ForEach(x => x.Dispose());
			_romanNumerals.ForEach(x => Destroy(x));

			Destroy(_confirmationBackgroundAlpha);
			_itemCannotBeUpgradedMessage.Dispose();

			_enchantingListWindow.Dispose();
			_enchantingInfoWindow.Dispose();

			if (_craftingInProgressHeader != null)
			{
				_craftingInProgressHeader.Dispose();
			}
		}
	}
}
