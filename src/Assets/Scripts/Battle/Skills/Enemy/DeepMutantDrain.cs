/*
 * Enemy life-drain skill. Each target is damaged, the amount actually dealt is summed, and the
 * caster is healed once by the sum before the base handler runs.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DeepMutantDrain : EnemySkill
    {
        public DeepMutantDrain(EnemyBattler owner)
            : base(owner, SkillIds.DeepMutantDrain)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            int amountHealed = 0;
            for (int i = 0; i < Targets.Count; i++)
            {
                int actualDamageDealt = 0;
                DamageTarget(Targets[i], out actualDamageDealt);
                amountHealed += actualDamageDealt;
            }
            // Heals after every target is processed. Dealing 60 to one target, for example, heals
            // the caster 60.
            Caster.Heal(amountHealed);
            base.HandlePerTargetPayloadFrame();
        }
    }
}
