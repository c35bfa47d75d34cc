/*
 * Implements the earth elemental skill: its potency is split across all targets, and every target
 * that is hit and survives is dazed. An Elementalist with the right augmentation also slows the
 * target. A BattleMage with either augmentation replaces any fire, light or ice mark with a Mark
 * of Earth for the basic attack to consume. The base payload handler runs only after every target
 * is processed.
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
    public class EarthSkill : BattleSkill
    {
        public EarthSkill(Battler owner, CharacterSkill skill) : base(owner, skill, 0, 0, 0)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            // Each target gets the total potency divided by the target count, rounded up, so the
            // sum can exceed Potency. For example, 10 over 3 targets gives 4 each, 12 in all.
            var potency = Mathf.CeilToInt((float)Potency / (float)Targets.Count);
            for (int i = 0; i < Targets.Count; ++i)
            {
                Battler battler = Targets[i];
                bool success = DamageTarget(battler, potency);
                if (success)
                {
                    if (!battler.IsDead)
                    {
                        if (SpecializationClass == CharacterSpecializationClass.Elementalist && HasRightAugmentation)
                        {
                            // Slow multiplies speed by 0.8, a 20% reduction, expiring on the
                            // end-of-turn schedule.
                            var slowStatusEffect = new StatusEffect("Slow", "Speed is reduced", StatusIcons.StatusEffectIcon_SeriEarthSlow, 2, false, null)
                            {
                                StatusEffectType = StatusEffectType.Slow,
                                ActualSpeedMultiplier = 0.8f,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
                            };
                            battler.ApplyStatusEffect(slowStatusEffect, true);
                        }
                        else if (SpecializationClass == CharacterSpecializationClass.BattleMage)
                        {
                            if (HasLeftAugmentation || HasRightAugmentation)
                            {
                                // ToList copies the matches first, so removing them does not
                                // change the status collection while it is being enumerated.
                                var statesToBeRemoved = battler.StatusEffects.Where(x => x.Name == "Mark of Fire" || x.Name == "Mark of Light" || x.Name == "Mark of Ice").ToList();
                                foreach (var stateToBeRemoved in statesToBeRemoved)
                                {
                                    battler.RemoveStatusEffect(stateToBeRemoved, true, true);
                                }

                                // The mark is added only when no Mark of Earth is present, so
                                // recasting does not stack it.
                                if (battler.StatusEffects.All(x => x.Name != "Mark of Earth"))
                                {
                                    var earthMark = new StatusEffect("Mark of Earth", "Seri's next attack will trigger this effect", StatusIcons.StatusEffectIcon_SeriMarkOfEarth, 999, false, null)
                                    {
                                        BattleMageMarkOfEarth = true
                                    };
                                    battler.ApplyStatusEffect(earthMark, true);
                                }
                            }
                        }
                        // The daze applies for every specialization, not just the two branches
                        // above.
                        battler.Daze();
                    }
                }
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
