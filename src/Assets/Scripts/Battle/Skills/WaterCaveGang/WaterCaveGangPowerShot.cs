/*
 * Enemy skill tied to SkillIds.WaterCaveGangPowerShot. On the per-target payload frame it damages
 * each battler in Targets by index and then calls the base EnemySkill handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.WaterCaveGang
{
    public class WaterCaveGangPowerShot : EnemySkill
    {
        public WaterCaveGangPowerShot(EnemyBattler owner)
            : base(owner, SkillIds.WaterCaveGangPowerShot)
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
