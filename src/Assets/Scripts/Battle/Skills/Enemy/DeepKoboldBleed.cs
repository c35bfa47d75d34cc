/*
 * Enemy skill that damages each target. If the target is still alive after the hit, it adds a
 * stackable two-turn bleed whose per-turn damage is rolled separately for that target, expiring at
 * start of turn.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;

using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DeepKoboldBleed : EnemySkill
    {
        public DeepKoboldBleed(EnemyBattler owner)
            : base(owner, SkillIds.DeepKoboldBleed)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                DamageTarget(Targets[i]);
                // Targets killed by the hit just made are skipped, so the bleed only lands on
                // survivors.
                if (!Targets[i].IsDead)
                {
                    // Unity's integer Random.Range excludes its upper bound, so DamagePerTurn is
                    // any value from 15 to 24.
                    Targets[i].ApplyStatusEffect(new StatusEffect("Bleeding", "Deals damage each turn", StatusIcons.StatusEffectIcon_KoboldBleedDot, 2, false, null)
                    {
                        DamagePerTurn = Random.Range(15, 25),
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    }, true);
                }
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
