/*
 * Enemy skill that deals no direct damage. It gives each living target a three-turn poison, not
 * set as stackable, with a per-target random per-turn damage value.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.StatusEffects;

using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class SilverSerpentBite : EnemySkill
    {
        public SilverSerpentBite(EnemyBattler owner)
            : base(owner, SkillIds.SilverSerpentBite)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Dead targets are skipped, so the poison only goes onto living battlers.
                if (!Targets[i].IsDead)
                {
                    // Random.Range(15, 20) on ints returns a value from 15 to 19, rolled anew for
                    // each target.
                    Targets[i].ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_SilverSerpentPotentPoison, 3, false, null)
                    {
                        StatusEffectType = StatusEffectType.Poison,
                        DamagePerTurn = Random.Range(15, 20),
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    }, true);
                }
            }

            base.HandlePerTargetPayloadFrame();
        }
    }
}
