/*
 * Defines the skill records held in the skill database and the augmentations attached to them.
 * Skill carries base values, upgrade variants, animation settings and description text.
 * SkillAugmentation carries values that CharacterSkill uses in place of the base while that
 * augmentation is active, plus extra potency. Neither type has behavior; all upgrade and
 * augmentation resolution happens in CharacterSkill.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using System;
using UnityEngine;

namespace Assets.Scripts.Data.Classes
{
    [Serializable]
    public class Skill
    {
        /// <summary>
        /// Sprite resource paths for the large and small skill icons.
        /// </summary>
        public const string ICONS_SPRITE_NAME = "Icons/Skills/SkillIcons";
        public const string SMALL_ICONS_SPRITE_NAME = "Icons/Skills/SkillIconsSmall";

        public SkillIds Id;
        public string Name;
        public string NameForImporter;
        public Rect IconSpriteRect;
        public Rect SmallIconSpriteRect;
        public string[] ShortDescriptionLines;
        public string[] LongDescriptionLines;
        public string[] ShortUpgradeDescriptionLines;
        public string[] LongUpgradeDescriptionLines;
        public string[] UpgradeSalesPitchDescriptionLines;
        public string[] ShortDescriptionLinesForImporter;
        public string[] LongDescriptionLinesForImporter;
        public string[] ShortUpgradeDescriptionLinesForImporter;
        public string[] LongUpgradeDescriptionLinesForImporter;
        public string[] UpgradeSalesPitchDescriptionLinesForImporter;
        /// <summary>
        /// When true, upgrade text replaces the base text in paragraph 1 of CharacterSkill's
        /// descriptions. When false, it appears as a separate later paragraph.
        /// </summary>
        public bool UpgradeDescriptionOverridesOriginal;
        /// <summary>
        /// Each Has flag gates its paired value, so an override of 0 is still possible; without the
        /// flag, the paired value is ignored.
        /// </summary>
        public bool HasUpgradeMpOverride;
        public int UpgradeMpOverride;
        public bool HasUpgradePotencyOverride;
        public int UpgradePotencyOverride;
        /// <summary>
        /// Added by CharacterSkill.Potency to whichever base potency it picks, whenever the skill
        /// is upgraded.
        /// </summary>
        public int UpgradePotencyAddition;
        /// <summary>
        /// Used for upgraded skills unless an active augmentation supplies its own scope.
        /// </summary>
        public SkillScope UpgradeSkillScope;
        public int LevelUnlockedAt;
        public bool DoesNotAutomaticallyUnlock;
        public bool IsUltimate;
        public int UltCost;
        public CharacterBaseClass Class;
        public int Potency;
        /// <summary>
        /// CharacterSkill.MpCost falls back to this value when no override applies.
        /// </summary>
        public int SpCost;
        public int ActionPointCost;
        public SkillScope Scope;
        /// <summary>
        /// Physical unless the data sets another type.
        /// </summary>
        public DamageType DamageType = DamageType.Physical;
        public StatusEffectType PrimaryStatusEffect;
        public bool IsPrimarilyDebuff;
        public bool IsBuff;
        public bool IsHeal;

        public int CastingAnimationId;
        public bool FinishCastingAnimationBeforeStartingMainAnimation;
        public bool HideCasterDuringCastingAnimation;
        public bool HideCasterAfterCastingAnimation;
        public int MillisecondsToWaitAfterStartingCastingBeforeStartingOtherAnimations;

        public int MainAnimationId;
        public bool IsUnityMainAnimationAnimation;
        public int MainAnimationPayloadFrame;

        public int PerTargetAnimationId;
        public bool IsUnityPerTargetAnimation;
        public int PerTargetAnimationPayloadFrame;

        public bool IgnoreDefense;
        public bool CannotCrit;
        public bool CannotBeBlocked;
        public bool CannotBeDodged;
        /// <summary>
        /// Reflectable unless the data turns it off.
        /// </summary>
        public bool CanBeReflected = true;

        public int Cooldown;
        public int InitialCooldown;

        /// <summary>
        /// Empty by default. CharacterSkill reads indexes 0 and 1 as the left and right slots and 2
        /// and 3 as their alternates, so each index it reads must exist.
        /// </summary>
        public SkillAugmentation[] Augmentations = new SkillAugmentation[0];
    }

    [Serializable]
    public class SkillAugmentation
    {
        /// <summary>
        /// Compared with the party member's specialization to choose between a slot's default entry
        /// and its alternate.
        /// </summary>
        public CharacterSpecializationClass SpecializationClass;
        public SkillAugmentationType AugmentationType;
        public SkillScope SkillScopeOverride;
        public DamageType DamageTypeOverride;

        public string Name;
        public string SkillNameOverride;
        public string SkillNameOverrideForImporter;

        /// <summary>
        /// While this augmentation is active, these overrides replace the skill's animation values
        /// outright, even when left at 0 or false.
        /// </summary>
        public int CastingAnimationIdOverride;
        public bool FinishCastingAnimationBeforeStartingMainAnimationOverride;
        public bool HideCasterAfterCastingAnimationOverride;
        public bool HideCasterDuringCastingAnimationOverride;
        public int MillisecondsToWaitAfterStartingCastingBeforeStartingOtherAnimations;

        public int MainAnimationIdOverride;
        public bool IsUnityMainAnimationAnimationOverride;
        public int MainAnimationPayloadFrameOverride;

        public bool IsUnityPerTargetAnimationOverride;
        public int PerTargetAnimationIdOverride;
        public int PerTargetAnimationPayloadFrameOverride;

        /// <summary>
        /// True puts this augmentation's text in place of the base in paragraph 1; false adds it as
        /// a later paragraph.
        /// </summary>
        public bool DescriptionOverridesOriginal;

        public string[] SalesPitchDescriptionLines;
        public string[] ShortDescriptionLines;
        public string[] LongDescriptionLines;
        public string[] ShortDescriptionOverrideWhenUpgradedAndAugmentedLines;
        public string[] LongDescriptionOverrideWhenUpgradedAndAugmentedLines;

        public string NameForImporter;
        public string[] SalesPitchDescriptionLinesForImporter;
        public string[] ShortDescriptionLinesForImporter;
        public string[] LongDescriptionLinesForImporter;
        public string[] ShortDescriptionOverrideWhenUpgradedAndAugmentedLinesForImporter;
        public string[] LongDescriptionOverrideWhenUpgradedAndAugmentedLinesForImporter;

        /// <summary>
        /// MpOverride applies only when HasMpOverride is set, and an upgrade MP override takes
        /// precedence over it.
        /// </summary>
        public bool HasMpOverride;
        public int MpOverride;
        public bool HasPotencyOverride;
        public int PotencyOverride;
        /// <summary>
        /// Added to potency together with any upgrade addition, whichever base value was chosen.
        /// </summary>
        public int PotencyAddition;
        public bool CannotCrit;
        public bool CannotBeBlocked;
        public bool CannotBeDodged;
        public bool CanBeReflected;

        public bool IsHeal;
        public int UltCost;
    }
}
