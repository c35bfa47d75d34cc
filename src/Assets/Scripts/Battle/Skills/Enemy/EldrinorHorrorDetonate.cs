/*
 * Enemy skill that damages every target on the main payload frame and makes its own caster die
 * once the skill has finished.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EldrinorHorrorDetonate : EnemySkill
    {
        public EldrinorHorrorDetonate(EnemyBattler owner)
            : base(owner, SkillIds.EldrinorHorrorDetonate)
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

        protected override void SkillUseFinished()
        {
            // The base finish logic runs first, so Die is called only after the skill's normal
            // end-of-use steps have completed.
            base.SkillUseFinished();
            Caster.Die();
        }
    }
}
