/*
 * Enemy skill tied to SkillIds.CastleAtanaSkewer. On the per-target payload frame it calls
 * DamageTarget for every battler in Targets and then defers to the base handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class CastleAtanaSkewer : EnemySkill
    {
        public CastleAtanaSkewer(EnemyBattler owner)
            : base(owner, SkillIds.CastleAtanaSkewer)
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
