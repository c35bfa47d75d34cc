/*
 * Enemy skill that starts with its cooldown already running. When used, it damages only the first
 * battler in Targets.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.WaterCaveGang
{
    public class WaterCaveGangPummel : EnemySkill
    {
        public WaterCaveGangPummel(EnemyBattler owner)
            : base(owner, SkillIds.WaterCaveGangPummel)
        {
            // CooldownRemaining starts equal to Cooldown, so the cooldown counts down from its
            // full value at the start.
            CooldownRemaining = Cooldown;
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            // With no targets the method returns early, and the base handler is not called.
            if (Targets.Count == 0)
            {
                return;
            }
            Battler target = Targets[0];
            DamageTarget(target);
            base.HandlePerTargetPayloadFrame();
        }
    }
}
