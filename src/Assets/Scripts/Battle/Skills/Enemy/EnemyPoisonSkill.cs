/*
 * Enemy skill that hits each target. If the hit succeeds and the target survives, it works out a
 * separate magic-damage value with potency 5 and, when that value is positive, applies a
 * three-turn poison with that per-turn damage.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EnemyPoisonSkill : EnemySkill
    {
        public EnemyPoisonSkill(EnemyBattler owner)
            : base(owner, SkillIds.EnemyPoisonDebuff)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // DamageTarget runs first and must return true. IsDead is then read after the hit,
                // so a killing blow adds no poison.
                if (DamageTarget(Targets[i]) && !Targets[i].IsDead)
                {
                    bool isCrit;
                    bool isLuckyHit;
                    bool isDodged;
                    // This is a second calculation, separate from the hit itself. Its crit,
                    // lucky-hit and dodge results come back through out parameters, and only the
                    // returned number is kept.
                    int poisonDamage = DamageCalculator.CalculateDamage(Caster, Targets[i], DamageType.Magic, 5, out isCrit, out isLuckyHit, out isDodged, false, true, true, true, false, false);
                    // A result of zero or less skips the status entirely, so no poison with zero
                    // damage is created.
                    if (poisonDamage > 0)
                    {
                        Targets[i].ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_Poison, 3, false, null)
                        {
                            StatusEffectType = StatusEffectType.Poison,
                            DamagePerTurn = poisonDamage,
                            StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                        }, true);
                    }
                }
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
