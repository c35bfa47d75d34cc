/*
 * Enemy skill tied to SkillIds.DiansGullyCubSlash. It damages every target by index and returns
 * without calling the base per-target handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DiansGullyCubSlash : EnemySkill
    {
        public DiansGullyCubSlash(EnemyBattler owner)
            : base(owner, SkillIds.DiansGullyCubSlash)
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
