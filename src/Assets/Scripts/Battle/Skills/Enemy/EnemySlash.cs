/*
 * Enemy skill tied to SkillIds.EnemySlash. On the per-target payload frame it damages every
 * battler in Targets by index, then runs the base handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EnemySlash : EnemySkill
    {
        public EnemySlash(EnemyBattler owner)
            : base(owner, SkillIds.EnemySlash)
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
