/*
 * Enemy skill tied to SkillIds.CastleAtanaWideSlash. On the per-target payload frame it damages
 * each entry of Targets by index, then calls the base EnemySkill handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class CastleAtanaWideSlash : EnemySkill
    {
        public CastleAtanaWideSlash(EnemyBattler owner)
            : base(owner, SkillIds.CastleAtanaWideSlash)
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
