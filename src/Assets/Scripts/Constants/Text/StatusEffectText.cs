/*
 * Holds the display text for status effects and for enemy skill names as public const strings,
 * with no methods or state. The members come in Name/Description pairs (a few descriptions have
 * numbered variants), and callers read them through the type name. Descriptions that contain {0}
 * are composite format strings and need one argument from string.Format before they are shown.
 * Const values are compiled into every place that uses them, so any code that reads them must be
 * rebuilt after a change.
 */
namespace Assets.Scripts.Constants.Text
{
    /// <summary>
    /// A list of strings that contain text and formatting information for status effects tied to skills and items 
    /// </summary>
    public sealed class StatusEffectText
    {
        //============ POTION/ITEM CONSUMABLE STATUS EFFECT NAME AND DESCRIPTION ============
        public const string DeathInjuryName = "Injury";
        /// <summary>
        /// The same sentence opens StatusMenuText.InjuryInformation. If the injury penalty changes,
        /// update both strings so the two screens agree.
        /// </summary>
        public const string DeathInjuryDescription = "PWR and AGI lowered by 5%";
        /// <summary>
        /// This is a second, shorter text for the same "Injury" name, so one effect name has two
        /// possible descriptions. Which one a screen shows depends on the constant its caller
        /// picks.
        /// </summary>
        public const string DeathInjuryDescription2 = "Battle prowess reduced";
        public const string RegenPotionName = "Regen";
        /// <summary>
        /// {0} takes the amount restored, while the five-turn duration is fixed in the text. For
        /// example, string.Format(RegenPotionDescription, 120) gives "Restores 120 HP over 5
        /// turns". A literal brace in this text would have to be written as {{ or }}.
        /// </summary>
        public const string RegenPotionDescription = "Restores {0} HP over 5 turns";
        public const string RefreshPotionName = "Refresh";
        public const string RefreshPotionDescription = "Restores {0} MP over 2 turns";
        /// <summary>
        /// The value has a trailing space, so an ordinal comparison with RefreshPotionName or
        /// RefreshEffectName ("Refresh") returns false even though the visible text matches.
        /// Trimming the space makes the strings equal. The description below is the same as the
        /// first refresh potion's.
        /// </summary>
        public const string Refresh2PotionName = "Refresh ";
        public const string Refresh2PotionDescription = "Restores {0} MP over 2 turns";
        /// <summary>
        /// The tier-2 constants below use exactly the same name and description as tier 1. The tier
        /// appears only in the constant name, and the screen text cannot tell them apart.
        /// </summary>
        public const string WisdomPotionName = "Wisdom Up";
        public const string WisdomPotionDescription = "Wisdom increased by {0}% for 5 turns";
        public const string Wisdom2PotionName = "Wisdom Up";
        public const string Wisdom2PotionDescription = "Wisdom increased by {0}% for 5 turns";
        public const string DefensePotionName = "Defense Up";
        public const string DefensePotionDescription = "Defense increased by {0}% for 5 turns";
        public const string Defense2PotionName = "Defense Up";
        public const string Defense2PotionDescription = "Defense increased by {0}% for 5 turns";
        public const string DamagePotionName = "Damage Up";
        public const string DamagePotionDescription = "Damage increased by {0}% for 5 turns";
        public const string Damage2PotionName = "Damage Up";
        public const string Damage2PotionDescription = "Damage increased by {0}% for 5 turns";
        public const string PoisonPotionName = "Poison";
        /// <summary>
        /// This text has no placeholder. Passing it to string.Format with an amount returns it
        /// unchanged, because unused arguments are ignored, so the damage amount is never shown.
        /// </summary>
        public const string PoisonPotionDescription = "Deals damage each turn for 3 turns";
        public const string CriticalRateUpPotionName = "Critical Up";
        public const string CriticalRateUpPotionDescription = "Critical rate increased by {0}% for 5 turns";
        public const string LuckPotionName = "Lucky";
        /// <summary>
        /// {0} is the drop-rate bonus, and no duration is written in. For example, 25 gives "Enemy
        /// drop rates increased 25%".
        /// </summary>
        public const string LuckPotionDescription = "Enemy drop rates increased {0}%";
        public const string DefenseReductionPotionName = "Defense Down";
        public const string DefenseReductionPotionDescription = "Defense reduced by {0}% for 5 turns";
        public const string ProtectionEffectName = "Protection";
        /// <summary>
        /// The limits of one turn or two hits are fixed text with no placeholder. If those limits
        /// change, this string has to be edited by hand.
        /// </summary>
        public const string ProtectionEffectDescription = "Damage taken is reduced for 1 turn or the next 2 hits";
        public const string RangePotionEffectName = "Range Up";
        /// <summary>
        /// The potion effects from here down are written as fixed text with no amount, unlike the
        /// percentage potions above.
        /// </summary>
        public const string RangePotionEffectDescription = "Attacks now hit all available targets";
        public const string FirePotionEffectName = "Fire Up";
        public const string FirePotionEffectDescription = "Fire spell power increased";
        public const string VampirePotionEffectName = "Vampiric Up";
        public const string VampirePotionEffectDescription = "Increased life leech";
        //=========== ENEMY STATUS EFFECTS ==========================
        public const string DegenEffectName = "Degen";
        /// <summary>
        /// Descriptions in this section have no placeholders and can be shown as they are. Several
        /// different effects share the same wording, so the text alone does not identify which
        /// effect is active.
        /// </summary>
        public const string DegenEffectDescription = "Deals damage each turn";
        public const string PoisonEffectName = "Poison";
        public const string PoisonEffectDescription = "Deals damage each turn";
        /// <summary>
        /// The display name "Defense Down" is used by seven constants: DefenseReductionPotionName,
        /// MeltArmorEffectName, PhysicalDefenseDownEffectName, MagicalDefenseDownEffectName,
        /// DefenseDownEffectName, MimicDefenseDownEffectName and DorenDefenseDownEffectName. Only
        /// the descriptions differ.
        /// </summary>
        public const string MeltArmorEffectName = "Defense Down";
        public const string MeltArmorEffectDescription = "Defense is significantly reduced";
        public const string LavaEffectName = "Lava";
        public const string LavaEffectDescription = "Deals damage each turn";
        public const string StunEffectName = "Stun";
        public const string StunEffectDescription = "Cannot act";
        public const string SilenceEffectName = "Silence";
        public const string SilenceEffectDescription = "Cannot use skills";
        public const string SlowEffectName = "Slow";
        public const string SlowEffectDescription = "Speed is reduced";
        public const string BleedingEffectName = "Bleeding";
        public const string BleedingEffectDescription = "Deals damage each turn";
        public const string DamageUpEffectName = "Damage Up";
        public const string DamageUpEffectDescription = "Damage is increased";
        /// <summary>
        /// Unlike the general DamageUpEffectDescription above it, this variant writes a fixed 35%
        /// into the text. That number changes only when the string is edited.
        /// </summary>
        public const string MimicPhysicalDamageUpEffectDescription = "Physical damage increased by 35%";
        public const string DamageDownEffectName = "Damage Down";
        public const string DamageDownEffectDescription = "Damage and healing are reduced";
        public const string MimicPhysicalDamageDownEffectDescription = "Physical damage reduced by 50%";
        public const string VulnerabilityEffectName = "Vulnerability";
        public const string VulnerabilityEffectDescription = "Magic damage taken is increased";
        public const string EnragedEffectName = "Enraged";
        public const string EnragedEffectDescription = "Damage is increased";
        public const string ChilledEffectName = "Chilled";
        public const string ChilledEffectDescription = "Damage is reduced";
        public const string SoulDrainEffectName = "Soul Drain";
        public const string SoulDrainEffectDescription = "Deals damage each turn";
        public const string SacrificeEffectName = "Sacrificing";
        public const string SacrificeEffectDescription = "Cannot act";
        public const string BonusExperienceFromEnemiesEffectName = "Bonus EXP";
        public const string BonusExperienceFromEnemiesEffectDescription = "Grants bonus EXP when killed";
        public const string PhysicalDefenseDownEffectName = "Defense Down";
        public const string PhysicalDefenseDownEffectDescription = "Physical defense is reduced";
        public const string MagicalDefenseDownEffectName = "Defense Down";
        public const string MagicalDefenseDownEffectDescription = "Magical defense is reduced";
        /// <summary>
        /// The name "Vulnerability" is reused here from VulnerabilityEffectName with a different
        /// description, so the two effects show the same title.
        /// </summary>
        public const string CriticalVulnerabilityEffectName = "Vulnerability";
        public const string CriticalVulnerabilityEffectDescription = "Increased chance of taking critical damage";
        /// <summary>
        /// Both Aetherial constants show the same name and differ only in which stat their fixed 2%
        /// text names.
        /// </summary>
        public const string AetherPowerUpEffectName = "Aetherial";
        public const string AetherPowerUpEffectDescription = "PWR increased by 2%";
        public const string AetherDefenseUpEffectName = "Aetherial";
        public const string AetherDefenseUpEffectDescription = "Defense increased by 2%";
        public const string DefenseDownEffectName = "Defense Down";
        public const string DefenseDownEffectDescription = "Defense is reduced";
        public const string MaimedEffectName = "Maimed";
        public const string MaimedEffectDescription = "PWR and AGI reduced by 15%";
        public const string MimicHealingDownEffectName = "Healing Down";
        public const string MimicHealingDownEffectDescription = "Healing reduced by 50%";
        public const string RegenEffectName = "Regen";
        public const string RegenEffectDescription = "Restores HP every turn";
        public const string RitualEffectName = "Ritual";
        public const string RitualEffectDescription = "Will be sacrificed";
        public const string BurningEffectName = "Burning";
        public const string BurningEffectDescription = "Deals damage each turn";
        public const string AbyssalBoonEffectName = "Abyssal Boon";
        public const string AbyssalBoonEffectDescription = "PWR is increased";
        public const string PetrificationEffectName = "Petrification";
        /// <summary>
        /// The limit of five stacks exists here only as text. If the stack limit changes anywhere
        /// else, this description has to be changed by hand to match.
        /// </summary>
        public const string PetrificationEffectDescription = "Slowly being petrified.  5 stacks causes death.";
        public const string PetrifiedEffectName = "Petrified";
        public const string EmpowerEffectName = "Empower";
        public const string EmpowerEffectDescription = "PWR and defense increased by 5%";
        public const string HauntedEffectName = "Haunted";
        public const string HauntedEffectDescription = "Defense is reduced";
        public const string DefenseUpEffectName = "Defense Up";
        public const string DefenseUpEffectDescription = "Defense is increased";
        public const string ShockedEffectName = "Shocked";
        public const string ShockedEffectDescription = "Amplifies next damage taken";
        public const string DodgeRateDownEffectName = "Dodge Down";
        public const string DodgeRateDownEffectDescription = "Dodge rate is reduced";
        public const string DoomEffectName = "Doom";
        public const string DoomEffectDescription = "Kills on expiration";
        public const string GobbiePowerEffectName = "Gobbie Power";
        public const string GobbiePowerEffectDescription = "Physical damage is increased";
        public const string EnfireEffectName = "Enfire";
        public const string EnfireEffectDescription = "Damage is drastically increased for 1 turn";
        public const string MaladyEffectName = "Malady";
        public const string MaladyEffectDescription = "Suffering magic damage each turn";
        public const string CorrosionEffectName = "Corrosion";
        public const string CorrosionEffectDescription = "Suffering magic damage each turn";
        public const string MarkOfFireEffectName = "Mark of Fire";
        /// <summary>
        /// The four Mark constants share this same description word for word and differ only in
        /// their names.
        /// </summary>
        public const string MarkOfFireEffectDescription = "Seri's next attack will trigger this effect";
        public const string MarkOfIceEffectName = "Mark of Ice";
        public const string MarkOfIceEffectDescription = "Seri's next attack will trigger this effect";
        public const string MarkOfEarthEffectName = "Mark of Earth";
        public const string MarkOfEarthEffectDescription = "Seri's next attack will trigger this effect";
        /// <summary>
        /// The constant is named for lightning, but the displayed text is "Mark of Light". Use the
        /// text as it stands when matching or displaying it.
        /// </summary>
        public const string MarkOfLightningEffectName = "Mark of Light";
        public const string MarkOfLightningEffectDescription = "Seri's next attack will trigger this effect";
        public const string SunderArmorEffectName = "Sunder Armor";
        public const string SunderArmorEffectDescription = "Defense reduced by 25% for 2 turns";
        public const string GuardDownEffectName = "Guard Down";
        public const string GuardDownEffectDescription = "Defense reduced by 20% for 1 turn";
        public const string MimicDefenseDownEffectName = "Defense Down";
        public const string MimicDefenseDownEffectDescription = "Defense reduced by 50%";
        public const string MimicDefenseUpEffectName = "Defense Up";
        public const string MimicDefenseUpEffectDescription = "Defense increased by 35%";
        public const string ReflectEffectName = "Reflect";
        public const string ReflectEffectDescription = "Spells on this target will be reflected";
        public const string ReflectDefenseUpEffectName = "Divergence";
        public const string ReflectDefenseUpEffectDescription = "Defense increased by 15%";
        public const string ElvenFocusEffectName = "Elven Focus";
        public const string ElvenFocusEffectDescription = "Increased PWR and DEF";
        public const string RefreshEffectName = "Refresh";
        public const string RefreshEffectDescription = "Restores MP each turn";
        /// <summary>
        /// This shares the display name "Abyssal Boon" with AbyssalBoonEffectName. Unlike that one,
        /// its description states fixed percentages: 25% more PWR and 10% less DEF.
        /// </summary>
        public const string CostlyAbyssalBoonEffectName = "Abyssal Boon";
        public const string CostlyAbyssalBoonEffectDescription = "PWR increased by 25%, DEF reduced by 10%";
        public const string MimicMagicDamageDownEffectName = "Damage Down";
        public const string MimicMagicDamageDownEffectDescription = "Magical damage reduced by 50%";
        public const string MimicMagicDamageUpEffectName = "Damage Up";
        public const string MimicMagicDamageUpEffectDescription = "Damage increased by 35%";
        public const string RevivePowerUpEffectName = "PWR Up";
        public const string RevivePowerUpEffectDescription = "PWR increased by 10%";
        public const string ReraiseEffectName = "Re-raise";
        /// <summary>
        /// The revive at 25% HP is fixed text. No placeholder carries the percentage.
        /// </summary>
        public const string ReraiseEffectDescription = "Will immediately be revived with 25% HP upon injury";
        public const string HealingSalveEffectName = "Healing Salve";
        public const string HealingSalveEffectDescription = "Restores HP each turn";
        public const string PhysicalDamageUpEffectName = "Damage Up";
        public const string PhysicalDamageUpEffectDescription = "Physical damage is increased";
        public const string SapEffectName = "Sap";
        public const string SapEffectDescription = "Damage reduced by 5%";
        public const string PowerOverflowEffectName = "Overflow";
        /// <summary>
        /// The text names the Holy Blast skill directly. Renaming that skill's display text does
        /// not update this string.
        /// </summary>
        public const string PowerOverflowEffectDescription = "PWR increased by 5% until the next time Holy Blast is cast";
        public const string DorenCriticalRateUpEffectName = "Critical Up";
        public const string DorenCriticalRateUpEffectDescription = "Critical hit rate increased by 10%";
        public const string DorenSpeedUpEffectName = "Speed Up";
        public const string DorenSpeedUpEffectDescription = "Speed is increased";
        public const string DorenDodgeRateUpEffectName = "Dodge Up";
        public const string DorenDodgeRateUpEffectDescription = "Dodge rate increased by 10%";
        public const string DorenDefenseUpEffectName = "Defense Up";
        public const string DorenDefenseUpEffectDescription = "Defense increased by 15%";
        public const string DorenDefenseDownEffectName = "Defense Down";
        public const string DorenDefenseDownEffectDescription = "Defense reduced by 15%";
        public const string LastStandEffectName = "Last Stand";
        /// <summary>
        /// All six Last Stand descriptions belong to one LastStandEffectName, and the suffixes 1
        /// through 6 are the only way to tell them apart. Each lists a different fixed set of
        /// bonuses, and number 5 shows only "Invulnerable".
        /// </summary>
        public const string LastStandEffectDescription1 = "Defense increased by 35% and damage increased by 15%";
        public const string LastStandEffectDescription2 = "Damage increased by 15%";
        public const string LastStandEffectDescription3 = "Defense increased by 35%, damage increased by 50%, and speed increased by 50%";
        public const string LastStandEffectDescription4 = "Defense increased by 35%";
        public const string LastStandEffectDescription5 = "Invulnerable";
        public const string LastStandEffectDescription6 = "Defense increased by 35% and ultimate charged by 10% per turn";
        public const string TauntEffectName = "Taunted";
        /// <summary>
        /// The text says "Most" single-target attacks and names one character. Any exceptions are
        /// not described here.
        /// </summary>
        public const string TauntEffectDescription = "Most single-target attacks must be directed at Adrian";
        public const string BlockRateUpEffectName = "Block Up";
        public const string BlockRateUpEffectDescription = "Increased block rate";
        /// <summary>
        /// This shares "Block Up" with BlockRateUpEffectName. The description is the only visible
        /// sign that the next block is guaranteed rather than just more likely.
        /// </summary>
        public const string GuaranteedBlockEffectName = "Block Up";
        public const string GuaranteedBlockEffectDescription = "Guaranteed to block next attack";
        public const string StaggerEffectName = "Stagger";
        public const string StaggerEffectDescription = "Next damage taken is amplified";
        public const string AbyssalPowerEffectName = "Abyssal Power";
        public const string AbyssalPowerEffectDescription = "Attuned with the power of the Abyss";
        public const string LifeTapEffectName = "Life Tap";
        public const string LifeTapEffectDescription = "Attacks on this target restore HP";
        public const string ManaTapEffectName = "Mana Tap";
        public const string ManaTapEffectDescription = "Attacks on this target restore MP";
        public const string MarkEffectName = "Marked";
        public const string MarkEffectDescription = "Amplifies damage taken";
        public const string BloodFeudEffectName = "Blood Feud";
        public const string BloodFeudEffectDescription = "Attacks on this target grant double rage";
        public const string HysteriaSongEffectName = "Hysteria";
        /// <summary>
        /// This description is paired by name with HysteriaSongEffectName above it, but its
        /// constant name has no "Song" part, unlike the other song descriptions.
        /// </summary>
        public const string HysteriaEffectDescription = "Deals heavy damage each turn";
        public const string SiphoningSongEffectName = "Siphoning";
        public const string SiphoningSongEffectDescription = "PWR is reduced";
        public const string EnlightenmentSongEffectName = "Enlightenment";
        public const string EnlightenmentSongEffectDescription = "Increased stats and restores HP each turn";
        public const string AetherSongEffectName = "Aether Song";
        public const string BardSongEffectName = "Bard Song";
        public const string BardSongEffectDescription = "Restores HP each turn";

