/*
 * Serializable item definition holding display names and description lines (each with an importer
 * copy), stats, prices, usage restrictions and consumable effects. Its icon helpers turn a
 * sprite-sheet column and row into a 16x11 Rect. It also derives a tier label and whether its type
 * is one of the equipment slots.
 */
using System;
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts.Models
{
    [Serializable]
    public class EquippableItem
    {
        public int Id;
        public string EditorName;

        public int BattleAnimationId;
        public int BattleAnimationPayloadFrame;
        public bool BattleAnimationIsScreenScope;

        public int SpriteRow;
        public int SpriteColumn;
        /// <summary>
        /// The icon sheet is treated as 22 rows. Row numbers count from the top, while Unity Rect y
        /// counts up from the bottom, hence the flip in the rect helpers.
        /// </summary>
        private const int TOTAL_ITEM_ICON_SPRITESHEET_ROWS = 22;
        public const int ITEM_ICON_WIDTH = 16;
        public const int ITEM_ICON_HEIGHT = 11;

        public string Name;
        public string Abbreviation;
        public string[] CraftingMatsModalAbbreviationLines;
        public string[] BattleDescriptionLines;
        public string[] ItemMenuDescriptionLines;
        public string[] ShopMenuDescriptionLines;
        public string[] CraftingMenuDescriptionLines;
        public string SpecialStatDescription;

        public string NameForImporter;
        public string AbbreviationForImporter;
        public string[] CraftingMatsModalAbbreviationLinesForImporter;
        public string[] BattleDescriptionLinesForImporter;
        public string[] ItemMenuDescriptionLinesForImporter;
        public string[] ShopMenuDescriptionLinesForImporter;
        public string[] CraftingMenuDescriptionLinesForImporter;
        public string SpecialStatDescriptionForImporter;

        public ItemType ItemType;
        public int Subsort;
        public bool CannotBeUnequipped;

        public int Agility;
        public int Defense;
        public int Power;
        public int Wisdom;
        public int MaxHp;
        public int MaxMp;
        public int Damage;
        public int CriticalHitRate;
        public int CriticalHitMultiplier;
        public int PhysicalDefense;
        public int MagicalDefense;
        public int BlockRate;
        public int BlockStrength;
        public int DodgeRate;
        public int Speed;
        public int MpRegen;

        public int BuyValue;
        public int SellValue;

        public int SwitchId;
        public bool LitaCannotUse;
        public bool AdrianCannotUse;
        public bool DorenCannotUse;
        public bool SeriCannotUse;
        public CharacterBaseClass IntendedUser;
        public int Tier;

        public bool UsableInCombat;
        public bool UsableOutsideOfCombat;
        public int HpRestoreAmount;
        public int HpRestorePercentage;
        public int MpRestoreAmount;
        public int MpRestorePercentage;
        public bool AffectsAllAllies;
        public bool RevivesAllies;
        public int DurationInTurns;
        public bool CuresDebuffs;
        public int AnimationId;
        public bool ChangeIsPermanent;

        public SkillScope Scope;
        public int[] ActorsThatCannotEquipThisItem;

        /// <summary>
        /// Worked example: SpriteColumn 3 and SpriteRow 0 give x = 3 * 16 = 48 and y = (22 - 1) *
        /// 11 = 231, while the last row, 21, gives y = 0.
        /// </summary>
        public Rect SpriteRect
            => new Rect(
                SpriteColumn * ITEM_ICON_WIDTH,
                (TOTAL_ITEM_ICON_SPRITESHEET_ROWS - (SpriteRow + 1)) * ITEM_ICON_HEIGHT,
                16,
                11);

        /// <summary>
        /// In grid terms, x 192 / 16 is column 12 and y 154 / 11 is 14, which is the same rect that
        /// GetIconRect(12, 7) returns.
        /// </summary>
        public static Rect EmptyIconRect => new Rect(192, 154, 16, 11);

        /// <summary>
        /// Uses the same arithmetic as SpriteRect for any column and row, so callers can fetch an
        /// icon without an item instance.
        /// </summary>
        public static Rect GetIconRect(int column, int row)
            => new Rect(
                column * ITEM_ICON_WIDTH,
                (TOTAL_ITEM_ICON_SPRITESHEET_ROWS - (row + 1)) * ITEM_ICON_HEIGHT,
                16,
                11);

        /// <summary>
        /// Tiers 1 to 6 map to the label strings below; 0, negative values and anything above 6
        /// give an empty string.
        /// </summary>
        public string TierDisplayText
            => Tier switch
            {
                6 => "Vl",
                5 => "V",
                4 => "lV",
                3 => "lll",
                2 => "ll",
                1 => "l",
                _ => string.Empty,
            };

        /// <summary>
        /// Only these five slot types count as equippable; every other ItemType value returns
        /// false.
        /// </summary>
        public bool IsEquippable
            => ItemType == ItemType.Weapon
                || ItemType == ItemType.Offhand
                || ItemType == ItemType.Helm
                || ItemType == ItemType.Armor
                || ItemType == ItemType.Accessory;
    }
}
