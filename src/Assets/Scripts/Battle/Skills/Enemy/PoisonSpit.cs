/*
 * Enemy skill that deals no direct damage. It gives every target a stackable three-turn poison
 * whose per-turn damage is rolled separately for each target.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.StatusEffects;

using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class PoisonSpit : EnemySkill
    {
        public PoisonSpit(EnemyBattler owner)
            : base(owner, SkillIds.EnemyPoisonSpit)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // The integer Random.Range excludes its upper bound, so DamagePerTurn falls
                // between 15 and 19. The poison expires at start of turn.
                Targets[i].ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_PoisonSpit, 3, false, null)
                {
                    StatusEffectType = StatusEffectType.Poison,
                    DamagePerTurn = Random.Range(15, 20),
                    IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                }, true);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
