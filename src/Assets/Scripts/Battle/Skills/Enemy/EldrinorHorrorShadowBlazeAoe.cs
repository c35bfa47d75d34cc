/*
 * Enemy skill tied to SkillIds.EldrinorHorrorShadowBlazeAoe. On the main payload frame it calls
 * DamageTarget for every battler in Targets, then runs the base handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EldrinorHorrorShadowBlazeAoe : EnemySkill
    {
        public EldrinorHorrorShadowBlazeAoe(EnemyBattler owner)
            : base(owner, SkillIds.EldrinorHorrorShadowBlazeAoe)
        {
        }

        protected override void HandleMainPayloadFrame()
        {
            foreach (var target in Targets)
            {
                DamageTarget(target);
            }
            base.HandleMainPayloadFrame();
        }
    }
}
