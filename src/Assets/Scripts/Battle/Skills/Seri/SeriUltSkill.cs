/*
 * An ultimate whose strike count, per-strike potency, animation and payload timing depend on
 * specialization and the left augmentation. The right augmentation adds elemental debuffs to each
 * hit. Use sets _strikesRemaining and _skillUseInProgress, and SelectTargetForMultipleStrike
 * counts the strikes down. Potency, PerTargetAnimation and PerTargetAnimationPayloadFrame read
 * that same count, so each strike's values line up. SkillUseFinished clears the flag, so Potency
 * returns the whole-use total again between uses.
 */
using System.Linq;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Models;
using Assets.Scripts.UI;
using Animation = Assets.Scripts.Data.Animation;

namespace Assets.Scripts.Battle.Skills.Seri
{
    public class SeriUltSkill : BattleSkill
    {
        /// <summary>
        /// False outside a use, which makes Potency return the combined total instead of a
        /// per-strike value.
        /// </summary>
        private bool _skillUseInProgress;
        /// <summary>
        /// Set to 5 or 8 in Use and decremented in SelectTargetForMultipleStrike. Other builds
        /// leave it unchanged.
        /// </summary>
        private int _strikesRemaining;

        public override bool StrikesMultipleTimes
        {
            // Depends only on the left augmentation, for every specialization.
            get { return HasLeftAugmentation; }
        }

        public override int Potency
        {
            get
            {
                if (SpecializationClass == CharacterSpecializationClass.Elementalist && HasLeftAugmentation)
                {
                    // 150 equals five strikes of 30, the count that Use sets for this build.
                    if (!_skillUseInProgress)
                        return 150;
                    return 30;
                }

                if (SpecializationClass == CharacterSpecializationClass.BattleMage && HasLeftAugmentation)
                {
                    if (!_skillUseInProgress)
                        return 152;
                    // Keyed on the count minus one. With 8 remaining the first strike is 23, then
                    // 15, alternating down to 15 at a count of 1. Four 23s and four 15s total 152,
                    // which matches the value outside a use.
                    switch (_strikesRemaining - 1)
                    {
                        case 7:
                            return 23;
                        case 6:
                            return 15;
                        case 5:
                            return 23;
                        case 4:
                            return 15;
                        case 3:
                            return 23;
                        case 2:
                            return 15;
                        case 1:
                            return 23;
                        case 0:
                            return 15;
                    }
                }

                // Other builds, and counts outside 1 to 8, fall back to base.Potency.
                return base.Potency;
            }
        }

        protected override Animation PerTargetAnimation
        {
            get
            {
                if (SpecializationClass != CharacterSpecializationClass.BattleMage || !HasLeftAugmentation)
                    return base.PerTargetAnimation;

                var animationId = 0;
                // Even counts (8, 6, 4, 2) each have their own animation and get potency 23. Every
                // odd count uses 542 and gets potency 15.
                switch (_strikesRemaining)
                {
                    case 8:
                        animationId = 77;
                        break;
                    case 7:
                        animationId = 542;
                        break;
                    case 6:
                        animationId = 79;
                        break;
                    case 5:
                        animationId = 542;
                        break;
                    case 4:
                        animationId = 78;
                        break;
                    case 3:
                        animationId = 542;
                        break;
                    case 2:
                        animationId = 80;
                        break;
                    case 1:
                        animationId = 542;
                        break;
                }

                return Database.Animations.First(x => x.Id == animationId);
            }
        }

        protected override int PerTargetAnimationPayloadFrame
        {
            get
            {
                if (SpecializationClass != CharacterSpecializationClass.BattleMage || !HasLeftAugmentation)
                    return base.PerTargetAnimationPayloadFrame;
                // Payload frames follow the same count as the animation table, so both tables must
                // change together to keep the hit matched with its visual. Any other count gives
                // frame 0.
                switch (_strikesRemaining)
                {
                    case 8:
                        return 35;
                    case 7:
                        return 45;
                    case 6:
                        return 25;
                    case 5:
                        return 40;
                    case 4:
                        return 19;
                    case 3:
                        return 40;
                    case 2:
                        return 39;
                    case 1:
                        return 40;
                    default:
                        return 0;
                }
            }
        }

        public SeriUltSkill(Battler owner, CharacterSkill skill)
            : base(owner, skill, 0, 0, 0)
        {
        }

