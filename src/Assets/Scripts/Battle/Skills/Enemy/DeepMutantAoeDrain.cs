/*
 * Enemy skill that damages each target, adds up the damage that DamageTarget reports through its
 * out parameter, and heals the caster by that total.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DeepMutantAoeDrain : EnemySkill
    {
        public DeepMutantAoeDrain(EnemyBattler owner)
            : base(owner, SkillIds.DeepMutantAoeDrain)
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
            // One heal after the loop. For example, 40 and 35 dealt gives a single heal of 75, and
            // no targets gives a heal of 0.
            Caster.Heal(amountHealed);
            base.HandlePerTargetPayloadFrame();
        }
    }
}
