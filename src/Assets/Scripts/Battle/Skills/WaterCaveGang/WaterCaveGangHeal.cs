/*
 * Enemy skill tied to SkillIds.WaterCaveGangHeal. On the per-target payload frame it calls
 * HealTarget for each battler in Targets, then runs the base handler.
 */
namespace Assets.Scripts.Battle.Skills.WaterCaveGang
{
    public class WaterCaveGangHeal : EnemySkill
    {
        public WaterCaveGangHeal(EnemyBattler owner)
            : base(owner, SkillIds.WaterCaveGangHeal)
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