        public override void Use(Battler[] targets, int startDelayInFrames)
        {
            if (SpecializationClass == CharacterSpecializationClass.Elementalist && HasLeftAugmentation)
            {
                _strikesRemaining = 5;
                // The caller's targets are discarded and replaced with one random enemy.
                targets = new[] {GetRandomEnemy()};
            }
            else if (SpecializationClass == CharacterSpecializationClass.BattleMage && HasLeftAugmentation)
            {
                _strikesRemaining = 8;
            }

            // Set before base.Use, so Potency returns per-strike values for the whole sequence.
            _skillUseInProgress = true;
            base.Use(targets, startDelayInFrames);
        }

        protected override void SkillUseFinished()
        {
            base.SkillUseFinished();
            _skillUseInProgress = false;
        }

        protected override Battler SelectTargetForMultipleStrike()
        {
            // Because the decrement comes first, a count of 8 yields targets for seven calls and
            // null on the eighth.
            _strikesRemaining--;

            if (_strikesRemaining <= 0 || Targets.Count == 0)
                return null;

            // Elementalist left picks a fresh random enemy for each strike. Other builds repeat
            // the first target and stop once it is dead.
            if (SpecializationClass == CharacterSpecializationClass.Elementalist && HasLeftAugmentation)
                return GetRandomEnemy();

            if (!Targets[0].IsDead)
                return Targets[0];

            return null;
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            // Unlike the Lita skills, the base handler runs here before the damage.
            base.HandlePerTargetPayloadFrame();

            for (var i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];
                // Potency is read at this moment, so it reflects the current strike count.
                DamageTarget(target, Potency);

                // Skips dead targets and any build other than Elementalist or BattleMage with the
                // right augmentation.
                if (target.IsDead || ((SpecializationClass != CharacterSpecializationClass.Elementalist ||
                                       !HasRightAugmentation) &&
                                      (SpecializationClass != CharacterSpecializationClass.BattleMage ||
                                       !HasRightAugmentation)))
                    continue;

                // Elementalist right applies three Shocked stacks and BattleMage right applies
                // one. The second argument is true only for the first stack.
                var shockStacksToApply =
                    SpecializationClass == CharacterSpecializationClass.Elementalist && HasRightAugmentation ? 3 : 1;
                for (var j = 0; j < shockStacksToApply; j++)
                    target.ApplyStatusEffect(new StatusEffect("Shocked", "Amplifies next damage taken",
                        StatusIcons.StatusEffectIcon_SeriLightningShocked, 999)
                    {
                        IncomingDamageMultiplier = 1.15f,
                        ExpireOnHitCount = 1,
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    }, j == 0);

                // Any existing Chilled is removed before the new one is applied.
                var slow = target.StatusEffects.FirstOrDefault(x => x.Name == "Chilled");
                if (slow != null)
                    target.RemoveStatusEffect(slow, true, true);
                // The damage multipliers become 0.8 for Elementalist right and 0.9 for BattleMage
                // right.
                var slowAmount =
                    SpecializationClass == CharacterSpecializationClass.Elementalist && HasRightAugmentation
                        ? 0.2f
                        : 0.1f;
                target.ApplyStatusEffect(new StatusEffect("Chilled", "Damage is reduced",
                    StatusIcons.StatusEffectIcon_SeriIceFrozen, 2)
                {
                    StatusEffectType = StatusEffectType.Frozen,
                    ActualPhysicalDamageMultiplier = 1 - slowAmount,
                    ActualMagicalDamageMultiplier = 1 - slowAmount,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                });

                // Burning uses magic power 10 for Elementalist right and 5 otherwise, computed
                // against this target when it is applied.
                var burnMagicPower =
                    SpecializationClass == CharacterSpecializationClass.Elementalist && HasRightAugmentation ? 10 : 5;
                target.ApplyStatusEffect(new StatusEffect("Burning", "Deals damage each turn",
                    StatusIcons.StatusEffectIcon_SeriFireDot, 2)
                {
                    StatusEffectType = StatusEffectType.Burn,
                    IsStackable = true,
                    DamagePerTurn = DamageCalculator.CalculateDamage(Caster, target, DamageType.Magic, burnMagicPower),
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                });

                if (SpecializationClass == CharacterSpecializationClass.Elementalist && HasRightAugmentation)
                    target.ApplyStatusEffect(new StatusEffect("Slow", "Speed is reduced",
                        StatusIcons.StatusEffectIcon_SeriEarthSlow, 2)
                    {
                        StatusEffectType = StatusEffectType.Slow,
                        ActualSpeedMultiplier = .8f,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    });

                // Each surviving target of a right-augmented build is dazed after its debuffs.
                target.Daze();
            }
        }
    }
}
