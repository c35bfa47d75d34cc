/*
 * Enemy skill tied to SkillIds.WaterCaveGangWideSlash. On the per-target payload frame it calls
 * DamageTarget on every battler in Targets, walking by index, then runs the base handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.WaterCaveGang
{
    public class WaterCaveGangWideSlash : EnemySkill
    {
        public WaterCaveGangWideSlash(EnemyBattler owner)
            : base(owner, SkillIds.WaterCaveGangWideSlash)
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
