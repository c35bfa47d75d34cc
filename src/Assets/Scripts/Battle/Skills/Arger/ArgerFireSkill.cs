/*
 * Enemy skill tied to SkillIds.ArgerFire. On the per-target payload frame it calls DamageTarget
 * once for each entry in Targets, in list order, and then runs the base EnemySkill handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Arger
{
    public class ArgerFireSkill : EnemySkill
    {
        public ArgerFireSkill(EnemyBattler owner)
            : base(owner, SkillIds.ArgerFire)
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
