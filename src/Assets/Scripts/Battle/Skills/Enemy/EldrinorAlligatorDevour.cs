/*
 * Enemy skill tied to SkillIds.EldrinorAlligatorDevour. On the per-target payload frame it calls
 * DamageTarget for every battler in Targets, then passes on to the base handler.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EldrinorAlligatorDevour : EnemySkill
    {
        public EldrinorAlligatorDevour(EnemyBattler owner)
            : base(owner, SkillIds.EldrinorAlligatorDevour)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (var target in Targets)
            {
                DamageTarget(target);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
