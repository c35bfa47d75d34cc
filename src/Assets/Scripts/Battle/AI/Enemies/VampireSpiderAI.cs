/*
 * Runs a spider enemy that takes turns between a vampire bite that heals it and a stacking poison
 * spit, always aimed at one target. A single flag set inside each skill's callback drives the
 * switch, so it moves on only when a callback actually runs.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;

namespace Assets.Scripts.Battle.AI.Enemies
{
    public class VampireSpiderAI : EnemyAI
    {
        private const int PoisonSpitPotency = 4;
        private const int BitePotency = 6;

        /// <summary>
        /// Starts false, so the first turn bites; Bite sets it and Poison Spit clears it.
        /// </summary>
        private bool _bitLastTurn;
        private CustomSkill _poisonSpit;
        private CustomSkill _bite;

        public VampireSpiderAI(EnemyBattler owner) : base(owner)
        {
            _poisonSpit = new CustomSkill(Owner, "Poison Spit", false, 138, 12, SkillScope.SingleEnemy, DamageType.Physical, PoisonSpit);
            _bite = new CustomSkill(Owner, "Vampire Bite", false, 219, 10, SkillScope.SingleEnemy, DamageType.Physical, Bite);
        }

        private void PoisonSpit(List<Battler> targets)
        {
            _bitLastTurn = false;

            foreach (var target in targets)
            {
                // DamagePerTurn is fixed when the effect is applied, from the spider's stats at
                // that moment, and the poison is marked stackable.
                target.ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_PoisonSpit, 3, false)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, PoisonSpitPotency, true, false, true),
                    IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                });
            }
        }

        private void Bite(List<Battler> targets)
        {
            _bitLastTurn = true;
            // The flag is already set, so even a bite with no target counts as having bitten.
            if (targets.Count == 0)
                return;

            var target = targets[0];

            var missed = false;

            var hits = false;
            var crit = false;

            target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, BitePotency, out hits, out crit, out missed));

            // A missed bite, or one that landed on the spider itself, gives no heal; any other
            // bite heals by 9999.
            if (missed)
                return;

            if (target == Owner)
                return;

            Owner.Heal(9999);
        }

        protected override void FindAndUseSkill()
        {
            var skill = _bitLastTurn ? _poisonSpit : _bite;
            Owner.UseSkill(Battle, skill, new Battler[] { GetSingleTarget() }, true);
        }
    }
}