        //=========== ENEMY SKILL NAMES =============================
        public const string DarkFireSkillName = "Dark Fire";
        /// <summary>
        /// Skill names from here on are plain titles with no description or placeholder. The potion
        /// skill names ("Fire Potion", "Range Potion") are separate from the effect names those
        /// potions show ("Fire Up", "Range Up").
        /// </summary>
        public const string ClawSkillName = "Claw";
        public const string ShadowStrikeSkillName = "Shadow Strike";
        public const string VampireBiteSkillName = "Vampire Bite";
        public const string FirePotionSkillName = "Fire Potion";
        public const string RangePotionSkillName = "Range Potion";
        public const string CleansingPotionSkillName = "Cleansing Potion";
        public const string VampiricPotionSkillName = "Vampiric Potion";
        public const string AbyssalDrainSkillName = "Abyssal Drain";
        public const string DevourSkillName = "Devour";
        public const string AbyssalCorruptionSkillName = "Abyssal Corruption";
        public const string ShadowBlazeSkillName = "Shadow Blaze";

        // Exclusives
        public const string PoisonSpitSkillName = "Poison Spit";
        /// <summary>
        /// The group headings in this section only organize the list. Every constant is still a
        /// direct member of this one class, so the names must be unique across all groups.
        /// </summary>
        public const string PoisonSpraySkillName = "Poison Spray";

