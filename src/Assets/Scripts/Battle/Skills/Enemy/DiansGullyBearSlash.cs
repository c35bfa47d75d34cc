/*
 * Enemy skill that damages each battler in Targets on the per-target payload frame. This override
 * does not call the base handler after its loop.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DiansGullyBearSlash : EnemySkill
    {
        public DiansGullyBearSlash(EnemyBattler owner)
            : base(owner, SkillIds.DiansGullyBearSlash)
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
