/*
 * Enemy skill that damages every target during the main payload frame rather than the per-target
 * one, and then calls the base main-payload handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DeepKoboldSweep : EnemySkill
    {
        public DeepKoboldSweep(EnemyBattler owner)
            : base(owner, SkillIds.DeepKoboldSweep)
        {
        }

        protected override void HandleMainPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                DamageTarget(Targets[i]);
            }
            base.HandleMainPayloadFrame();
        }
    }
}
