/*
 * Enemy skill tied to SkillIds.EnemyIce. It damages each battler in Targets on the per-target
 * payload frame, then runs the base handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EnemyIce : EnemySkill
    {
        public EnemyIce(EnemyBattler owner)
            : base(owner, SkillIds.EnemyIce)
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
