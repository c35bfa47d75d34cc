/*
 * Enemy skill tied to SkillIds.EnemyAoeEarth. On the per-target payload frame it damages each
 * battler in Targets by index and then calls the base handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EnemyAoeEarth : EnemySkill
    {
        public EnemyAoeEarth(EnemyBattler owner)
            : base(owner, SkillIds.EnemyAoeEarth)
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
