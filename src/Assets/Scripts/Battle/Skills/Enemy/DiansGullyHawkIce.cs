/*
 * Enemy skill tied to SkillIds.DiansGullyHawkIce. It damages every target on the per-target frame
 * and does not invoke the base handler afterwards.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DiansGullyHawkIce : EnemySkill
    {
        public DiansGullyHawkIce(EnemyBattler owner)
            : base(owner, SkillIds.DiansGullyHawkIce)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                DamageTarget(Targets[i]);
            }
        }
    }
}
