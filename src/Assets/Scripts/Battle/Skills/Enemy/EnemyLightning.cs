/*
 * Enemy skill tied to SkillIds.EnemyLightning. On the per-target payload frame it damages each
 * battler in Targets, then calls the base handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EnemyLightning : EnemySkill
    {
        public EnemyLightning(EnemyBattler owner)
            : base(owner, SkillIds.EnemyLightning)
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
