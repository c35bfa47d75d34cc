/*
 * Enemy skill tied to SkillIds.EnemyFire. On the per-target payload frame it calls DamageTarget on
 * every entry of Targets, then defers to the base EnemySkill handler.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EnemyFire : EnemySkill
    {
        public EnemyFire(EnemyBattler owner)
            : base(owner, SkillIds.EnemyFire)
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
