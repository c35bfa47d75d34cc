/*
 * Enemy skill that deals damage equal to each target's current HP on the payload frame. When the
 * skill finishes, it heals the caster by 300 for every battler still listed in Targets.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Arger
{
    public class ArgerSacrificeSkill : EnemySkill
    {
        public ArgerSacrificeSkill(EnemyBattler owner)
            : base(owner, SkillIds.ArgerSacrifice)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (var target in Targets)
            {
                // Using the target's own Hp as the amount sets the damage to all of its remaining
                // HP.
                target.Damage(target.BattlerStats.Hp);
            }
            base.HandlePerTargetPayloadFrame();
        }

        protected override void SkillUseFinished()
        {
            foreach (var target in Targets)
            {
                // Heal runs once per loop pass, so two targets give two heals of 300, 600 in
                // total.
                EnemyCaster.Heal(300, false);
            }
            base.SkillUseFinished();
        }
    }
}
