/*
 * Heals each target and strips harmful status effects. Which effects are removed depends on the
 * upgrade and on the Valkyrie left augmentation. Ranger augmentations add either a heal-over-time
 * on the target or a stacking physical damage buff on the caster for each effect removed. Effects
 * are gathered into a list first and removed afterwards, and the base handler runs once after all
 * targets.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.Skills.Lita
{
    public class CleanseSkill : BattleSkill
    {
        /// <summary>
        /// This true value is passed on to DamageCalculator.CalculateHeal when the Healing Salve
        /// amount is computed.
        /// </summary>
        public override bool UseHighestDamageStat
        {
            get { return true; }
        }

        public override DamageType DamageType
        {
            get
            {
                var baseType = base.DamageType;
                return Caster.BattlerStats.SpecializationClass != CharacterSpecializationClass.Valkyrie
                    ? baseType
                    : DamageType.Unaspected;
            }
        }

        public CleanseSkill(Battler owner, CharacterSkill skill) : base(owner, skill, 0, 0, 0)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (var target in Targets)
            {
                // Valkyrie with the right augmentation skips the direct Potency heal; every other
                // build heals.
                if (SpecializationClass != CharacterSpecializationClass.Valkyrie || !HasRightAugmentation)
                    HealTarget(target, false, Potency, false);

                // Collecting first leaves target.StatusEffects unchanged while it is being
                // indexed.
                var toRemove = new List<StatusEffect>();
                for (int i = 0; i < target.StatusEffects.Count; i++)
                {
                    // Poison is removed in every build, even without the upgrade.
                    if (target.StatusEffects[i].StatusEffectType == StatusEffectType.Poison)
                    {
                        toRemove.Add(target.StatusEffects[i]);
                    }
                    else if (!target.StatusEffects[i].IsBeneficial)
                    {
                        // For a harmful effect, Valkyrie left removes the ones that persist beyond
                        // battle, and the upgraded skill removes the ones that do not. With both,
                        // every harmful effect goes. With neither, only poison is removed.
                        if (SpecializationClass == CharacterSpecializationClass.Valkyrie &&
                            HasLeftAugmentation && target.StatusEffects[i].PersistsBeyondBattle)
                            toRemove.Add(target.StatusEffects[i]);
                        else if (IsUpgraded && !target.StatusEffects[i].PersistsBeyondBattle)
                            toRemove.Add(target.StatusEffects[i]);
                    }
                }
                for (int i = 0; i < toRemove.Count; i++)
                {
                    target.RemoveStatusEffect(toRemove[i], false, false);
                }

                //Ranger/Left
                if(SpecializationClass == CharacterSpecializationClass.Ranger && HasLeftAugmentation)
                {
                    bool critical;
                    // Power 3 goes into CalculateHeal once, and the result becomes the salve's
                    // fixed heal for each turn.
                    int power = 3;
                    int healing = DamageCalculator.CalculateHeal(Caster, target, power, out critical, false,
                        UseHighestDamageStat);

                    // The salve skips ticking this turn only when the caster targets themself.
                    target.ApplyStatusEffect(new StatusEffect("Healing Salve", "Restores HP each turn",
                        StatusIcons.StatusEffectIcon_LitaCleanseRegen, 2)
                    {
                        HealPerTurn = healing,
                        IsStackable = true,
                        IsBeneficial = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn,
                        SkipTickingThisTurn = target == Caster
                    });
                }
                //Ranger/Right
                else if (SpecializationClass == CharacterSpecializationClass.Ranger && HasRightAugmentation)
                {
                    // One Damage Up stack goes on the caster for each removed effect, counted per
                    // target. Two effects removed from each of two targets give four stacks.
                    for (var i = 0; i < toRemove.Count; i++)
                    {
                        Caster.ApplyStatusEffect(new StatusEffect("Damage Up", "Physical damage is increased",
                            StatusIcons.StatusEffectIcon_LitaCleanseStackingAtkBuff, 999)
                        {
                            ActualPhysicalDamageMultiplier = 1.05f,
                            IsStackable = true,
                            IsBeneficial = true
                        });
                    }
                }
            }

            base.HandlePerTargetPayloadFrame();
        }
    }
}
