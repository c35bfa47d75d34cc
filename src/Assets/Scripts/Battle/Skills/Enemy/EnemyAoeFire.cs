/*
 * Enemy skill tied to SkillIds.EnemyAoeFire. On the per-target payload frame it damages each
 * battler in Targets by index, then runs the base handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EnemyAoeFire : EnemySkill
    {
        public EnemyAoeFire(EnemyBattler owner)
            : base(owner, SkillIds.EnemyAoeFire)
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
