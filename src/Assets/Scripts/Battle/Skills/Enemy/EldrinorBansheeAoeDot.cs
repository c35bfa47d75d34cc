/*
 * Enemy skill that, on the main payload frame, gives every target a three-turn damage-over-time
 * status that ticks at start of turn.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EldrinorBansheeAoeDot : EnemySkill
    {
        public EldrinorBansheeAoeDot(EnemyBattler owner)
            : base(owner, SkillIds.EldrinorBansheeAoeDot)
        {
        }

        protected override void HandleMainPayloadFrame()
        {
           foreach (var target in Targets)
            {
                // DamagePerTurn is calculated separately for each target using that target's own
                // stats. It is fixed when the status is created.
                target.ApplyStatusEffect(new StatusEffect("Degen", "Deals damage each turn", StatusIcons.StatusEffectIcon_EldrinorAbyssalDot, 3, false, null)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Caster, target, DamageType.Magic, Potency, true, true, true),
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                }, true);
            }
            base.HandleMainPayloadFrame();
        }
    }
}
