/*
 * Wraps one skill from the skill database with the state a character keeps for it: whether it is
 * upgraded, its status, and which of its two augmentation slots is unlocked. Nearly every property
 * resolves its value in the same order. The active augmentation's value comes first, then upgrade
 * data where the skill has it, then the database record. The record is looked up by SkillId on
 * first use and cached. The active augmentation depends on the current party's specialization for
 * the skill's base class, which is read from global player data on every access.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Models;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Data.Classes
{
    [Serializable]
    public class CharacterSkill
    {
        /// <summary>
        /// Key used to find the shared record in Database.Skills; the record itself is only cached
        /// in _skill.
        /// </summary>
        public SkillIds SkillId;
        public bool Upgraded;
        public SkillStatus SkillStatus;
        /// <summary>
        /// If both statuses are Unlocked, ActiveAugmentation returns the left one and the right is
        /// ignored.
        /// </summary>
        public SkillAugmentationStatus LeftAugmentationStatus;
        public SkillAugmentationStatus RightAugmentationStatus;

        /// <summary>
        /// Cache for the database record; it stays null until Skill is first read or a constructor
        /// supplies it.
        /// </summary>
        private Skill _skill;

        /// <summary>
        /// Set only by the constructors, and only to a positive value. It is marked NonSerialized,
        /// so a copy read back through a serializer that honors the attribute has 0 here and uses
        /// the skill's own casting animation.
        /// </summary>
        [NonSerialized]
        private int _overrideCastingAnimationId;

        public CharacterSpecializationClass SpecializationClass
        {
            get
            {
                // Takes the first party member whose base class matches this skill's class. This
                // runs on every access and scans MainData.PlayerData.Party, so which augmentation
                // is left or right can change when the party changes.
                var actor = MainData.PlayerData.Party.FirstOrDefault(x => x.BaseClass == Class);
                if (actor == null)
                {
                    // With no matching member, None is compared against the augmentations'
                    // SpecializationClass in LeftAugmentation and RightAugmentation.
                    return CharacterSpecializationClass.None;
                }

                return actor.SpecializationClass;
            }
        }

        public SkillScope SkillScope
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    // An augmentation's scope wins even over the upgraded scope.
                    return ActiveAugmentation.SkillScopeOverride;
                }

                // Without an augmentation, the upgrade decides between UpgradeSkillScope and the
                // base Scope.
                return Upgraded ? Skill.UpgradeSkillScope : Skill.Scope;
            }
        }

        public DamageType DamageType
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.DamageTypeOverride;
                }

                return Skill.DamageType;
            }
        }

        /// <summary>
        /// Lazy accessor through which every forwarding property below reads the database record.
        /// </summary>
        protected Skill Skill
        {
            get
            {
                // A failed lookup leaves _skill null, so the database is searched again on the
                // next access, and each property that dereferences Skill throws
                // NullReferenceException meanwhile.
                if (_skill == null)
                {
                    _skill = Database.Skills.FirstOrDefault(x => x.Id == SkillId);
                }

                return _skill;
            }
        }

        /// <summary>
        /// A blank or whitespace override name falls back to the database name. Most override
        /// fields below are different: they replace the base value whatever they hold.
        /// </summary>
        public string Name => ActiveAugmentation == null || string.IsNullOrWhiteSpace(ActiveAugmentation.SkillNameOverride)
            ? Skill.Name
            : ActiveAugmentation.SkillNameOverride;

        /// <summary>
        /// These values have no upgrade or augmentation variant and come straight from the database
        /// record.
        /// </summary>
        public int LevelUnlockedAt => Skill.LevelUnlockedAt;
        public bool DoesNotAutomaticallyUnlock => Skill.DoesNotAutomaticallyUnlock;
        public Rect SmallIconSpriteRect => Skill.SmallIconSpriteRect;
        public Rect IconSpriteRect => Skill.IconSpriteRect;
        public StatusEffectType PrimaryStatusEffect => Skill.PrimaryStatusEffect;
        public string[] UpgradeSalesPitchDescriptionLines => Skill.UpgradeSalesPitchDescriptionLines;

        public bool IsUltimate => Skill.IsUltimate;
        /// <summary>
        /// The augmentation's UltCost replaces the base cost outright, even when it is 0.
        /// </summary>
        public int UltCost => ActiveAugmentation == null ? Skill.UltCost : ActiveAugmentation.UltCost;

        public bool IsBuff => Skill.IsBuff;
        public bool IsHeal
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.IsHeal;
                }

                return Skill.IsHeal;
            }
        }
        public bool IsPrimarilyDebuff => Skill.IsPrimarilyDebuff;
        public bool IgnoreDefense => Skill.IgnoreDefense;
        public bool CannotCrit => Skill.CannotCrit;
        public bool CannotBeBlocked => Skill.CannotBeBlocked;
        public bool CannotBeDodged => Skill.CannotBeDodged;
        public bool CanBeReflected => Skill.CanBeReflected;

        public int Cooldown => Skill.Cooldown;
        public int InitialCooldown => Skill.InitialCooldown;

        public CharacterBaseClass Class => Skill.Class;

        /// <summary>
        /// From here through PerTargetAnimationPayloadFrame, an active augmentation's value
        /// replaces the base entirely, including false or 0. An augmentation must therefore fill in
        /// every animation field it is meant to keep.
        /// </summary>
        public bool FinishCastingAnimationBeforeStartingMainAnimation
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.FinishCastingAnimationBeforeStartingMainAnimationOverride;
                }

                return Skill.FinishCastingAnimationBeforeStartingMainAnimation;
            }
        }

        public bool HideCasterDuringCastingAnimation
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.HideCasterDuringCastingAnimationOverride;
                }

                return Skill.HideCasterDuringCastingAnimation;
            }
        }

        public bool HideCasterAfterCastingAnimation
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.HideCasterAfterCastingAnimationOverride;
                }

                return Skill.HideCasterAfterCastingAnimation;
            }
        }

        public int MillisecondsToWaitAfterStartingCastingBeforeStartingOtherAnimations
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.MillisecondsToWaitAfterStartingCastingBeforeStartingOtherAnimations;
                }

                return Skill.MillisecondsToWaitAfterStartingCastingBeforeStartingOtherAnimations;
            }
        }

        public int CastingAnimationId
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.CastingAnimationIdOverride;
                }

                // Precedence is augmentation, then the constructor's override if positive, then
                // the database value. For example, a skill built with override 7 and no active
                // augmentation returns 7.
                return _overrideCastingAnimationId > 0 ? _overrideCastingAnimationId : Skill.CastingAnimationId;
            }
        }

        public int MainAnimationId
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.MainAnimationIdOverride;
                }

                return Skill.MainAnimationId;
            }
        }

        public bool IsUnityMainAnimationAnimation
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.IsUnityMainAnimationAnimationOverride;
                }

                return Skill.IsUnityMainAnimationAnimation;
            }
        }

        public int MainAnimationPayloadFrame
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.MainAnimationPayloadFrameOverride;
                }

                return Skill.MainAnimationPayloadFrame;
            }
        }

        public int PerTargetAnimationId
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.PerTargetAnimationIdOverride;
                }

                return Skill.PerTargetAnimationId;
            }
        }

        public bool IsUnityPerTargetAnimation
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.IsUnityPerTargetAnimationOverride;
                }

                return Skill.IsUnityPerTargetAnimation;
            }
        }

        public int PerTargetAnimationPayloadFrame
        {
            get
            {
                if (ActiveAugmentation != null)
                {
                    return ActiveAugmentation.PerTargetAnimationPayloadFrameOverride;
                }

                return Skill.PerTargetAnimationPayloadFrame;
            }
        }

        /// <summary>
        /// The base part is chosen first: an upgrade override beats an augmentation override, which
        /// beats Skill.Potency. Both additions are then summed on top. Example: Potency 100,
        /// upgraded with UpgradePotencyAddition 20 and no upgrade override, augmentation
        /// PotencyOverride 150 with PotencyAddition 10 gives 150 + 20 + 10 = 180. With an upgrade
        /// override of 130 the augmentation override is skipped, giving 130 + 20 + 10 = 160.
        /// </summary>
        public int Potency => (Upgraded && Skill.HasUpgradePotencyOverride ? Skill.UpgradePotencyOverride
                   : ActiveAugmentation != null && ActiveAugmentation.HasPotencyOverride ? ActiveAugmentation.PotencyOverride
                   : Skill.Potency) + (Upgraded ? Skill.UpgradePotencyAddition : 0)
                   + (ActiveAugmentation != null ? ActiveAugmentation.PotencyAddition : 0);

        /// <summary>
        /// Same choice of base value as Potency, but with no additive parts; the fallback is the
        /// skill's SpCost.
        /// </summary>
        public int MpCost => Upgraded && Skill.HasUpgradeMpOverride ? Skill.UpgradeMpOverride
                   : ActiveAugmentation != null && ActiveAugmentation.HasMpOverride ? ActiveAugmentation.MpOverride
                   : Skill.SpCost;

        public SkillAugmentation LeftAugmentation
        {
            get
            {
                // Augmentations is read as two pairs: indexes 0 and 1 are the default left and
                // right choices, and 2 and 3 are their alternates. If the specialization differs
                // from entry 0's, entry 2 is returned without checking its class. Augmentations
                // defaults to an empty array, and indexing it with too few entries throws
                // IndexOutOfRangeException.
                if (SpecializationClass != Skill.Augmentations[0].SpecializationClass) //Swap augmentations if needed
                {
                    return Skill.Augmentations[2];
                }

                return Skill.Augmentations[0];
            }
        }

        public SkillAugmentation RightAugmentation
        {
            get
            {
                // Same rule for the right slot, using entries 1 and 3.
                if (SpecializationClass != Skill.Augmentations[1].SpecializationClass) //Swap augmentations if needed
                {
                    return Skill.Augmentations[3];
                }

                return Skill.Augmentations[1];
            }
        }

        /// <summary>
        /// Reference comparison against whichever object the slot resolves to now, so the result
        /// follows SpecializationClass as well as the statuses.
        /// </summary>
        public bool HasLeftAugmentation => ActiveAugmentation != null && ActiveAugmentation == LeftAugmentation;
        public bool HasRightAugmentation => ActiveAugmentation != null && ActiveAugmentation == RightAugmentation;

        public SkillAugmentation ActiveAugmentation
        {
            get
            {
                // Left is checked first, so an unlocked left augmentation hides an unlocked right
                // one.
                if (LeftAugmentationStatus == SkillAugmentationStatus.Unlocked)
                {
                    return LeftAugmentation;
                }

                if (RightAugmentationStatus == SkillAugmentationStatus.Unlocked)
                {
                    return RightAugmentation;
                }

                return null;
            }
        }

        /// <summary>
        /// Descriptions are split into three paragraphs so that base, upgrade and augmentation text
        /// each appear at most once. Paragraph 1 is the one that override text replaces. It uses
        /// the upgraded-and-augmented text, else replacing upgrade text, else replacing
        /// augmentation text, else the base lines.
        /// </summary>
        public string[] ShortDescriptionParagraph1Lines
        {
            get
            {
                // The combined text needs the upgrade, a replacing augmentation and non-empty
                // lines; if any is missing, the next checks run.
                if (Upgraded && ActiveAugmentation != null && ActiveAugmentation.DescriptionOverridesOriginal
                    && ActiveAugmentation.ShortDescriptionOverrideWhenUpgradedAndAugmentedLines.Length > 0)
                {
                    return ActiveAugmentation.ShortDescriptionOverrideWhenUpgradedAndAugmentedLines;
                }

                if (Upgraded && Skill.UpgradeDescriptionOverridesOriginal)
                {
                    return Skill.ShortUpgradeDescriptionLines;
                }

                if (ActiveAugmentation != null && ActiveAugmentation.DescriptionOverridesOriginal)
                {
                    return ActiveAugmentation.ShortDescriptionLines;
                }

                return Skill.ShortDescriptionLines;
            }
        }

        public string[] ShortDescriptionParagraph2Lines
        {
            get
            {
                // Paragraph 2 holds the first additive text. That is the upgrade lines when
                // upgraded and not replacing; otherwise it is non-replacing augmentation lines.
                if (Upgraded && Skill.ShortUpgradeDescriptionLines.Length > 0 && !Skill.UpgradeDescriptionOverridesOriginal)
                {
                    return Skill.ShortUpgradeDescriptionLines;
                }

                if (ActiveAugmentation != null && ActiveAugmentation.ShortDescriptionLines.Length > 0 && !ActiveAugmentation.DescriptionOverridesOriginal)
                {
                    return ActiveAugmentation.ShortDescriptionLines;
                }

                // Returns an empty array rather than null when nothing is added.
                return new string[0];
            }
        }

        public string[] ShortDescriptionParagraph3Lines
        {
            get
            {
                // The augmentation text moves here only when both upgrade and augmentation add
                // lines, because paragraph 2 is already taken by the upgrade. Example: an upgraded
                // skill with additive upgrade and augmentation text shows base, upgrade and
                // augmentation in paragraphs 1 to 3. Without the upgrade, the augmentation lands
                // in paragraph 2 and this paragraph is empty.
                if (Upgraded && Skill.ShortUpgradeDescriptionLines.Length > 0 && !Skill.UpgradeDescriptionOverridesOriginal
                    && ActiveAugmentation != null && ActiveAugmentation.ShortDescriptionLines.Length > 0 && !ActiveAugmentation.DescriptionOverridesOriginal)
                {
                    return ActiveAugmentation.ShortDescriptionLines;
                }

                return new string[0];
            }
        }

        /// <summary>
        /// Long text follows the same three-paragraph rules as the short text, using the long line
        /// arrays.
        /// </summary>
        public string[] LongDescriptionParagraph1Lines
        {
            get
            {
                if (Upgraded && ActiveAugmentation != null && ActiveAugmentation.DescriptionOverridesOriginal
                    && ActiveAugmentation.LongDescriptionOverrideWhenUpgradedAndAugmentedLines.Length > 0)
                {
                    return ActiveAugmentation.LongDescriptionOverrideWhenUpgradedAndAugmentedLines;
                }

                if (Upgraded && Skill.UpgradeDescriptionOverridesOriginal)
                {
                    return Skill.LongUpgradeDescriptionLines;
                }

                if (ActiveAugmentation != null && ActiveAugmentation.DescriptionOverridesOriginal)
                {
                    return ActiveAugmentation.LongDescriptionLines;
                }

                return Skill.LongDescriptionLines;
            }
        }

        public string[] LongDescriptionParagraph2Lines
        {
            get
            {
                if (Upgraded && Skill.LongUpgradeDescriptionLines.Length > 0 && !Skill.UpgradeDescriptionOverridesOriginal)
                {
                    return Skill.LongUpgradeDescriptionLines;
                }

                if (ActiveAugmentation != null && ActiveAugmentation.LongDescriptionLines.Length > 0 && !ActiveAugmentation.DescriptionOverridesOriginal)
                {
                    return ActiveAugmentation.LongDescriptionLines;
                }

                return new string[0];
            }
        }

        public string[] LongDescriptionParagraph3Lines
        {
            get
            {
                if (Upgraded && Skill.LongUpgradeDescriptionLines.Length > 0 && !Skill.UpgradeDescriptionOverridesOriginal
                    && ActiveAugmentation != null && ActiveAugmentation.LongDescriptionLines.Length > 0 && !ActiveAugmentation.DescriptionOverridesOriginal)
                {
                    return ActiveAugmentation.LongDescriptionLines;
                }

                return new string[0];
            }
        }

        /// <summary>
        /// Resolves the record from Database.Skills by id. If no record has that id, the other
        /// constructor receives null and throws when it reads Id.
        /// </summary>
        public CharacterSkill(SkillIds skillId, int overrideCastingAnimationId = 0)
            : this(Database.Skills.FirstOrDefault(x => x.Id == skillId), overrideCastingAnimationId)
        {
        }

        public CharacterSkill(Skill skill, int overrideCastingAnimationId = 0)
        {
            _skill = skill;
            // skill must not be null, since its Id is read here.
            SkillId = skill.Id;

            // A zero or negative value leaves the field at 0, which CastingAnimationId treats as
            // no override.
            if (overrideCastingAnimationId > 0)
            {
                _overrideCastingAnimationId = overrideCastingAnimationId;
            }
        }
    }
}
