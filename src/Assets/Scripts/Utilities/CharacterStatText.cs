/*
 * Holds fixed tooltip strings for the character stat screen: first the descriptions of the four
 * primary stats, then those of the derived combat stats.
 */
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    public sealed class CharacterStatText
    {
        /// <summary>
        /// Primary stat descriptions: each string lists the derived stats that the primary stat
        /// raises.
        /// </summary>
        public const string PwrDescription = "Increases physical power, magical attack power, and healing power.";
        public const string DefDescription = "Increases hit points and defense.";
        public const string AgiDescription = "Increases speed, chance to land critical strikes, and dodge rate.";
        public const string WisDescription = "Increases mana points, mana regeneration, and critical hit damage.";
        /// <summary>
        /// Used in place of WisDescription for berserkers, who have rage instead of MP. So mana
        /// points and mana regeneration are left out and rage generation is named instead.
        /// </summary>
        public const string BerserkerWisDescription = "Increases rage generation and critical hit damage.";

        /// <summary>
        /// Derived stat descriptions follow; each names what the stat itself controls rather than
        /// what raises it.
        /// </summary>
        public const string PhysicalDamageDescription = "Determines the damage of physical attacks and skills.";
        public const string MagicalDamageDescription = "Determines the damage of magic attacks, magic skills, and healing skills.";
        public const string CriticalHitRateDescription = "The chance that an attack or skill will be a critical hit, dealing bonus damage.";
        public const string CriticalHitPowerDescription = "The amount damage will be increased by when dealing a critical hit.";
        public const string PhysicalDefenseDescription = "Mitigates incoming damage from physical damage sources.";
        public const string MagicDefenseDescription = "Mitigates incoming damage from magic damage sources.";
        public const string BlockRateDescription = "The chance that incoming damage will be blocked, reducing the damage.";
        public const string BlockStrengthDescription = "The amount that incoming damage will be reduced by when blocked.";
        public const string DodgeRateDescription = "The chance that incoming damage will be dodged, evading all damage.";
        public const string SpeedDescription = "Increases the position in the turn order.";
        /// <summary>
        /// One description serves both resource kinds, MP and rage, so it reads correctly for every
        /// class.
        /// </summary>
        public const string MpRegenDescription = "The amount of MP or rage gained per round.";
    }

}
