/*
 * Enemy skill tied to SkillIds.EnemyAoeIce. On the per-target payload frame it calls DamageTarget
 * for every entry of Targets, then runs the base handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EnemyAoeIce : EnemySkill
    {
        public EnemyAoeIce(EnemyBattler owner)
            : base(owner, SkillIds.EnemyAoeIce)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                DamageTarget(Targets[i]);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
