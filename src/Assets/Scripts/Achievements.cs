/*
 * Lists the game's achievements. Every member but None carries its platform name in a Description
 * attribute.
 */
using System.ComponentModel;

namespace Assets.Scripts
{
    /// <summary>
    /// The game's achievements; each one's description is its name on the platform.
    /// </summary>
    public enum Achievements
    {
        /// <summary>
        /// None is 0, the enum's default value, and carries no Description, so it stands for no
        /// achievement on the platform.
        /// </summary>
        None,
        /// <summary>
        /// Each platform name is "ACH_" followed by the member's name in upper case with
        /// underscores between its words. For example, AcquireEveryEnchantment becomes
        /// ACH_ACQUIRE_EVERY_ENCHANTMENT, so a new member's string can be checked against this
        /// pattern.
        /// </summary>
        [Description("ACH_ACQUIRE_EVERY_ENCHANTMENT")]
        AcquireEveryEnchantment,
        [Description("ACH_BREAK_STONE_CURSE")]
        BreakStoneCurse,
        [Description("ACH_COLLECT_ALL_BOUNTIES")]
        CollectAllBounties,
        [Description("ACH_COMPLETE_ALL_SIDE_QUESTS")]
        CompleteAllSideQuests,
        [Description("ACH_DEAL_HIGH_DAMAGE_WITH_SINGLE_ATTACK")]
        DealHighDamageWithSingleAttack,
        [Description("ACH_DEFEAT_A_VAMPIRE")]
        DefeatAVampire,
        [Description("ACH_DIVE_LOTS")]
        DiveLots,
        [Description("ACH_FIGHT_ALL_BATTLES_ON_EXPERT_MODE")]
        FightAllBattlesOnExpertMode,
        [Description("ACH_FIND_ALL_RELICS")]
        FindAllRelics,
        [Description("ACH_GATHER_LOTS")]
        GatherLots,
        [Description("ACH_HAVE_MANY_BUFFS_ACTIVE")]
        HaveManyBuffsActive,
        [Description("ACH_HAVE_MANY_DEBUFFS_ACTIVE")]
        HaveManyDebuffsActive,
        [Description("ACH_HAVE_MAX_ENCHANTMENTS_ACTIVE")]
        HaveMaxEnchantmentsActive,
        [Description("ACH_MAX_ALL_GEAR")]
        MaxAllGear,
        [Description("ACH_REACH_MAX_LEVEL")]
        ReachMaxLevel,
        [Description("ACH_UNLOCK_ALL_SPEC_CLASSES")]
        UnlockAllSpecClasses,
        [Description("ACH_UNLOCK_ALL_TELEPORTS")]
        UnlockAllTeleports,
        [Description("ACH_UPGRADE_ALL_SKILLS")]
        UpgradeAllSkills
    }
}
