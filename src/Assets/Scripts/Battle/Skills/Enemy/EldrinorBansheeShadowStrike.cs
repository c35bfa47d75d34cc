/*
 * Enemy skill tied to SkillIds.EldrinorBansheeShadowStrike. On the per-target payload frame it
 * damages every battler in Targets, then calls the base EnemySkill handler.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EldrinorBansheeShadowStrike : EnemySkill
    {
        public EldrinorBansheeShadowStrike(EnemyBattler owner)
            : base(owner, SkillIds.EldrinorBansheeShadowStrike)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (var target in Targets)
            {
                DamageTarget(target);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
