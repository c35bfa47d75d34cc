/*
 * Enemy skill registered under SkillIds.EldrinorWarthogAoe. On the per-target payload frame it
 * damages every battler in Targets, then calls the base handler.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EldrinorWarthogHeadbutt : EnemySkill
    {
        public EldrinorWarthogHeadbutt(EnemyBattler owner)
            : base(owner, SkillIds.EldrinorWarthogAoe)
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
