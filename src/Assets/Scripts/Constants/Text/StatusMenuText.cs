/*
 * Holds the fixed labels for the character and enemy status screens as const strings: stat labels,
 * section headers, equipment slots, AI behavior blurbs and injury text. Nothing is computed here.
 * LevelLabel is the only string that needs formatting.
 */
namespace Assets.Scripts.Constants.Text
{
    /// <summary>
    /// A list of strings that contain text and formatting information for character, enemy, and miscellaneous status screen text elements
    /// </summary>
    public sealed class StatusMenuText
    {
        /// <summary>
        /// These four header values repeat their own constant names instead of reading as display
        /// text with a colon.
        /// </summary>
        public const string StatsHeaderLabel = "StatsHeaderLabel";
        public const string DefenseHeaderLabel = "DefenseHeaderLabel";
        public const string OffenseHeaderLabel = "OffenseHeaderLabel";
        public const string UtilityHeaderLabel = "UtilityHeaderLabel";
        /// <summary>
        /// {0} takes the level. For example, string.Format(LevelLabel, 12) gives "Level: 12".
        /// </summary>
        public const string LevelLabel = "Level: {0}";
        public const string HpLabel = "HP:";
        public const string MpLabel = "MP:";
        public const string PowerStatAbbreviatedLabel = "PWR:";
        /// <summary>
        /// Each stat has up to three forms: an abbreviation with a colon for the status list, a
        /// LevelUp form without the colon, and the full word.
        /// </summary>
        public const string LevelUpPowerStatAbbreviatedLabel = "PWR";
        public const string PowerStatLabel = "Power";
        public const string DefenseStatAbbreviatedLabel = "DEF:";
        public const string LevelUpDefenseStatAbbreviatedLabel = "DEF";
        public const string DefenseStatLabel = "Defense";
        public const string AgilityStatAbbreviatedLabel = "AGI:";
        public const string LevelUpAgilityStatAbbreviatedLabel = "AGI";
        public const string AgilityStatLabel = "Agility";
        public const string WisdomStatAbbreviatedLabel = "WIS:";
        public const string LevelUpWisdomStatAbbreviatedLabel = "WIS";
        public const string WisdomStatLabel = "Wisdom";
        public const string PhysicalDamageLabel = "Physical Damage:";
        public const string MagicalDamageLabel = "Magical Damage:";
        public const string CriticalHitRateLabel = "Critical Hit Rate:";
        public const string CriticalHitPowerLabel = "Critical Hit Power:";
        public const string ExperienceAbbreviatedLabel = "Exp:";
        public const string PhysicalDefenseLabel = "Physical Defense:";
        public const string MagicalDefenseLabel = "Magical Defense:";
        public const string BlockRateLabel = "Block Rate:";
        public const string BlockStrengthLabel = "Block Strength:";
        public const string DodgeRateLabel = "Dodge Rate:";
        public const string SpeedLabel = "Speed:";
        public const string MpRegenLabel = "MP Regen:";
        public const string RageRegenLabel = "Rage Regen:";
        public const string RageLabel = "Rage:";
        public const string DamageLabel = "Damage:";
        public const string HealingLabel = "Healing:";
        public const string MpCostLabel = "MP Cost:";
        /// <summary>
        /// "??" is a fixed text that can be shown in place of stat values.
        /// </summary>
        public const string HiddenStatsLabel = "??";
        public const string StatusEffectsLabel1 = "Effects";
        public const string StatusEffectsLabel2 = "Status Effects";
        /// <summary>
        /// The AI descriptions are short fixed phrases with no placeholder, one for each of five
        /// behavior types.
        /// </summary>
        public const string AIAssassinDescription = "Attacks weakest target";
        public const string AIBossDescription = "Complex patterns";
        public const string AIDisablerDescription = "Disables targets";
        public const string AISupportDescription = "Heals allies";
        public const string AIBasicDescription = "Randomly attacks";

        public const string EquipmentLabelWeapon = "Weapon:";
        public const string EquipmentLabelOffhand = "Offhand:";
        public const string EquipmentLabelHelmet = "Helm:";
        public const string EquipmentLabelArmor = "Armor:";
        public const string EquipmentLabelAccessory = "Accessory:";
        public const string TargetScopeOne = "One";
        public const string TargetScopeAll = "All";
        /// <summary>
        /// This matches StatusEffectText.DeathInjuryName. InjuryInformation repeats that file's
        /// penalty sentence and adds how to remove the injury.
        /// </summary>
        public const string InjuryName = "Injury";
        public const string InjuryInformation = "PWR and AGI lowered by 5%. Injuries can be removed by innkeepers.";
    }
}
