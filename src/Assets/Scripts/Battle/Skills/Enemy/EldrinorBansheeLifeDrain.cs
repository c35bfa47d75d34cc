/*
 * Enemy life-drain skill. It damages each target, adds up the damage actually dealt through the
 * out parameter, and then heals the caster once by that total.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EldrinorBansheeLifeDrain : EnemySkill
    {
        public EldrinorBansheeLifeDrain(EnemyBattler owner)
            : base(owner, SkillIds.EldrinorBansheeLifeDrain)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            int amountHealed = 0;
            for (int i = 0; i < Targets.Count; i++)
            {
                int actualDamageDealt;
                DamageTarget(Targets[i], out actualDamageDealt);
                amountHealed += actualDamageDealt;
            }
            // The heal comes after the loop. For example, 30 plus 50 dealt gives one heal of 80.
            Caster.Heal(amountHealed);
            base.HandlePerTargetPayloadFrame();
        }
    }
}
