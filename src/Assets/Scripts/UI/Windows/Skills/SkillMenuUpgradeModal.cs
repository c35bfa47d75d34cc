/*
 * Shows a modal over the skill menu where the player spends stones on one skill. Two kinds of
 * purchase are offered: a single upgrade paid with a class-specific upgrade stone, or one of two
 * mutually exclusive augmentations paid with spec stones. The constructor builds every window,
 * text and sprite once at fixed positions. Display fills them from a character and skill and arms
 * input, and Update runs each frame to move the selection and to finish a purchase when the
 * selected panel's hold-to-charge bar completes. _selectedWindow is the shared state that ties the
 * cursors, the armed bar and CarryOutPurchase together. UpdateAffordability recolours everything
 * after each change.
 */
using System;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Skills
{
    /// <summary>
    /// Owns every element it creates. Hide only makes them invisible, so Dispose must be called to
    /// release them.
    /// </summary>
    public class SkillMenuUpgradeModal
    {
        /// <summary>
        /// _window is the outer frame. _upgradeWindow and the two augmentation windows sit inside
        /// it and also serve as the three selectable targets that _selectedWindow is compared
        /// against.
        /// </summary>
        private Window _window;
        private Window _augmentation1Window;
        /// <summary>
        /// Locked-relief sprites. Display shows them only when the character's specialization class
        /// is None, in place of the augmentation text.
        /// </summary>
        private GameObject _augmentation1LockedBackground;
        private Window _augmentation2Window;
        private GameObject _augmentation2LockedBackground;
        private TextBlock _skillNameLabel;
        private TextBlock _instructions;
        private GameObject _alphaLayer;
        private InteractiveProgressBar _upgradeProgressBar;
        private InteractiveProgressBar _leftAugmentationProgressBar;
        private InteractiveProgressBar _rightAugmentationProgressBar;
        private Window _upgradeWindow;
        /// <summary>
        /// A StatRow shows a fixed heading plus a value that a constructor lambda computes from the
        /// skill. UpdateValue(skill) re-evaluates that value, and SetColor/SetValueColor colour the
        /// heading and the value separately.
        /// </summary>
        private StatRow<CharacterSkill, string> _upgradeDescriptionLine1;
        private TextBlock _upgradeDescriptionLine2;
        private GameObject _upgradeCostIcon;
        private TextBlock _upgradeCostLabel;
        private TextBlock _upgradeCostAmount;
        private TextBlock _upgradePurchasedLabel;
        private GameObject _augmentation1CostIcon;
        private TextBlock _augmentation1CostLabel;
        private TextBlock _augmentation1CostAmount;
        private StatRow<CharacterSkill, string> _augmentation1NameLabel;
        private TextBlock _augmentation1DescriptionLine1;
        private TextBlock _augmentation1DescriptionLine2;
        private TextBlock _augmentation1DescriptionLine3;
        private TextBlock _augmentation1DescriptionLine4;
        private TextBlock _augmentation1PurchasedLabel;
        private GameObject _augmentation2CostIcon;
        private TextBlock _augmentation2CostLabel;
        private TextBlock _augmentation2CostAmount;
        private StatRow<CharacterSkill, string> _augmentation2NameLabel;
        private TextBlock _augmentation2DescriptionLine1;
        private TextBlock _augmentation2DescriptionLine2;
        private TextBlock _augmentation2DescriptionLine3;
        private TextBlock _augmentation2DescriptionLine4;
        private TextBlock _augmentation2PurchasedLabel;
        private ButtonTooltip _closeTooltip;
        private ButtonTooltip _purchaseTooltip;
        /// <summary>
        /// Holds one of _upgradeWindow, _augmentation1Window or _augmentation2Window.
        /// AttemptPurchase, CarryOutPurchase, Update navigation and UpdateSelectedWindow all branch
        /// on it.
        /// </summary>
        private Window _selectedWindow;
        /// <summary>
        /// _skill and _character are only assigned in Display. The Can* properties,
        /// AttemptPurchase, CarryOutPurchase and UpdateAffordability read them, so they rely on
        /// Display having run first.
        /// </summary>
        private CharacterSkill _skill;
        private GameActor _character;
        private HighlightCursor _upgradeHighlightCursor;
        private HighlightCursor _augmentation1HighlightCursor;
        private HighlightCursor _augmentation2HighlightCursor;
        /// <summary>
        /// Called after each completed purchase, once the skill flags and inventory have changed
        /// but before the modal recolours itself.
        /// </summary>
        private Action _purchaseEventHandler;
        /// <summary>
        /// When true, Update neither ticks the upgrade cursor nor handles directional navigation.
        /// </summary>
        private bool _hideCursor;

        /// <summary>
        /// Inventory item ids passed to PlayerData.TotalOfItem and RemoveItem.
        /// CurrentCharacterUpgradeStoneItemId picks one of the four upgrade-stone ids per
        /// character, and SPEC_STONE_ITEM_ID pays for either augmentation.
        /// </summary>
        public const int LITA_UPGRADE_STONE_ITEM_ID = 1259;
        public const int ADRIAN_UPGRADE_STONE_ITEM_ID = 1260;
        public const int DOREN_UPGRADE_STONE_ITEM_ID = 1261;
        public const int SERI_UPGRADE_STONE_ITEM_ID = 1262;
        public const int SPEC_STONE_ITEM_ID = 1099;

        /// <summary>
        /// Queries the inventory on every read, so counts reflect a RemoveItem in CarryOutPurchase
        /// immediately.
        /// </summary>
        protected int TotalUpgradeStonesHeld => MainData.PlayerData.TotalOfItem(CurrentCharacterUpgradeStoneItemId);

        protected int TotalSpecStonesHeld => MainData.PlayerData.TotalOfItem(SkillMenuUpgradeModal.SPEC_STONE_ITEM_ID);

        /// <summary>
        /// An upgrade costs exactly one stone and is never available for an ultimate skill or a
        /// skill already upgraded.
        /// </summary>
        private bool CanPurchaseUpgrade => !this._skill.Upgraded && !this._skill.IsUltimate && this.TotalUpgradeStonesHeld >= 1;

        /// <summary>
        /// The spec-stone price depends on how many of the character's skills have an
        /// ActiveAugmentation: with 2 such skills the price is 1, with 3 or more it is 2. This also
        /// requires a nonzero specialization class and the left side still Locked, so it turns
        /// false once either side is bought, since buying one side sets the other to Unavailable.
        /// </summary>
        private bool CanPurchaseLeftAugmentation => this._character.SpecializationClass != 0 && this._skill.LeftAugmentationStatus == SkillAugmentationStatus.Locked && this.TotalSpecStonesHeld >= (this._character.Skills.Count<CharacterSkill>((Func<CharacterSkill, bool>)(x => x.ActiveAugmentation != null)) >= 3 ? 2 : 1);

        /// <summary>
        /// Mirror of CanPurchaseLeftAugmentation for the right side, with the same price rule.
        /// </summary>
        private bool CanPurchaseRightAugmentation => this._character.SpecializationClass != 0 && this._skill.RightAugmentationStatus == SkillAugmentationStatus.Locked && this.TotalSpecStonesHeld >= (this._character.Skills.Count<CharacterSkill>((Func<CharacterSkill, bool>)(x => x.ActiveAugmentation != null)) >= 3 ? 2 : 1);

        /// <summary>
        /// Maps the base class to an upgrade-stone id: Archer, Warrior and Bard each have their own
        /// id, and any other class falls through to SERI_UPGRADE_STONE_ITEM_ID.
        /// </summary>
        protected int CurrentCharacterUpgradeStoneItemId
        {
            get => this._character.BaseClass == CharacterBaseClass.Archer ? LITA_UPGRADE_STONE_ITEM_ID : (this._character.BaseClass == CharacterBaseClass.Warrior ? ADRIAN_UPGRADE_STONE_ITEM_ID : (this._character.BaseClass == CharacterBaseClass.Bard ? DOREN_UPGRADE_STONE_ITEM_ID : SERI_UPGRADE_STONE_ITEM_ID));
        }

        /// <summary>
        /// The getter reports only the outer window. The setter sets every element to the same
        /// value, including elements Display later hides, and leaves the progress bars'
        /// ListenForInput untouched.
        /// </summary>
        public bool Visible
        {
            get => this._window.Visible;
            private set
            {
                this._upgradeHighlightCursor.Visible = value;
                this._augmentation1HighlightCursor.Visible = value;
                this._augmentation2HighlightCursor.Visible = value;
                this._window.Visible = value;
                this._augmentation1Window.Visible = value;
                this._augmentation1LockedBackground.SetActive(value);
                this._augmentation2Window.Visible = value;
                this._augmentation2LockedBackground.SetActive(value);
                this._skillNameLabel.Visible = value;
                this._alphaLayer.SetActive(value);
                this._upgradeWindow.Visible = value;
                this._instructions.Visible = value;
                this._upgradeDescriptionLine1.Visible = value;
                this._upgradeDescriptionLine2.Visible = value;
                this._upgradeCostAmount.Visible = value;
                this._upgradeCostIcon.SetActive(value);
                this._upgradeCostLabel.Visible = value;
                this._upgradePurchasedLabel.Visible = value;
                this._augmentation1CostIcon.SetActive(value);
                this._augmentation1CostLabel.Visible = value;
                this._augmentation1CostAmount.Visible = value;
                this._augmentation1NameLabel.Visible = value;
                this._augmentation1DescriptionLine1.Visible = value;
                this._augmentation1DescriptionLine2.Visible = value;
                this._augmentation1DescriptionLine3.Visible = value;
                this._augmentation1DescriptionLine4.Visible = value;
                this._augmentation1PurchasedLabel.Visible = value;
                this._augmentation2CostIcon.SetActive(value);
                this._augmentation2CostLabel.Visible = value;
                this._augmentation2CostAmount.Visible = value;
                this._augmentation2NameLabel.Visible = value;
                this._augmentation2DescriptionLine1.Visible = value;
                this._augmentation2DescriptionLine2.Visible = value;
                this._augmentation2DescriptionLine3.Visible = value;
                this._augmentation2DescriptionLine4.Visible = value;
                this._augmentation2PurchasedLabel.Visible = value;
                this._closeTooltip.Visible = value;
                this._purchaseTooltip.Visible = value;
                this._upgradeProgressBar.Visible = value;
                this._leftAugmentationProgressBar.Visible = value;
                this._rightAugmentationProgressBar.Visible = value;
            }
        }

        /// <summary>
        /// Lays the modal out in a 320 by 240 space centred on (160, 120). Worked numbers: width
        /// 310, windowHeight = 33 + 11*10 + 4 = 147, x = 160 - 155 = 5 and y = 120 - 73 = 47
        /// (integer division). sortingOrder is 32516, and text and icons use sortingOrder + 2 so
        /// they draw above the panel windows.
        /// </summary>
        public SkillMenuUpgradeModal(Action purchaseEventHandler)
        {
            this._purchaseEventHandler = purchaseEventHandler;
            int windowDepth = 15;
            int lineHeight = 11;
            int sortingOrder = 32501 + windowDepth;
            int width = 310;
            int windowHeight = 33 + lineHeight * 10 + 4;
            int x = 160 - width / 2;
            int y = 120 - windowHeight / 2;
            // Both tooltips sit 3 px below the outer window at y 197: Cancel at x 315, the right
            // edge, and the purchase hint at x 5, the left edge.
            this._closeTooltip = new ButtonTooltip(x + width, y + windowHeight + 3, sortingOrder + 2, GameButton.Cancel, "Cancel");
            this._purchaseTooltip = new ButtonTooltip(x, y + windowHeight + 3, sortingOrder + 2, GameButton.Action, "Hold to Purchase", false);
            // Dims the whole 320 by 240 area with 85% black. Its sorting order of 32512 keeps it
            // beneath the modal's own text, icons and cursors.
            this._alphaLayer = TransitionManager.CreateAlphaWindow(0, 0, 320, 240, new Color?(new Color(0.0f, 0.0f, 0.0f, 0.85f)));
            this._alphaLayer.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder - 4;
            // Window depths climb from the outer frame inward: outer 13, upgrade panel 14, left
            // augmentation 15, right augmentation 16.
            this._window = new Window(string.Empty, windowDepth - 2, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
            this._window.ShowFrameAndBackground = true;
            this._window.UpdatePositionAndBounds(x, y, width, windowHeight);
            // headerHeight = 11 + 22 + 2 = 35 covers the title and instructions, and is used only
            // to size the augmentation panels.
            int headerHeight = 11 + lineHeight * 2 + 2;
            int titleY = y + 8;
            this._skillNameLabel = new TextBlock(x + 8, titleY, sortingOrder + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader);
            int instructionsY = titleY + (lineHeight + 2);
            this._instructions = new TextBlock(x + 8, instructionsY, sortingOrder + 2, "Select an upgrade or augmentation to purchase.", GameFont.GetColor(SystemColor.ColorDefault));
            int afterInstructionsY = instructionsY + lineHeight;
            // Traced positions: titleY 55, instructionsY 68, afterInstructionsY 79, so the upgrade
            // panel starts at y 82 with height 22 + 8 + 3 = 33; its frame is drawn one pixel
            // taller.
            int upgradeWindowY = afterInstructionsY + 3;
            int upgradeWindowHeight = lineHeight * 2 + 8 + 3;
            this._upgradeWindow = new Window(string.Empty, windowDepth - 1, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint);
            this._upgradeWindow.ShowFrameAndBackground = true;
            this._upgradeWindow.UpdatePositionAndBounds(x, upgradeWindowY, width, upgradeWindowHeight + 1);
            // The upgrade cursor covers the whole upgrade panel, 310 by 33 at (5, 82).
            this._upgradeHighlightCursor = new HighlightCursor(x, upgradeWindowY, sortingOrder + 1, width, upgradeWindowHeight);
            int upgradeLine1Y = upgradeWindowY + 8;
            // The value is the first upgrade sales-pitch line, drawn in the default colour. For
            // ultimate skills it is the fixed text "Cannot be upgraded." in the disabled colour,
            // and the sales-pitch lines are not read.
            this._upgradeDescriptionLine1 = new StatRow<CharacterSkill, string>(x + 8, upgradeLine1Y, "Upgrade:", s => !s.IsUltimate ? s.UpgradeSalesPitchDescriptionLines[0] : "Cannot be upgraded.", 0, 0, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, windowDepth + 2, s => !s.IsUltimate ? SystemColor.ColorDefault : SystemColor.ColorDisabled);
            int upgradeLine2Y = upgradeLine1Y + lineHeight;
            this._upgradeDescriptionLine2 = new TextBlock(x + 8, upgradeLine2Y, sortingOrder + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            int costIconWidth = 10;
            // With W as the measured width of "Cost:", the label sits at 5 + 310 - 8 - W - 10 - 12
            // = 285 - W and the icon at (285 - W) + W + 10 = 295. So the icon at 295 and the
            // amount at 305 stay fixed, and only the label slides left for a wider font.
            int upgradeCostX = x + width - 8 - GameFont.MeasureStringWidth("Cost:", GameFontType.MenuText, true) - costIconWidth - 12;
            this._upgradeCostLabel = new TextBlock(upgradeCostX, upgradeLine2Y, sortingOrder + 2, "Cost:", GameFont.GetColor(SystemColor.ColorCritical));
            int upgradeCostIconX = upgradeCostX + (GameFont.MeasureStringWidth("Cost:", GameFontType.MenuText, true) + 4 + 6);
            // Starts with a generic stone texture. Display replaces the sprite with the
            // class-specific stone each time it runs.
            this._upgradeCostIcon = SpriteUtility.CreateSprite(upgradeCostIconX, upgradeLine2Y, ResourceUtility.LoadTexture("Icons", "BasicSkillStone"), new Rect?(), sortingOrder + 2);
            int upgradeCostAmountX = upgradeCostIconX + 10;
            this._upgradeCostAmount = new TextBlock(upgradeCostAmountX, upgradeLine2Y, sortingOrder + 2, "1", GameFont.GetColor(SystemColor.ColorDefault));
            // The position is a function of the label's own text, which right-aligns "Purchased"
            // to x + width - 8 = 307.
            this._upgradePurchasedLabel = new TextBlock(s => x + width - 8 - GameFont.MeasureStringWidth(s, false), upgradeLine2Y, sortingOrder + 2, "Purchased", GameFont.GetColor(SystemColor.ColorHeal));
            // The hold-to-charge bar for the upgrade sits at y 108, 7 px below the second upgrade
            // line, and spans 302 px.
            this._upgradeProgressBar = new InteractiveProgressBar(x, upgradeLine2Y + 7, sortingOrder, width - 8, GameButton.Action, "Charge Up", "Skill Purchase", 1f);
            int afterUpgradeY = upgradeLine2Y + lineHeight;
            int augmentationWindowY = afterUpgradeY + 3;
            // height = 147 - 33 - 35 = 79. Both augmentation panels start at y 114 with frames 80
            // tall, ending at 194, the bottom of the outer window (47 + 147).
            int height = windowHeight - upgradeWindowHeight - headerHeight;
            this._augmentation1Window = new Window(string.Empty, windowDepth, WindowCorner.VerticalJoint, WindowCorner.HorizontalJoint, WindowCorner.Plain, WindowCorner.HorizontalJoint);
            this._augmentation1Window.ShowFrameAndBackground = true;
            // Each half is width/2 + 1 = 156 wide. The left half covers x 5 to 161 and the right
            // half starts at x 159, so their frames overlap by two pixels along the shared edge.
            this._augmentation1Window.UpdatePositionAndBounds(x, augmentationWindowY - 1, width / 2 + 1, height + 1);
            this._augmentation1LockedBackground = SpriteUtility.CreateSprite(x + 2, augmentationWindowY + 1, sortingOrder + 1, ResourceUtility.LoadTexture("Menus", "LockedSkillRelief2"), (GameObject) null, "");
            this._augmentation2Window = new Window(string.Empty, windowDepth + 1, WindowCorner.HorizontalJoint, WindowCorner.VerticalJoint, WindowCorner.HorizontalJoint, WindowCorner.Plain);
            this._augmentation2Window.ShowFrameAndBackground = true;
            this._augmentation2Window.UpdatePositionAndBounds(x + width / 2 - 1, augmentationWindowY - 1, width / 2 + 1, height + 1);
            this._augmentation2LockedBackground = SpriteUtility.CreateSprite(x + width / 2 + 1, augmentationWindowY + 1, sortingOrder + 2, ResourceUtility.LoadTexture("Menus", "LockedSkillRelief1"), (GameObject) null, "");
            // The left cursor is 155 wide at x 5, and the right cursor is 157 wide at x 158, so
            // together they cover the joint between the two panels.
            this._augmentation1HighlightCursor = new HighlightCursor(x, augmentationWindowY - 1, sortingOrder + 2, width / 2, height + 1);
            this._augmentation2HighlightCursor = new HighlightCursor(x + width / 2 - 2, augmentationWindowY - 1, sortingOrder + 3, width / 2 + 2, height + 1);
            int augmentationNameY = augmentationWindowY + 8;
            // rightColumnX = 5 + 155 - 2 + 8 = 166. Rows in both columns: name at y 123,
            // description lines at 136, 147, 158 and 169, and cost at 180.
            int rightColumnX = x + width / 2 - 2 + 8;
            this._augmentation1NameLabel = new StatRow<CharacterSkill, string>(x + 8, augmentationNameY, "Option 1:", s => s.LeftAugmentation.Name, 0, 0, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, windowDepth + 2);
            this._augmentation2NameLabel = new StatRow<CharacterSkill, string>(rightColumnX, augmentationNameY, "Option 2:",s => s.RightAugmentation.Name, 0, 0, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault,windowDepth + 2);
            int augmentationLine1Y = augmentationNameY + (lineHeight + 2);
            this._augmentation1DescriptionLine1 = new TextBlock(x + 8, augmentationLine1Y, sortingOrder + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            this._augmentation2DescriptionLine1 = new TextBlock(rightColumnX, augmentationLine1Y, sortingOrder + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            int augmentationLine2Y = augmentationLine1Y + lineHeight;
            this._augmentation1DescriptionLine2 = new TextBlock(x + 8, augmentationLine2Y, sortingOrder + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            this._augmentation2DescriptionLine2 = new TextBlock(rightColumnX, augmentationLine2Y, sortingOrder + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            int augmentationLine3Y = augmentationLine2Y + lineHeight;
            this._augmentation1DescriptionLine3 = new TextBlock(x + 8, augmentationLine3Y, sortingOrder + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            this._augmentation2DescriptionLine3 = new TextBlock(rightColumnX, augmentationLine3Y, sortingOrder + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            int augmentationLine4Y = augmentationLine3Y + lineHeight;
            this._augmentation1DescriptionLine4 = new TextBlock(x + 8, augmentationLine4Y, sortingOrder + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            this._augmentation2DescriptionLine4 = new TextBlock(rightColumnX, augmentationLine4Y, sortingOrder, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            int augmentationCostY = augmentationLine4Y + lineHeight;
            // Each augmentation bar is 155 - 8 = 147 wide at y 186. The left bar starts at x 5 and
            // the right bar at x 160.
            int augmentationProgressWidth = width / 2 - 8;
            this._leftAugmentationProgressBar = new InteractiveProgressBar(x, augmentationCostY + 6, sortingOrder + 2, augmentationProgressWidth, GameButton.Action, "Charge Up", "Skill Purchase", 1f);
            this._rightAugmentationProgressBar = new InteractiveProgressBar(rightColumnX - 6, augmentationCostY + 6, sortingOrder + 2, augmentationProgressWidth, GameButton.Action, "Charge Up", "Skill Purchase", 1f);
            // Left cost row: the label at 130 - W, the icon at 140, the amount at 150, and
            // "Purchased" right-aligned to x 152. The right row uses the same arithmetic as the
            // upgrade row: icon at 295, amount at 305.
            int augmentation1CostX = x + width / 2 - 8 - GameFont.MeasureStringWidth("Cost:", GameFontType.MenuText, true) - costIconWidth - 12;
            this._augmentation1CostLabel = new TextBlock(augmentation1CostX, augmentationCostY, sortingOrder + 2, "Cost:", GameFont.GetColor(SystemColor.ColorCritical));
            int augmentation1CostIconX = augmentation1CostX + (GameFont.MeasureStringWidth("Cost:", GameFontType.MenuText, true) + 4 + 6);
            this._augmentation1CostIcon = SpriteUtility.CreateSprite(augmentation1CostIconX, augmentationCostY, ResourceUtility.LoadTexture("Icons", "SpecSkillStone"), new Rect?(), sortingOrder + 2);
            int augmentation1CostAmountX = augmentation1CostIconX + 10;
            // Left empty here. Display writes the current spec-stone price into both augmentation
            // amounts.
            this._augmentation1CostAmount = new TextBlock(augmentation1CostAmountX, augmentationCostY, sortingOrder + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            this._augmentation1PurchasedLabel = new TextBlock(s => x + width / 2 - 8 - GameFont.MeasureStringWidth(s, false), augmentationCostY, sortingOrder + 2, "Purchased", GameFont.GetColor(SystemColor.ColorHeal));
            int augmentation2CostX = x + width - 8 - GameFont.MeasureStringWidth("Cost:", GameFontType.MenuText, true) - costIconWidth - 12;
            this._augmentation2CostLabel = new TextBlock(augmentation2CostX, augmentationCostY, sortingOrder + 2, "Cost:", GameFont.GetColor(SystemColor.ColorCritical));
            int augmentation2CostIconX = augmentation2CostX + (GameFont.MeasureStringWidth("Cost:", GameFontType.MenuText, true) + 4 + 6);
            this._augmentation2CostIcon = SpriteUtility.CreateSprite(augmentation2CostIconX, augmentationCostY, ResourceUtility.LoadTexture("Icons", "SpecSkillStone"), new Rect?(), sortingOrder + 2);
            int augmentation2CostAmountX = augmentation2CostIconX + 10;
            this._augmentation2CostAmount = new TextBlock(augmentation2CostAmountX, augmentationCostY, sortingOrder + 2, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            this._augmentation2PurchasedLabel = new TextBlock(s => x + width - 8 - GameFont.MeasureStringWidth(s, false), augmentationCostY, sortingOrder + 2, "Purchased", GameFont.GetColor(SystemColor.ColorHeal));
        }

        /// <summary>
        /// Populates the modal for one character's skill. Visible = true runs first because the
        /// setter turns on every element, and the steps below then hide the ones that don't apply.
        /// The selection always restarts on the upgrade panel. _character is assigned before
        /// CurrentCharacterUpgradeStoneItemId is read for the icon.
        /// </summary>
        public void Display(GameActor character, CharacterSkill skill)
        {
            this.Visible = true;
            // UpdateAffordability recomputes _hideCursor at the end of Display, and that later
            // value is the one Update reads.
            this._hideCursor = (skill.LeftAugmentationStatus != SkillAugmentationStatus.Unlocked || skill.RightAugmentationStatus == SkillAugmentationStatus.Unlocked) && (skill.IsUltimate || skill.Upgraded);
            this._upgradeHighlightCursor.Visible = !this._hideCursor;
            this._augmentation1HighlightCursor.Visible = false;
            this._augmentation2HighlightCursor.Visible = false;
            this._skill = skill;
            this._character = character;
            this._selectedWindow = this._upgradeWindow;
            this._skillNameLabel.SetText(skill.Name);
            // The second upgrade line is optional. When the skill has only one line, the TextBlock
            // keeps whatever text it had before and is just hidden, because Visible = true above
            // had turned it on.
            if (skill.UpgradeSalesPitchDescriptionLines.Length > 1)
                this._upgradeDescriptionLine2.SetText(skill.UpgradeSalesPitchDescriptionLines[1]);
            else
                this._upgradeDescriptionLine2.Visible = false;
            // Re-evaluates the row's value lambda for this skill.
            this._upgradeDescriptionLine1.UpdateValue(skill);
            // The cost items show only while an upgrade is still possible. Afterwards the
            // "Purchased" label on the same row takes their place.
            bool showUpgradeCost = !skill.Upgraded && !skill.IsUltimate;
            this._upgradeCostAmount.Visible = showUpgradeCost;
            this._upgradeCostIcon.SetActive(showUpgradeCost);
            // Chooses the icon texture by comparing the resolved item id against the four
            // upgrade-stone constants, so it stays in step with
            // CurrentCharacterUpgradeStoneItemId.
            string resourceName = this.CurrentCharacterUpgradeStoneItemId == LITA_UPGRADE_STONE_ITEM_ID ? "LitaSkillStone" : (this.CurrentCharacterUpgradeStoneItemId == ADRIAN_UPGRADE_STONE_ITEM_ID ? "AdrianSkillStone" : (this.CurrentCharacterUpgradeStoneItemId == DOREN_UPGRADE_STONE_ITEM_ID ? "DorenSkillStone" : "SeriSkillStone"));
            Texture2D texture = ResourceUtility.LoadTexture("Icons", resourceName);
            // Builds a new sprite from the whole texture, with a bottom-left pivot and 16 pixels
            // per unit.
            this._upgradeCostIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, (float) texture.width, (float) texture.height), Vector2.zero, 16f);
            this._upgradeCostLabel.Visible = showUpgradeCost;
            this._upgradePurchasedLabel.Visible = skill.Upgraded;
            // Worked example: if 3 of the character's skills have an ActiveAugmentation, both
            // augmentations cost 2 spec stones; with 0 to 2 they cost 1.
            int specStoneCost = character.Skills.Count<CharacterSkill>((Func<CharacterSkill, bool>)(x => x.ActiveAugmentation != null)) >= 3 ? 2 : 1;
            this._augmentation1NameLabel.UpdateValue(skill);
            // Name rows appear only for a specialization class above None. Otherwise the locked
            // relief sprites cover the panels.
            this._augmentation1NameLabel.Visible = character.SpecializationClass > CharacterSpecializationClass.None;
            this._augmentation1LockedBackground.SetActive(character.SpecializationClass == CharacterSpecializationClass.None);
            this._augmentation1CostAmount.SetText(specStoneCost.ToString());
            string[] leftAugmentationLines = skill.LeftAugmentation.SalesPitchDescriptionLines;
            if (leftAugmentationLines.Length > 3 && character.SpecializationClass != 0)
                this._augmentation1DescriptionLine4.SetText(leftAugmentationLines[3]);
            else
                this._augmentation1DescriptionLine4.Visible = false;
            if (leftAugmentationLines.Length > 2 && character.SpecializationClass != 0)
                this._augmentation1DescriptionLine3.SetText(leftAugmentationLines[2]);
            else
                this._augmentation1DescriptionLine3.Visible = false;
            if (leftAugmentationLines.Length > 1 && character.SpecializationClass != 0)
                this._augmentation1DescriptionLine2.SetText(leftAugmentationLines[1]);
            else
                this._augmentation1DescriptionLine2.Visible = false;
            this._augmentation1DescriptionLine1.SetText(leftAugmentationLines[0]);
            this._augmentation1DescriptionLine1.Visible = character.SpecializationClass > CharacterSpecializationClass.None;
            // The left price shows only while the left side is Locked, the class is nonzero and
            // the right side has not been bought.
            bool showAugmentation1Cost = skill.LeftAugmentationStatus == SkillAugmentationStatus.Locked && character.SpecializationClass != 0 && skill.RightAugmentationStatus != SkillAugmentationStatus.Unlocked;
            this._augmentation1CostAmount.Visible = showAugmentation1Cost;
            this._augmentation1CostIcon.SetActive(showAugmentation1Cost);
            this._augmentation1CostLabel.Visible = showAugmentation1Cost;
            this._augmentation1PurchasedLabel.Visible = skill.LeftAugmentationStatus == SkillAugmentationStatus.Unlocked;
            this._augmentation2NameLabel.UpdateValue(skill);
            this._augmentation2CostAmount.SetText(specStoneCost.ToString());
            this._augmentation2NameLabel.Visible = character.SpecializationClass > CharacterSpecializationClass.None;
            this._augmentation2LockedBackground.SetActive(character.SpecializationClass == CharacterSpecializationClass.None);
            // The right column repeats the left column's rules with the right augmentation's lines
            // and statuses.
            string[] rightAugmentationLines = skill.RightAugmentation.SalesPitchDescriptionLines;
            if (rightAugmentationLines.Length > 3 && character.SpecializationClass != 0)
                this._augmentation2DescriptionLine4.SetText(rightAugmentationLines[3]);
            else
                this._augmentation2DescriptionLine4.Visible = false;
            if (rightAugmentationLines.Length > 2 && character.SpecializationClass != 0)
                this._augmentation2DescriptionLine3.SetText(rightAugmentationLines[2]);
            else
                this._augmentation2DescriptionLine3.Visible = false;
            if (rightAugmentationLines.Length > 1 && character.SpecializationClass != 0)
                this._augmentation2DescriptionLine2.SetText(rightAugmentationLines[1]);
            else
                this._augmentation2DescriptionLine2.Visible = false;
            this._augmentation2DescriptionLine1.SetText(rightAugmentationLines[0]);
            this._augmentation2DescriptionLine1.Visible = character.SpecializationClass > CharacterSpecializationClass.None;
            // Mirror rule: the right price hides once either side is Unlocked.
            bool showAugmentation2Cost = skill.RightAugmentationStatus == SkillAugmentationStatus.Locked && character.SpecializationClass != 0 && skill.LeftAugmentationStatus != SkillAugmentationStatus.Unlocked;
            this._augmentation2CostAmount.Visible = showAugmentation2Cost;
            this._augmentation2CostIcon.SetActive(showAugmentation2Cost);
            this._augmentation2CostLabel.Visible = showAugmentation2Cost;
            this._augmentation2PurchasedLabel.Visible = skill.RightAugmentationStatus == SkillAugmentationStatus.Unlocked;
            // Colours come first, then UpdateSelectedWindow shows the upgrade cursor and arms the
            // upgrade bar only if CanPurchaseUpgrade holds.
            this.UpdateAffordability();
            this.UpdateSelectedWindow(this._selectedWindow);
        }

        /// <summary>
        /// The Visible setter does not change ListenForInput, so all three bars are disarmed here
        /// explicitly. Nothing is destroyed, so Display can show the modal again.
        /// </summary>
        public void Hide()
        {
            this._upgradeProgressBar.ListenForInput = false;
            this._leftAugmentationProgressBar.ListenForInput = false;
            this._rightAugmentationProgressBar.ListenForInput = false;
            this.Visible = false;
        }

        /// <summary>
        /// Gives only audible feedback when Action is pressed. The purchase itself happens when a
        /// held progress bar completes. The buzzer sounds when the selected item is still buyable
        /// in principle but unaffordable; for the upgrade panel the conditions reduce to holding
        /// fewer than one stone. Purchased or Unavailable items produce no sound here.
        /// </summary>
        private void AttemptPurchase()
        {
            if (this._selectedWindow == this._upgradeWindow && !this._skill.Upgraded && (!this._skill.IsUltimate && !this.CanPurchaseUpgrade))
                SoundEffects.PlayBuzzer();
            else if (this._selectedWindow == this._augmentation1Window && this._skill.LeftAugmentationStatus == SkillAugmentationStatus.Locked && !this.CanPurchaseLeftAugmentation)
                SoundEffects.PlayBuzzer();
            else if (this._selectedWindow == this._augmentation2Window && this._skill.RightAugmentationStatus == SkillAugmentationStatus.Locked && !this.CanPurchaseRightAugmentation)
                SoundEffects.PlayBuzzer();
        }

        /// <summary>
        /// Acts on _selectedWindow rather than on which bar finished. This matches because
        /// UpdateSelectedWindow arms only the selected panel's bar.
        /// </summary>
        private void CarryOutPurchase()
        {
            // The price is computed before any status changes in this method.
            int specStoneCost = this._character.Skills.Count<CharacterSkill>((Func<CharacterSkill, bool>) (x => x.ActiveAugmentation != null)) >= 3 ? 2 : 1;
            if (this._selectedWindow == this._upgradeWindow)
            {
                // The upgrade flag is set and one class stone is removed, then the cost items give
                // way to the "Purchased" label.
                this._skill.Upgraded = true;
                MainData.PlayerData.RemoveItem(this.CurrentCharacterUpgradeStoneItemId, 1);
                this._upgradeCostAmount.Visible = false;
                this._upgradeCostIcon.SetActive(false);
                this._upgradeCostLabel.Visible = false;
                this._upgradePurchasedLabel.Visible = true;
                this._purchaseEventHandler();
                this.UpdateAffordability();
            }
            else if (this._selectedWindow == this._augmentation1Window)
            {
                // Buying one augmentation makes the other Unavailable, so both price rows are
                // hidden and CanPurchaseRightAugmentation becomes false.
                this._skill.LeftAugmentationStatus = SkillAugmentationStatus.Unlocked;
                this._skill.RightAugmentationStatus = SkillAugmentationStatus.Unavailable;
                MainData.PlayerData.RemoveItem(SkillMenuUpgradeModal.SPEC_STONE_ITEM_ID, specStoneCost);
                this._augmentation1CostAmount.Visible = false;
                this._augmentation1CostIcon.SetActive(false);
                this._augmentation1CostLabel.Visible = false;
                this._augmentation2CostAmount.Visible = false;
                this._augmentation2CostIcon.SetActive(false);
                this._augmentation2CostLabel.Visible = false;
                this._augmentation1PurchasedLabel.Visible = true;
                this._purchaseEventHandler();
                this.UpdateAffordability();
            }
            else
            {
                // With no recognised selection nothing is bought and the handler is not called.
                if (this._selectedWindow != this._augmentation2Window)
                    return;
                // Mirror of the left branch: the right side becomes Unlocked and the left side
                // Unavailable.
                this._skill.RightAugmentationStatus = SkillAugmentationStatus.Unlocked;
                this._skill.LeftAugmentationStatus = SkillAugmentationStatus.Unavailable;
                MainData.PlayerData.RemoveItem(SkillMenuUpgradeModal.SPEC_STONE_ITEM_ID, specStoneCost);
                this._augmentation1CostAmount.Visible = false;
                this._augmentation1CostIcon.SetActive(false);
                this._augmentation1CostLabel.Visible = false;
                this._augmentation2CostAmount.Visible = false;
                this._augmentation2CostIcon.SetActive(false);
                this._augmentation2CostLabel.Visible = false;
                this._augmentation2PurchasedLabel.Visible = true;
                this._purchaseEventHandler();
                this.UpdateAffordability();
            }
        }

        /// <summary>
        /// Recolours every price and description from the current stone counts and statuses, and
        /// hides all cursors once nothing is left to buy. It never shows cursors;
        /// UpdateSelectedWindow does that.
        /// </summary>
        private void UpdateAffordability()
        {
            // Example: an upgraded skill with its left augmentation Unlocked gives true, since
            // both purchase kinds are used up.
            this._hideCursor = (this._skill.LeftAugmentationStatus == SkillAugmentationStatus.Unlocked || this._skill.RightAugmentationStatus == SkillAugmentationStatus.Unlocked) && (this._skill.IsUltimate || this._skill.Upgraded);
            if (this._hideCursor)
            {
                this._upgradeHighlightCursor.Visible = false;
                this._augmentation1HighlightCursor.Visible = false;
                this._augmentation2HighlightCursor.Visible = false;
            }
            int specStoneCost = this._character.Skills.Count<CharacterSkill>((Func<CharacterSkill, bool>)(x => x.ActiveAugmentation != null)) >= 3 ? 2 : 1;
            Color knockoutColor = GameFont.GetColor(SystemColor.ColorKnockout);
            Color disabledColor = GameFont.GetColor(SystemColor.ColorDisabled);
            Color criticalColor = GameFont.GetColor(SystemColor.ColorCritical);
            Color defaultColor = GameFont.GetColor(SystemColor.ColorDefault);
            // Affordability ignores Upgraded. The descriptions stay in the default colour after an
            // upgrade through the "|| upgraded" terms, and the amount is hidden by then anyway.
            bool canAffordUpgrade = !this._skill.IsUltimate && this.TotalUpgradeStonesHeld >= 1;
            bool upgraded = this._skill.Upgraded;
            this._upgradeCostAmount.SetColor(canAffordUpgrade ? defaultColor : knockoutColor);
            // The "Upgrade:" heading always uses the critical colour. Only the value and the
            // second line switch between default and disabled.
            this._upgradeDescriptionLine1.SetColor(criticalColor);
            this._upgradeDescriptionLine1.SetValueColor(canAffordUpgrade || upgraded ? defaultColor : disabledColor);
            this._upgradeDescriptionLine2.SetColor(canAffordUpgrade || upgraded ? defaultColor : disabledColor);
            // Left-side rule: the heading is critical unless the side is Unavailable. The value
            // and all description lines are default when the side is Unlocked, or Locked with
            // enough spec stones, and disabled otherwise. Example: with 1 spec stone and a price
            // of 2, a Locked side turns grey and its amount takes the knockout colour.
            bool leftAffordable = this._skill.LeftAugmentationStatus == SkillAugmentationStatus.Locked && this.TotalSpecStonesHeld >= specStoneCost;
            bool leftUnlocked = this._skill.LeftAugmentationStatus == SkillAugmentationStatus.Unlocked;
            bool leftUnavailable = this._skill.LeftAugmentationStatus == SkillAugmentationStatus.Unavailable;
            // The amount colour depends only on the stone count against the price, not on the
            // augmentation status.
            this._augmentation1CostAmount.SetColor(this.TotalSpecStonesHeld >= specStoneCost ? defaultColor : knockoutColor);
            this._augmentation1NameLabel.SetColor(leftUnavailable ? disabledColor : criticalColor);
            this._augmentation1NameLabel.SetValueColor(leftUnlocked || !leftUnavailable && leftAffordable ? defaultColor : disabledColor);
            this._augmentation1DescriptionLine1.SetColor(leftUnlocked || !leftUnavailable && leftAffordable ? defaultColor : disabledColor);
            this._augmentation1DescriptionLine2.SetColor(leftUnlocked || !leftUnavailable && leftAffordable ? defaultColor : disabledColor);
            this._augmentation1DescriptionLine3.SetColor(leftUnlocked || !leftUnavailable && leftAffordable ? defaultColor : disabledColor);
            this._augmentation1DescriptionLine4.SetColor(leftUnlocked || !leftUnavailable && leftAffordable ? defaultColor : disabledColor);
            // The right side follows the same colour rule with its own status.
            bool rightAffordable = this._skill.RightAugmentationStatus == SkillAugmentationStatus.Locked && this.TotalSpecStonesHeld >= specStoneCost;
            bool rightUnlocked = this._skill.RightAugmentationStatus == SkillAugmentationStatus.Unlocked;
            bool rightUnavailable = this._skill.RightAugmentationStatus == SkillAugmentationStatus.Unavailable;
            this._augmentation2CostAmount.SetColor(this.TotalSpecStonesHeld >= specStoneCost ? defaultColor : knockoutColor);
            this._augmentation2NameLabel.SetColor(rightUnavailable ? disabledColor : criticalColor);
            this._augmentation2NameLabel.SetValueColor(rightUnlocked || !rightUnavailable && rightAffordable ? defaultColor : disabledColor);
            this._augmentation2DescriptionLine1.SetColor(rightUnlocked || !rightUnavailable && rightAffordable ? defaultColor : disabledColor);
            this._augmentation2DescriptionLine2.SetColor(rightUnlocked || !rightUnavailable && rightAffordable ? defaultColor : disabledColor);
            this._augmentation2DescriptionLine3.SetColor(rightUnlocked || !rightUnavailable && rightAffordable ? defaultColor : disabledColor);
            this._augmentation2DescriptionLine4.SetColor(rightUnlocked || !rightUnavailable && rightAffordable ? defaultColor : disabledColor);
        }

        /// <summary>
        /// Per-frame order: tick the cursors, tick each bar and buy on completion, handle Action or
        /// Cancel, then navigate. Cancel hides the modal and returns before any navigation.
        /// </summary>
        public void Update()
        {
            if (!this._hideCursor)
                this._upgradeHighlightCursor.Update();
            // The augmentation cursors are ticked even when _hideCursor is true.
            // UpdateAffordability has already made them invisible in that case.
            this._augmentation1HighlightCursor.Update();
            this._augmentation2HighlightCursor.Update();
            this._upgradeProgressBar.Update();
            // After buying, the bar stops listening. UpdateSelectedWindow re-arms it only while
            // the purchase is still allowed, which it no longer is for that item.
            if (this._upgradeProgressBar.Completed)
            {
                this.CarryOutPurchase();
                this._upgradeProgressBar.ListenForInput = false;
            }
            this._leftAugmentationProgressBar.Update();
            if (this._leftAugmentationProgressBar.Completed)
            {
                this.CarryOutPurchase();
                this._leftAugmentationProgressBar.ListenForInput = false;
            }
            this._rightAugmentationProgressBar.Update();
            if (this._rightAugmentationProgressBar.Completed)
            {
                this.CarryOutPurchase();
                this._rightAugmentationProgressBar.ListenForInput = false;
            }
            // An Action press also reaches AttemptPurchase, which stays silent for affordable
            // items while the held bar charges.
            if (GameInput.Instance.IsTriggered(GameButton.Action))
                this.AttemptPurchase();
            else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                SoundEffects.PlayCancel();
                this.Hide();
                return;
            }
            // Navigation map: Down goes from upgrade to the left augmentation, Up goes from either
            // augmentation back to upgrade, Right goes left to right, and Left goes right to left.
            // Only the first matching direction, in Down, Up, Right, Left order, is handled per
            // frame, and IsRepeated lets a held direction repeat.
            if (!this._hideCursor)
            {
                Window selectedWindow = (Window) null;
                if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
                {
                    if (this._selectedWindow == this._upgradeWindow)
                        selectedWindow = this._augmentation1Window;
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
                {
                    if (this._selectedWindow != this._upgradeWindow)
                        selectedWindow = this._upgradeWindow;
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right))
                {
                    if (this._selectedWindow == this._augmentation1Window)
                        selectedWindow = this._augmentation2Window;
                }
                else if ((GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left)) && this._selectedWindow == this._augmentation2Window)
                    selectedWindow = this._augmentation1Window;
                // A direction that leaves the selection unchanged plays no sound and changes
                // nothing.
                if (selectedWindow == null)
                    return;
                SoundEffects.PlayCursor();
                this.UpdateSelectedWindow(selectedWindow);
            }
        }

        /// <summary>
        /// Makes exactly one cursor visible and arms at most one bar: the selected panel's bar, and
        /// only when its purchase is currently allowed. The bars of the other panels are disarmed.
        /// </summary>
        private void UpdateSelectedWindow(Window selectedWindow)
        {
            this._selectedWindow = selectedWindow;
            this._upgradeHighlightCursor.Visible = this._selectedWindow == this._upgradeWindow;
            this._augmentation1HighlightCursor.Visible = this._selectedWindow == this._augmentation1Window;
            this._augmentation2HighlightCursor.Visible = this._selectedWindow == this._augmentation2Window;
            this._upgradeProgressBar.ListenForInput = this._selectedWindow == this._upgradeWindow && this.CanPurchaseUpgrade;
            this._leftAugmentationProgressBar.ListenForInput = this._selectedWindow == this._augmentation1Window && this.CanPurchaseLeftAugmentation;
            this._rightAugmentationProgressBar.ListenForInput = this._selectedWindow == this._augmentation2Window && this.CanPurchaseRightAugmentation;
        }

        /// <summary>
        /// Releases the modal's elements: the UI wrappers through Dispose, and raw GameObjects
        /// (icons, relief sprites, alpha layer) through GameObject.Destroy, which Unity carries out
        /// at the end of the frame. The modal must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            this._window.Dispose();
            this._augmentation1Window.Dispose();
            GameObject.Destroy((UnityEngine.Object) this._augmentation1LockedBackground);
            GameObject.Destroy((UnityEngine.Object) this._augmentation2LockedBackground);
            this._augmentation2Window.Dispose();
            this._skillNameLabel.Dispose();
            this._instructions.Dispose();
            GameObject.Destroy((UnityEngine.Object) this._alphaLayer);
            this._upgradeWindow.Dispose();
            this._upgradeDescriptionLine1.Dispose();
            this._upgradeDescriptionLine2.Dispose();
            GameObject.Destroy((UnityEngine.Object) this._upgradeCostIcon);
            this._upgradeCostLabel.Dispose();
            this._upgradeCostAmount.Dispose();
            this._upgradePurchasedLabel.Dispose();
            GameObject.Destroy((UnityEngine.Object) this._augmentation1CostIcon);
            this._augmentation1CostLabel.Dispose();
            this._augmentation1CostAmount.Dispose();
            this._augmentation1NameLabel.Dispose();
            this._augmentation1DescriptionLine1.Dispose();
            this._augmentation1DescriptionLine2.Dispose();
            this._augmentation1DescriptionLine3.Dispose();
            this._augmentation1DescriptionLine4.Dispose();
            this._augmentation1PurchasedLabel.Dispose();
            GameObject.Destroy((UnityEngine.Object) this._augmentation2CostIcon);
            this._augmentation2CostLabel.Dispose();
            this._augmentation2CostAmount.Dispose();
            this._augmentation2NameLabel.Dispose();
            this._augmentation2DescriptionLine1.Dispose();
            this._augmentation2DescriptionLine2.Dispose();
            this._augmentation2DescriptionLine3.Dispose();
            this._augmentation2DescriptionLine4.Dispose();
            this._augmentation2PurchasedLabel.Dispose();
            this._upgradeHighlightCursor.Dispose();
            this._augmentation1HighlightCursor.Dispose();
            this._augmentation2HighlightCursor.Dispose();
            this._upgradeProgressBar.Dispose();
            this._leftAugmentationProgressBar.Dispose();
            this._rightAugmentationProgressBar.Dispose();
            this._closeTooltip.Dispose();
            this._purchaseTooltip.Dispose();
        }
    }
}