        //Aquatic Exclusives
        public const string BuffetSkillName = "Buffet";
        /// <summary>
        /// "Buffet" and "Divebomb" also appear below as DragonWingBuffetSkillName and
        /// DragonDivebombSkillName. Two skills can show the same text.
        /// </summary>
        public const string DivebombSkillName = "Divebomb";
        public const string SwipeSkillName = "Swipe";
        public const string BashSkillName = "Bash";
        public const string LavaSpraySkillName = "Lava Spray";
        public const string PoisonMistSkillName = "Poison Mist";
        public const string SubmergeSkillName = "Submerge";
        public const string LavaBallSkillName = "Lava Ball";

        // Skill List 8
        public const string LavaBeamSkillName = "Lava Beam";
        public const string TimeBubbleSkillName = "Time Bubble";
        public const string MoonlightSkillName = "Moonlight";
        public const string StarlightSkillName = "Starlight";
        public const string TimeManipulationSkillName = "Time Manipulation";
        public const string FreezeTimeSkillName = "Freeze Time";
        public const string ChompSkillName = "Chomp";
        public const string PunctureSkillName = "Puncture";
        public const string SummonSkillName = "Summon";
        public const string TremorSkillName = "Tremor";
        public const string NibbleSkillName = "Nibble";
        public const string EnsnareSkillName = "Ensnare";
        public const string FeastSkillName = "Feast";
        public const string AttenuateSkillName = "Attenuate";
        public const string StealEssenceSkillName = "Steal Essence";
        public const string MagicWindSkillName = "Magic Wind";
        public const string AetherBurstSkillName = "Aether Burst";
        public const string ChargeUpSkillName = "Charge Up";
        public const string MaelstromSkillName = "Maelstrom";
        public const string PirateDrinkRumSkillName = "Rum";
        public const string ThrowBombSkillName = "Bomb";
        public const string SummonTreasureSkillName = "Loot";
        public const string OctopusGrabSkillName = "Grab";
        public const string SmashSkillName = "Smash";
        public const string OctopusInkSkillName = "Ink";
        public const string WaterTorrentSkillName = "Torrent";
        public const string RegenerateSkillName = "Regenerate";
        public const string AttachSkillName = "Attach";
        public const string SiphonSkillName = "Siphon";
        public const string SerratedBladeSkillName = "Serrated Blade";
        public const string PoisonBladeSkillName = "Poison Blade";
        public const string SwordPommelHitSkillName = "Pommel";
        public const string DoubleStrikeSkillName = "Double Strike";
        public const string BlizzardSkillName = "Blizzard";
        public const string IceBlastSkillName = "Ice Blast";
        public const string FireSkillName = "Fire";
        public const string LightningSkillName = "Lightning";
        public const string EarthSkillName = "Earth";
        public const string IceSkillName = "Ice";
        public const string AbyssalWailSkillName = "Abyssal Wail";
        public const string TransformSkillName = "Transform";

