/*
 * Implements the ice elemental skill: potency is split across targets and rounded up. Each
 * successful hit applies a Chilled effect that lowers the target's physical and magical damage. A
 * BattleMage with either augmentation also swaps any earth, light or fire mark for a Mark of Ice,
 * which the basic attack later consumes. The base payload handler runs after all targets are
 * processed.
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
    public class IceSkill : BattleSkill
    {
        public IceSkill(Battler owner, CharacterSkill skill) : base(owner, skill, 0, 0, 0)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            var potency = Mathf.CeilToInt((float)Potency / (float)Targets.Count);
            // Example: an Elementalist with the right augmentation gets 0.2, so Chilled multiplies
            // damage by 0.8. Everyone else gets 0.1 and a 0.9 multiplier.
            var damageDown = SpecializationClass == CharacterSpecializationClass.Elementalist && HasRightAugmentation ? 0.2f : 0.1f;
            for (int i = 0; i < Targets.Count; ++i)
            {
                Battler battler = Targets[i];
                if (DamageTarget(battler, potency))
                {
                    // Any existing Chilled is removed before the new one is added, so a repeated
                    // hit replaces the effect rather than adding another copy, even though
                    // IsStackable is set.
                    var existingChilled = battler.StatusEffects.FirstOrDefault(x => x.Name == "Chilled");
                    if (existingChilled != null)
                    {
                        battler.RemoveStatusEffect(existingChilled, true, true);
                    }
                    battler.ApplyStatusEffect(new StatusEffect("Chilled", "Damage is reduced", StatusIcons.StatusEffectIcon_SeriIceFrozen, 2, false, null)
                    {
                        StatusEffectType = StatusEffectType.Frozen,
                        ActualPhysicalDamageMultiplier = 1f - damageDown,
                        ActualMagicalDamageMultiplier = 1f - damageDown,
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    }, true);

                    // No IsDead check is made here, so Chilled and the mark are applied even to a
                    // target the hit killed.
                    if (SpecializationClass == CharacterSpecializationClass.BattleMage)
                    {
                        if (HasLeftAugmentation || HasRightAugmentation)
                        {
                            // ToList snapshots the matches so removal does not disturb the
                            // enumeration. The Mark of Ice is added only when one is not already
                            // present.
                            var statesToBeRemoved = battler.StatusEffects.Where(x => x.Name == "Mark of Earth" || x.Name == "Mark of Light" || x.Name == "Mark of Fire").ToList();
                            foreach (var stateToBeRemoved in statesToBeRemoved)
                            {
                                battler.RemoveStatusEffect(stateToBeRemoved, true, true);
                            }

                            if (battler.StatusEffects.All(x => x.Name != "Mark of Ice"))
                            {
                                var iceMark = new StatusEffect("Mark of Ice", "Seri's next attack will trigger this effect", StatusIcons.StatusEffectIcon_SeriMarkOfIce, 999, false, null)
                                {
                                    BattleMageMarkOfIce = true
                                };
                                battler.ApplyStatusEffect(iceMark, true);
                            }
                        }
                    }
                }
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
