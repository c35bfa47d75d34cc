/*
 * Names equipment enchantments, numbered from 0 in declaration order, so inserting a member
 * renumbers every member after it. Most members carry a Description attribute with spaced text,
 * such as HPI as "HP I", DamageII as "Damage II", Droprate as "Drop Rate" and Expgain as "EXP
 * Gain". Members without one keep only their own names.
 */
using System.ComponentModel;

namespace Assets.Scripts.Data
{
    public enum Enchantment
    {
        None,
        [Description("HP I")]
        HPI,
        [Description("HP II")]
        HPII,
        [Description("HP III")]
        HPIII,
        [Description("HP IV")]
        HPIV,
        [Description("Damage I")]
        DamageI,
        [Description("Damage II")]
        DamageII,
        [Description("Defense I")]
        DefenseI,
        [Description("Defense II")]
        DefenseII,
        [Description("Crit I")]
        CritI,
        [Description("Crit II")]
        CritII,
        [Description("Crit III")]
        CritIII,
        [Description("Speed I")]
        SpeedI,
        [Description("Speed II")]
        SpeedII,
        [Description("Wisdom I")]
        WisdomI,
        [Description("Wisdom II")]
        WisdomII,
        [Description("MP Regen I")]
        MPRegenI,
        [Description("MP Regen II")]
        MPRegenII,
        [Description("Life Leech I")]
        LifeLeechI,
        [Description("Life Leech II")]
        LifeLeechII,
        [Description("Block Rate I")]
        BlockRateI,
        [Description("Block Rate II")]
        BlockRateII,
        /// <summary>
        /// Dodge has no Description attribute, unlike the members just above it.
        /// </summary>
        Dodge,
        [Description("First Strike")]
        FirstStrike,
        /// <summary>
        /// Of Fire through Greed, only PoisonII carries a Description.
        /// </summary>
        Fire,
        Ice,
        Lightning,
        Poison,
        [Description("Poison II")]
        PoisonII,
        Abyss,
        Blessed,
        Greed,
        [Description("Drop Rate")]
        Droprate,
        [Description("EXP Gain")]
        Expgain
    }
}