        // Skill List 9
        // Norogo
        public const string BiteSkillName = "Bite";
        /// <summary>
        /// The constant is named for a claw rake, but the text is just "Rake", which keeps it
        /// separate from the plain "Claw" skill above.
        /// </summary>
        public const string ClawRakeSkillName = "Rake";
        public const string DragonWingBuffetSkillName = "Buffet";
        public const string DragonDivebombSkillName = "Divebomb";
        public const string ElectricShockSkillName = "Shock";
        public const string VenomSkillName = "Venom";
        public const string PeckSkillName = "Peck";

        // Basborr
        public const string PoisonSkillName = "Poison";

        // Earth Elemental
        public const string PetrifyRakeSkillName = "Petrify";

        // Ice Elemental
        public const string FreezeRakeSkillName = "Freeze";
        /// <summary>
        /// These follow the Ice Elemental heading, but the heading only groups them in the list.
        /// The constants themselves carry no owner.
        /// </summary>
        public const string BladeFlurrySkillName = "Blade Flurry";
        public const string AuraSkillName = "Aura";
        public const string CleaveSkillName = "Cleave";
        public const string SkewerSkillName = "Skewer";
        public const string WhipSkillName = "Whip";
        public const string PossessSkillName = "Possess";

        // Xasfa
        public const string StingSkillName = "Sting";
        /// <summary>
        /// "Final Sting" is its own constant, separate from "Sting", and the two texts differ only
        /// by the prefix.
        /// </summary>
        public const string FinalStingSkillName = "Final Sting";

