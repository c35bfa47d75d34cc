/*
 * Shows a crafting preview panel for an equippable item in one of three modes. A plain item gets
 * its icon, name, tier label, description and stats. A medicine item gets its icon, name, tier and
 * description plus a "Held:" count read from player data. An upgrade pair gets a row of current
 * icon, current name, arrow, next icon and next name, with stat lines showing gains. The
 * constructor builds every sprite and text block once at fixed offsets. SetItem stores both items,
 * picks the mode, toggles visibility and fills the elements. It calls PopulateAvailableStatLine to
 * hand out stat blocks in order. Two position callbacks derive name x-positions from the fields
 * and sprites SetItem writes.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Items
{
    /// <summary>
    /// Creates all of its sprites and text blocks once in the constructor; afterwards they are only
    /// refilled, moved and shown or hidden, until Dispose releases them.
    /// </summary>
    public class CraftingUpgradePreviewWindow
    {
        /// <summary>
        /// Written by SetItem before any text is set, and read by the two name-position callbacks;
        /// either item may be null.
        /// </summary>
        private EquippableItem _currentItem;
        private EquippableItem _upgradeItem;

        private GameObject _itemIcon;
        private TextBlock _itemName;
        private TextBlock _tierLabel;
        private TextBlock _upgradeItemName;
        private TextBlock _upgradeItemNextName;
        private GameObject _upgradeArrow;
        private GameObject _upgradeItemIcon;
        private GameObject _upgradeItemNextIcon;
        private TextBlock _itemDescriptionLine1;
        private TextBlock _itemDescriptionLine2;
        private TextBlock _itemDescriptionLine3;
        /// <summary>
        /// Its selector maps an item to the player's total count of that item id, or 0 for null;
        /// SetItem shows it only in medicine mode.
        /// </summary>
        private StatRow<EquippableItem, int> _potionsQuantityHeld;
        private LabeledTextBlock _itemStat1;
        private LabeledTextBlock _itemStat2;
        private LabeledTextBlock _itemStat3;
        private LabeledTextBlock _itemStat4;
        private LabeledTextBlock _itemStat5;
        private LabeledTextBlock _itemStat6;
        private bool _canUseSecondDescriptionLine;

        /// <summary>
        /// The left edge as passed in, before the 8-pixel padding the constructor applies locally;
        /// the tier and name callbacks add that padding back themselves.
        /// </summary>
        private int _x;
        private int _width;
        public const int HEIGHT = 69;

        /// <summary>
        /// The getter reads only _itemIcon, which SetItem hides in upgrade mode and when both items
        /// are null. The setter toggles every element at once, including those SetItem hides for
        /// the current mode.
        /// </summary>
        public bool Visible
        {
            get => _itemIcon.activeSelf;
            set
            {
                _itemIcon.SetActive(value);
                _upgradeArrow.SetActive(value);
                _upgradeItemIcon.SetActive(value);
                _upgradeItemNextIcon.SetActive(value);
                _itemName.Visible = value;
                _tierLabel.Visible = value;
                _upgradeItemName.Visible = value;
                _upgradeItemNextName.Visible = value;
                _itemDescriptionLine1.Visible = value;
                _itemDescriptionLine2.Visible = value;
                _itemDescriptionLine3.Visible = value;
                _potionsQuantityHeld.Visible = value;
                _itemStat1.Visible = value;
                _itemStat2.Visible = value;
                _itemStat3.Visible = value;
                _itemStat4.Visible = value;
                _itemStat5.Visible = value;
                _itemStat6.Visible = value;
            }
        }

        /// <summary>
        /// Lays out a header row, three description lines, a held-count row and two columns of
        /// three stat blocks, all starting empty and filled later by SetItem.
        /// </summary>
        public CraftingUpgradePreviewWindow(int x, int y, int z, int width, bool canUseSecondDescriptionLine = true)
        {
            _x = x;
            _width = width;
            _canUseSecondDescriptionLine = canUseSecondDescriptionLine;
            // Shifts the local x and y inward by 8 pixels of padding; the fields keep the unpadded
            // values.
            x = (x + 8);
            y = (y + 8);
            const int lineHeight = 10;

            // Right-aligns the tier text against the padded right edge: with _x 100, width 200 and
            // text 30 pixels wide, the text starts at 100 + 200 - 8 - 30 = 262.
            _tierLabel = new TextBlock(s => _x + width - 8 - GameFont.MeasureStringWidth(s, false), y, z, string.Empty, GameFont.GetColor(SystemColor.ColorCritical));
            _itemIcon = SpriteUtility.CreateSprite((x - 1), y + 8, z + 1, (Sprite)null);
            _itemName = new TextBlock(x + 18, y, z, string.Empty, GameFont.GetColor(SystemColor.ColorCritical));

            // The current and next name blocks take their x from callbacks, because their position
            // depends on icon and text widths known only after SetItem runs.
            _upgradeItemName = new TextBlock(s => GetCurrentItemNameTextPosition(), y, z, string.Empty);
            _upgradeItemIcon = SpriteUtility.CreateSprite(x, y + 8, z + 1, (Sprite)null);
            _upgradeArrow = SpriteUtility.CreateSprite(x, y - 2, z + 1, ResourceUtility.LoadTexture("Menus", "UpgradeArrow"));
            _upgradeItemNextIcon = SpriteUtility.CreateSprite(x, y + 8, z + 1, (Sprite)null);
            _upgradeItemNextName = new TextBlock(s => GetUpgradeItemNameTextPosition(), y, z, string.Empty, GameFont.GetColor(SystemColor.ColorCritical));
            // Relative to the padded top y0, the description lines sit at y0+15, y0+25 and y0+35,
            // and the held row at y0+45.
            y += lineHeight + 5;
            _itemDescriptionLine1 = new TextBlock(x, y, z, string.Empty);

            y += lineHeight;
            _itemDescriptionLine2 = new TextBlock(x, y, z, string.Empty);

            y += lineHeight;
            const int descriptionMargin = 3;
            var y2 = y + descriptionMargin;
            _itemDescriptionLine3 = new TextBlock(x, y, z, string.Empty);

            y += lineHeight;
            // The label column is sized to the measured width of "Held:" so that the value follows
            // right after it.
            _potionsQuantityHeld = new StatRow<EquippableItem, int>(x, y, "Held:", i => i == null ? 0 : MainData.PlayerData.TotalOfItem(i.Id), GameFont.MeasureStringWidth("Held:", true), 0, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, z - 32501);

            y = y2;
            _itemStat1 = new LabeledTextBlock(x, y, z, string.Empty, string.Empty, SystemColor.ColorCritical, SystemColor.ColorDefault);
            y += lineHeight;
            _itemStat2 = new LabeledTextBlock(x, y, z, string.Empty, string.Empty, SystemColor.ColorCritical, SystemColor.ColorDefault);
            y += lineHeight;
            _itemStat5 = new LabeledTextBlock(x, y, z, string.Empty, string.Empty, SystemColor.ColorCritical, SystemColor.ColorDefault);

            // The second stat column starts halfway across the padded width, at the same three row
            // heights as the first.
            x += width / 2;
            y = y2;
            _itemStat3 = new LabeledTextBlock(x, y, z, string.Empty, string.Empty, SystemColor.ColorCritical, SystemColor.ColorDefault);
            y += lineHeight;
            _itemStat4 = new LabeledTextBlock(x, y, z, string.Empty, string.Empty, SystemColor.ColorCritical, SystemColor.ColorDefault);
            y += lineHeight;
            _itemStat6 = new LabeledTextBlock(x, y, z, string.Empty, string.Empty, SystemColor.ColorCritical, SystemColor.ColorDefault);
        }

        /// <summary>
        /// Returns the pixel x where the current item's name begins in upgrade mode. It is the
        /// padded left edge, moved past the current icon plus a 3-pixel gap when an item and its
        /// sprite exist. With _x 100 and a 16-pixel icon it returns 108 + 16 + 3 = 127, matching
        /// where SetItem places the icon.
        /// </summary>
        private int GetCurrentItemNameTextPosition()
        {
            const int iconSeperator = 3;
            var result = _x + 8;
            if (_currentItem != null)
            {
                var currentIconSprite = _upgradeItemIcon == null ? null : _upgradeItemIcon.GetComponent<SpriteRenderer>().sprite;
                result += currentIconSprite == null ? 0 : (int)currentIconSprite.rect.width + iconSeperator;
            }
            return result;
        }

        /// <summary>
        /// Recovers the next icon's pixel x from its world position by multiplying by 16, the
        /// inverse of the 0.0625 factor SetItem uses. It then adds the icon width and a 3-pixel
        /// gap; with no upgrade item it returns 0.
        /// </summary>
        private int GetUpgradeItemNameTextPosition()
        {
            if (_upgradeItem == null) return 0;
            const int iconSeperator = 3;
            return (int)(_upgradeItemNextIcon.transform.position.x * 16) + iconSeperator + (int)_upgradeItemNextIcon.GetComponent<SpriteRenderer>().sprite.rect.width;
        }

        /// <summary>
        /// Chooses one mode by checking in order: both items null hides everything; a medicine
        /// current item wins even when an upgrade item is given; any upgrade item gives the
        /// comparison row; otherwise a single current item is shown.
        /// </summary>
        public void SetItem(EquippableItem currentItem, EquippableItem upgradeItem)
        {
            _currentItem = currentItem;
            _upgradeItem = upgradeItem;
            // Hidden up front so that every mode except medicine leaves the held count off.
            _potionsQuantityHeld.Visible = false;
            if (currentItem == null && upgradeItem == null)
            {
                _itemIcon.SetActive(false);
                _tierLabel.Visible = false;
                _itemName.Visible = false;
                _upgradeItemIcon.SetActive(false);
                _upgradeItemNextIcon.SetActive(false);
                _upgradeArrow.SetActive(false);
                _upgradeItemName.Visible = false;
                _upgradeItemNextName.Visible = false;
                _itemDescriptionLine1.Visible = false;
                _itemDescriptionLine2.Visible = false;
                _itemDescriptionLine3.Visible = false;
                _potionsQuantityHeld.Visible = false;
                _itemStat1.Visible = false;
                _itemStat2.Visible = false;
                _itemStat3.Visible = false;
                _itemStat4.Visible = false;
                _itemStat5.Visible = false;
                _itemStat6.Visible = false;
                return;
            }
            const int iconSeperator = 3;
            const int secondaryAttributeDivider = 28;
            // Each icon is cut from this sheet using the item's SpriteRect, with a bottom-left
            // pivot at 16 pixels per unit. That density is why pixel x-values are scaled by 0.0625
            // when they are turned into world positions.
            var spriteSheet = ResourceUtility.LoadTexture("Icons", "ItemIcons");

            // Medicine mode uses the single-item header, all three description lines and the held
            // count, and hides the comparison row and every stat block.
            if (currentItem != null && currentItem.ItemType == ItemType.Medicine)
            {
                _upgradeItemIcon.SetActive(false);
                _upgradeItemNextIcon.SetActive(false);
                _upgradeArrow.SetActive(false);
                _upgradeItemName.Visible = false;
                _upgradeItemNextName.Visible = false;

                _itemStat1.Visible = false;
                _itemStat2.Visible = false;
                _itemStat3.Visible = false;
                _itemStat4.Visible = false;
                _itemStat5.Visible = false;
                _itemStat6.Visible = false;
                _itemIcon.SetActive(true);
                _itemIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(spriteSheet, currentItem.SpriteRect, Vector2.zero, 16);

                _itemName.Visible = true;
                _itemName.SetText(currentItem.Name);
                _tierLabel.Visible = true;
                // Tiers outside 1 to 4 give an empty label.
                var tierText = currentItem.Tier == 1 ? "Tier l"
                           : currentItem.Tier == 2 ? "Tier ll"
                           : currentItem.Tier == 3 ? "Tier lll"
                           : currentItem.Tier == 4 ? "Tier lV"
                           : string.Empty;
                _tierLabel.SetText(tierText ?? "");
                _potionsQuantityHeld.Visible = true;
                _potionsQuantityHeld.UpdateValue(currentItem, false);

                var descriptionLines = currentItem.CraftingMenuDescriptionLines;
                if (descriptionLines.Length >= 3)
                {
                    _itemDescriptionLine3.Visible = true;
                    _itemDescriptionLine3.SetText(descriptionLines[2]);
                }
                else
                {
                    _itemDescriptionLine3.Visible = false;
                }

                if (descriptionLines.Length >= 2)
                {
                    _itemDescriptionLine2.Visible = true;
                    _itemDescriptionLine2.SetText(descriptionLines[1]);
                }
                else
                {
                    _itemDescriptionLine2.Visible = false;
                }

                if (descriptionLines.Length >= 1)
                {
                    _itemDescriptionLine1.Visible = true;
                    _itemDescriptionLine1.SetText(descriptionLines[0]);
                }
                else
                {
                    _itemDescriptionLine1.Visible = false;
                }

                return;
            }
            // Upgrade mode builds the header row left to right in pixels. Each element is placed
            // at the running x, which then advances by that element's width plus a 3-pixel gap.
            if (upgradeItem != null)
            {
                _itemName.Visible = false;
                _itemIcon.SetActive(false);
                _tierLabel.Visible = false;
                _potionsQuantityHeld.Visible = false;
                _itemDescriptionLine3.Visible = false;

                var iconX = _x + 8;

                // With no current item the first icon is skipped, and the name "None" starts
                // directly at the padded left edge.
                _upgradeItemIcon.SetActive(currentItem != null);
                if (currentItem != null)
                {
                    _upgradeItemIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(spriteSheet, currentItem.SpriteRect, Vector2.zero, 16);
                    // Converts the pixel x to world units; 108 pixels becomes 6.75.
                    _upgradeItemIcon.transform.position = new Vector3(iconX * 0.0625f, _upgradeItemIcon.transform.position.y);
                    iconX += (int)_upgradeItemIcon.GetComponent<SpriteRenderer>().sprite.rect.width + iconSeperator;
                }

                _upgradeItemName.Visible = true;
                // The text must be set before TextWidth is read on the next step, so that the
                // advance uses the new name's width.
                _upgradeItemName.SetText(currentItem == null ? "None" : currentItem.Name);

                // Worked example: x 127 after a 16-pixel icon, plus a 40-pixel name and a 3-pixel
                // gap, gives the arrow x 170 (world 10.625).
                iconX += _upgradeItemName.TextWidth + iconSeperator;
                _upgradeArrow.SetActive(true);
                _upgradeArrow.transform.position = new Vector3(iconX * 0.0625f, _upgradeArrow.transform.position.y);

                iconX += (int)_upgradeArrow.GetComponent<SpriteRenderer>().sprite.rect.width + iconSeperator;
                _upgradeItemNextIcon.SetActive(true);
                // The next icon's sprite and position are assigned before its name text is set,
                // because GetUpgradeItemNameTextPosition reads both.
                _upgradeItemNextIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(spriteSheet, upgradeItem.SpriteRect, Vector2.zero, 16);
                _upgradeItemNextIcon.transform.position = new Vector3(iconX * 0.0625f, _upgradeItemNextIcon.transform.position.y);

                iconX += (int)_upgradeItemNextIcon.GetComponent<SpriteRenderer>().sprite.rect.width + iconSeperator;
                _upgradeItemNextName.Visible = true;
                // Only a tier-4 upgrade gets the critical color; every other tier uses the default
                // color.
                _upgradeItemNextName.SetColor(GameFont.GetColor(upgradeItem.Tier == 4 ? SystemColor.ColorCritical : SystemColor.ColorDefault));
                _upgradeItemNextName.SetText(upgradeItem.Name);

                var descriptionLines = currentItem == null ? new string[0] : currentItem.CraftingMenuDescriptionLines;
                if (descriptionLines.Length >= 2)
                {
                    _itemDescriptionLine2.Visible = true;
                    _itemDescriptionLine2.SetText(descriptionLines[1]);
                }
                else
                {
                    _itemDescriptionLine2.Visible = false;
                }
                if (descriptionLines.Length >= 1)
                {
                    _itemDescriptionLine1.Visible = true;
                    _itemDescriptionLine1.SetText(descriptionLines[0]);
                }
                else
                {
                    _itemDescriptionLine1.Visible = false;
                }

                // All six blocks are hidden first, and only the ones PopulateAvailableStatLine
                // fills are shown again.
                _itemStat1.Visible = false;
                _itemStat2.Visible = false;
                _itemStat3.Visible = false;
                _itemStat4.Visible = false;
                _itemStat5.Visible = false;
                _itemStat6.Visible = false;

                // Only four blocks are offered. They fill in call order: stat1 and stat2 down the
                // left column, then stat3 and stat4 down the right. Any stat after the fourth
                // non-zero one is dropped.
                var availableStatLines = new[] { _itemStat1, _itemStat2, _itemStat3, _itemStat4 }.ToList();

                // Counts only accessory tiers; for other item types both values are 0 and the line
                // is skipped.
                PopulateAvailableStatLine(availableStatLines, "Max Enchantments:", currentItem != null && currentItem.ItemType == ItemType.Accessory ? currentItem.Tier : 0, upgradeItem.ItemType == ItemType.Accessory ? upgradeItem.Tier : 0, 0);
                PopulateAvailableStatLine(availableStatLines, "Damage:", currentItem == null ? 0 : currentItem.Damage, upgradeItem == null ? 0 : upgradeItem.Damage, 0);
                PopulateAvailableStatLine(availableStatLines, "Physical Defense:", currentItem == null ? 0 : currentItem.PhysicalDefense, upgradeItem == null ? 0 : upgradeItem.PhysicalDefense, 0);
                PopulateAvailableStatLine(availableStatLines, "Magical Defense:", currentItem == null ? 0 : currentItem.MagicalDefense, upgradeItem == null ? 0 : upgradeItem.MagicalDefense, 0);
                // The short attribute labels get a label width of 28, while the longer labels pass
                // 0.
                PopulateAvailableStatLine(availableStatLines, "PWR:", currentItem == null ? 0 : currentItem.Power, upgradeItem == null ? 0 : upgradeItem.Power, secondaryAttributeDivider);
                PopulateAvailableStatLine(availableStatLines, "DEF:", currentItem == null ? 0 : currentItem.Defense, upgradeItem == null ? 0 : upgradeItem.Defense, secondaryAttributeDivider);
                PopulateAvailableStatLine(availableStatLines, "AGI:", currentItem == null ? 0 : currentItem.Agility, upgradeItem == null ? 0 : upgradeItem.Agility, secondaryAttributeDivider);
                PopulateAvailableStatLine(availableStatLines, "WIS:", currentItem == null ? 0 : currentItem.Wisdom, upgradeItem == null ? 0 : upgradeItem.Wisdom, secondaryAttributeDivider);

                // These values get a % suffix on the current value only; the gain text has none.
                PopulateAvailableStatLine(availableStatLines, "Critical Rate:", currentItem == null ? 0 : currentItem.CriticalHitRate, upgradeItem == null ? 0 : upgradeItem.CriticalHitRate, 0, isPercentage: true);
                PopulateAvailableStatLine(availableStatLines, "Critical Power:", currentItem == null ? 0 : currentItem.CriticalHitMultiplier, upgradeItem == null ? 0 : upgradeItem.CriticalHitMultiplier, 0, isPercentage: true);
                PopulateAvailableStatLine(availableStatLines, "Block Rate:", currentItem == null ? 0 : currentItem.BlockRate, upgradeItem == null ? 0 : upgradeItem.BlockRate, 0, isPercentage: true);
                PopulateAvailableStatLine(availableStatLines, "Block Str:", currentItem == null ? 0 : currentItem.BlockStrength, upgradeItem == null ? 0 : upgradeItem.BlockStrength, 0, isPercentage: true);
                PopulateAvailableStatLine(availableStatLines, "Dodge Rate:", currentItem == null ? 0 : currentItem.DodgeRate, upgradeItem == null ? 0 : upgradeItem.DodgeRate, 0, isPercentage: true);

                PopulateAvailableStatLine(availableStatLines, "Speed:", currentItem == null ? 0 : currentItem.Speed, upgradeItem == null ? 0 : upgradeItem.Speed, 0);
                PopulateAvailableStatLine(availableStatLines, "MP Regen:", currentItem == null ? 0 : currentItem.MpRegen, upgradeItem == null ? 0 : upgradeItem.MpRegen, 0);
                return;
            }
            // Single-item mode shows the header, tier and first two description lines, with stats
            // but no held count.
            if (currentItem != null)
            {
                _itemDescriptionLine3.Visible = false;
                _upgradeItemIcon.SetActive(false);
                _upgradeItemNextIcon.SetActive(false);
                _upgradeArrow.SetActive(false);
                _upgradeItemName.Visible = false;
                _upgradeItemNextName.Visible = false;

                _itemStat1.Visible = false;
                _itemStat2.Visible = false;
                _itemStat3.Visible = false;
                _itemStat4.Visible = false;
                _itemStat5.Visible = false;
                _itemStat6.Visible = false;
                _itemIcon.SetActive(true);
                _itemIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(spriteSheet, currentItem.SpriteRect, Vector2.zero, 16);

                _itemName.Visible = true;
                _itemName.SetText(currentItem.Name);
                _tierLabel.Visible = true;
                var tierText = currentItem.Tier == 1 ? "Tier l"
                           : currentItem.Tier == 2 ? "Tier ll"
                           : currentItem.Tier == 3 ? "Tier lll"
                           : currentItem.Tier == 4 ? "Tier lV"
                           : string.Empty;
                _tierLabel.SetText(tierText ?? "");

                var descriptionLines = currentItem.CraftingMenuDescriptionLines;
                if (descriptionLines.Length >= 2)
                {
                    _itemDescriptionLine2.Visible = true;
                    _itemDescriptionLine2.SetText(descriptionLines[1]);
                }
                else
                {
                    _itemDescriptionLine2.Visible = false;
                }
                if (descriptionLines.Length >= 1)
                {
                    _itemDescriptionLine1.Visible = true;
                    _itemDescriptionLine1.SetText(descriptionLines[0]);
                }
                else
                {
                    _itemDescriptionLine1.Visible = false;
                }


                var availableStatLines = new[] { _itemStat1, _itemStat2, _itemStat3, _itemStat4 }.ToList();

                // A null new value means no comparison, so no gain text is shown and every
                // non-zero stat is listed with its value alone.
                PopulateAvailableStatLine(availableStatLines, "Damage:", currentItem.Damage, null, 0);
                PopulateAvailableStatLine(availableStatLines, "Physical Defense:", currentItem.PhysicalDefense, null, 0);
                PopulateAvailableStatLine(availableStatLines, "Magical Defense:", currentItem.MagicalDefense, null, 0);
                PopulateAvailableStatLine(availableStatLines, "PWR:", currentItem.Power, null, secondaryAttributeDivider);
                PopulateAvailableStatLine(availableStatLines, "DEF:", currentItem.Defense, null, secondaryAttributeDivider);
                PopulateAvailableStatLine(availableStatLines, "AGI:", currentItem.Agility, null, secondaryAttributeDivider);
                PopulateAvailableStatLine(availableStatLines, "WIS:", currentItem.Wisdom, null, secondaryAttributeDivider);

                PopulateAvailableStatLine(availableStatLines, "Critical Rate:", currentItem.CriticalHitRate, null, 0, isPercentage: true);
                PopulateAvailableStatLine(availableStatLines, "Critical Power:", currentItem.CriticalHitMultiplier, null, 0, isPercentage: true);
                PopulateAvailableStatLine(availableStatLines, "Block Rate:", currentItem.BlockRate, null, 0, isPercentage: true);
                PopulateAvailableStatLine(availableStatLines, "Block Strength:", currentItem.BlockStrength, null, 0, isPercentage: true);
                PopulateAvailableStatLine(availableStatLines, "Dodge Rate:", currentItem.DodgeRate, null, 0, isPercentage: true);

                PopulateAvailableStatLine(availableStatLines, "Speed:", currentItem.Speed, null, 0);
                PopulateAvailableStatLine(availableStatLines, "MP Regen:", currentItem.MpRegen, null, 0);
            }
        }

        /// <summary>
        /// Fills the first free block with one stat and removes that block from the list, so later
        /// calls fill the next slot. It returns without consuming a block when the stat is zero on
        /// both sides or when no blocks remain.
        /// </summary>
        private void PopulateAvailableStatLine(System.Collections.Generic.List<LabeledTextBlock> availableStatLines, string statName, int statValue, int? newValue, int labelWidth, bool isPercentage = false)
        {
            if ((statValue == 0 && (!newValue.HasValue || newValue.Value == 0)) || availableStatLines.Count == 0) return;
            // The gain is new minus current and is shown only when positive: current 5 and new 8
            // shows "5" with "+3"; new 3 gives -2 and an empty gain.
            var changeStatValue = !newValue.HasValue ? 0 : newValue.Value - statValue;
            var statValueDisplay = statValue + (isPercentage ? "%" : string.Empty);
            availableStatLines[0].SetLabel(statName);
            availableStatLines[0].SetLabelWidth(labelWidth);
            availableStatLines[0].SetValue(statValueDisplay, changeStatValue > 0 ? "+" + changeStatValue : "");
            availableStatLines[0].Visible = true;
            availableStatLines.RemoveAt(0);
        }

        /// <summary>
        /// Destroys the four sprite GameObjects through Unity and disposes each text block and the
        /// held-count row.
        /// </summary>
        public void Dispose()
        {
            UnityEngine.Object.Destroy(_itemIcon);
            UnityEngine.Object.Destroy(_upgradeItemIcon);
            UnityEngine.Object.Destroy(_upgradeArrow);
            UnityEngine.Object.Destroy(_upgradeItemNextIcon);
            _itemName.Dispose();
            _tierLabel.Dispose();
            _upgradeItemName.Dispose();
            _upgradeItemNextName.Dispose();
            _upgradeItemName.Dispose();
            _itemDescriptionLine1.Dispose();
            _itemDescriptionLine2.Dispose();
            _itemDescriptionLine3.Dispose();
            _potionsQuantityHeld.Dispose();
            _itemStat1.Dispose();
            _itemStat2.Dispose();
            _itemStat3.Dispose();
            _itemStat4.Dispose();
            _itemStat5.Dispose();
            _itemStat6.Dispose();
        }
    }
}
