/*
 * Implements the fire elemental skill: potency is split evenly across targets and rounded up. Each
 * successful hit leaves a stackable Burning effect whose per-turn damage is calculated when it is
 * applied. An Elementalist with the right augmentation doubles that damage-over-time potency from
 * 5 to 10. A BattleMage with either augmentation swaps any other mark for a Mark of Fire.
 */
using System;
using UnityEngine;
using Assets.Scripts.Audio;
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using System.Linq;

namespace Assets.Scripts.Battle.Skills.Seri
{
    public class FireSkill : BattleSkill
    {
        public FireSkill(Battler owner, CharacterSkill skill) : base(owner, skill, 0, 0, 0)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            var potency = Mathf.CeilToInt((float)Potency / (float)Targets.Count);
            var dotPotency = SpecializationClass == CharacterSpecializationClass.Elementalist && HasRightAugmentation ? 10 : 5;
            for (int i = 0; i < Targets.Count; ++i)
            {
                Battler battler = Targets[i];
                // These receive outputs from CalculateDamage, but the handler never reads them.
                var even = false;
                var critical = false;
                var wasCritical = false;
                if (DamageTarget(battler, potency))
                {
                    // DamagePerTurn is computed once here from the caster and this target. The
                    // burn expires on the start-of-turn schedule.
                    battler.ApplyStatusEffect(new StatusEffect("Burning", "Deals damage each turn", StatusIcons.StatusEffectIcon_SeriFireDot, 2, false, null)
                    {
                        StatusEffectType = StatusEffectType.Burn,
                        DamagePerTurn = DamageCalculator.CalculateDamage(Caster, battler, DamageType.Magic, dotPotency, out even, out wasCritical, out critical, false, true, true, true, true, false, null),
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn,
                    }, true);

                    // Unlike the earth skill, this path has no IsDead check, so a target killed by
                    // the hit still receives the burn and the mark.
                    if (SpecializationClass == CharacterSpecializationClass.BattleMage)
                    {
                        if (HasLeftAugmentation || HasRightAugmentation)
                        {
                            // The matches are materialized with ToList before removal so the
                            // status list is not modified while it is enumerated.
                            var statesToBeRemoved = battler.StatusEffects.Where(x => x.Name == "Mark of Earth" || x.Name == "Mark of Light" || x.Name == "Mark of Ice").ToList();
                            foreach (var stateToBeRemoved in statesToBeRemoved)
                            {
                                battler.RemoveStatusEffect(stateToBeRemoved, true, true);
                            }

                            if (battler.StatusEffects.All(x => x.Name != "Mark of Fire"))
                            {
                                var fireMark = new StatusEffect("Mark of Fire", "Seri's next attack will trigger this effect", StatusIcons.StatusEffectIcon_SeriMarkOfFire, 999, false, null)
                                {
                                    BattleMageMarkOfFire = true
                                };
                                battler.ApplyStatusEffect(fireMark, true);
                            }
                        }
                    }
                }
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