        // Baletherial
        public const string SacrificeSkillName = "Sacrifice";
        /// <summary>
        /// The skill name "Ritual" matches RitualEffectName exactly. The sacrifice skill
        /// ("Sacrifice") and its effect ("Sacrificing") use different words.
        /// </summary>
        public const string RitualSkillName = "Ritual";

        // Basilisk
        public const string OverloadSkillName = "Overload";
        public const string BasiliskEyeSkillName = "Basilisk Eye";
        public const string TrampleSkillName = "Trample";

        // LampWraith
        public const string CurseSkillName = "Curse";
        /// <summary>
        /// "Doom" is also the value of DoomEffectName, so a skill and the effect it applies show
        /// the same word.
        /// </summary>
        public const string DoomSkillName = "Doom";
        public const string HauntSkillName = "Haunt";

        // Ghost
        public const string SoulDrainSkillName = "Soul Drain";

        // Temporal Wraith
        public const string StasisSkillName = "Stasis";

        // Abyssal Phantom
        public const string AbyssalWindSkillName = "Abyssal Wind";
        public const string AbyssalSpikeSkillName = "Abyssal Spike";

        // Golems
        public const string CrushSkillName = "Crush";
        /// <summary>
        /// The golem skills, like the rest of this section, are fixed names with no placeholders.
        /// </summary>
        public const string PulverizeSkillName = "Pulverize";
        public const string ObliterateSkillName = "Obliterate";
    }
}
