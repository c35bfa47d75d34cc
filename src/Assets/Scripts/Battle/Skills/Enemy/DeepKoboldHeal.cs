/*
 * Enemy skill tied to SkillIds.DeepKoboldHeal. On the per-target payload frame it calls HealTarget
 * for every battler in Targets, then runs the base handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DeepKoboldHeal : EnemySkill
    {
        public DeepKoboldHeal(EnemyBattler owner)
            : base(owner, SkillIds.DeepKoboldHeal)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                HealTarget(Targets[i]);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
