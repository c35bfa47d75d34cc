/*
 * Implements the lightning elemental skill: potency is split across targets and rounded up. Each
 * successful hit applies Shocked stacks, and each stack raises incoming damage by 15% and expires
 * after one hit. A BattleMage with either augmentation also replaces any earth, ice or fire mark
 * with a Mark of Light.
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
    public class LightningSkill : BattleSkill
    {
        public LightningSkill(Battler owner, CharacterSkill skill) : base(owner, skill, 0, 0, 0)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            var potency = Mathf.CeilToInt((float)Potency / (float)Targets.Count);
            for (int i = 0; i < Targets.Count; ++i)
            {
                Battler battler = Targets[i];
                if (DamageTarget(battler, potency))
                {
                    // An Elementalist with the right augmentation gets three separate Shocked
                    // stacks and everyone else gets one. Each stack carries its own 1.15
                    // multiplier and a hit count of 1.
                    var shockedStatusEffectCount = SpecializationClass == CharacterSpecializationClass.Elementalist && HasRightAugmentation ? 3 : 1;
                    for (int j = 0; j < shockedStatusEffectCount; ++j)
                    {
                        // Only the first application passes true as the second argument to
                        // ApplyStatusEffect; later stacks pass false.
                        battler.ApplyStatusEffect(new StatusEffect("Shocked", "Amplifies next damage taken", StatusIcons.StatusEffectIcon_SeriLightningShocked, 999, false, null)
                        {
                            IncomingDamageMultiplier = 1.15f,
                            ExpireOnHitCount = 1,
                            IsStackable = true,
                        }, j == 0);
                    }

                    if (SpecializationClass == CharacterSpecializationClass.BattleMage)
                    {
                        if (HasLeftAugmentation || HasRightAugmentation)
                        {
                            // The matches are copied with ToList before removal. A Mark of Light
                            // is added only if none is present, so repeated casts keep a single
                            // one.
                            var statesToBeRemoved = battler.StatusEffects.Where(x => x.Name == "Mark of Earth" || x.Name == "Mark of Ice" || x.Name == "Mark of Fire").ToList();
                            foreach (var stateToBeRemoved in statesToBeRemoved)
                            {
                                battler.RemoveStatusEffect(stateToBeRemoved, true, true);
                            }

                            if (battler.StatusEffects.All(x => x.Name != "Mark of Light"))
                            {
                                var lightingMark = new StatusEffect("Mark of Light", "Seri's next attack will trigger this effect", StatusIcons.StatusEffectIcon_SeriMarkOfLightning, 999, false, null)
                                {
                                    BattleMageMarkOfLightning = true
                                };
                                battler.ApplyStatusEffect(lightingMark, true);
                            }
                        }
                    }
                }

            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
