/*
 * Drives a wyvern boss through a fixed two-turn opening and then an alternating cycle of skills.
 * The constructor builds four custom skills whose callbacks deal direct damage or apply stackable
 * poison, and registers three of them on the owner. BeginTurn counts turns, and FindAndUseSkill
 * reads that count and a divebomb flag to choose the next skill and its targets.
 */
using Assets.Scripts.Data;
using System.Collections.Generic;
using Assets.Scripts.Battle.Skills;
using CustomSkill = Assets.Scripts.Battle.Skills.CustomSkill;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class WyvernAI : BossAI
    {
        private const int BuffetPotency = 6;
        private const int DivebombPotency = 25;
        private const int PoisonSprayPotency = 4;
        private const int PoisonSpitPotency = 6;
        private const int PoisonSpitDotPotency = 6;
        private readonly CustomSkill _buffetSkill;
        private readonly CustomSkill _divebombSkill;
        private readonly CustomSkill _poisonAoeSkill;
        private readonly CustomSkill _poisonSpitSkill;
        /// <summary>
        /// Starts at 0 and is raised at the start of each turn, so the first turn reads 1 and the
        /// second reads 2.
        /// </summary>
        private int _turnNumber;
        /// <summary>
        /// Set after a divebomb and cleared after a random skill, so from the third turn onward the
        /// two alternate.
        /// </summary>
        private bool _divebombedLastTurn;

        public WyvernAI(EnemyBattler owner) : base(owner)
        {
            _poisonSpitSkill = new CustomSkill(owner, "Poison Spit", false, 138, 12, SkillScope.SingleEnemy, DamageType.Magic, PoisonSpit);
            _poisonAoeSkill = new CustomSkill(owner, "Poison Spray", true, 268, 3, SkillScope.AllEnemies, DamageType.Magic, PoisonSpray);
            _buffetSkill = new CustomSkill(owner, "Buffet", true, 658, 3, SkillScope.AllEnemies, DamageType.Physical, Buffet);
            // Divebomb is not added to Owner.Skills; it is only used through its field in
            // FindAndUseSkill.
            _divebombSkill = new CustomSkill(owner, "Divebomb", false, 657, 40, SkillScope.SingleEnemy, DamageType.Physical, Divebomb);
            Owner.Skills.Add(_poisonSpitSkill);
            Owner.Skills.Add(_poisonAoeSkill);
            Owner.Skills.Add(_buffetSkill);
        }

        public override void BeginTurn()
        {
            _turnNumber++;
            base.BeginTurn();
        }

        private void PoisonSpit(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                var damage = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, PoisonSpitPotency, true);
                target.Damage(damage);
                // Poison is applied only when the hit did damage and left the target alive; a
                // zero-damage hit or a kill skips it.
                if (damage <= 0 || target.IsDead) continue;

                // Stackable 3-turn poison that expires at the start of a turn; its per-turn damage
                // is computed separately with PoisonSpitDotPotency.
                target.ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_MimicPoisonSpit, 3)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, PoisonSpitDotPotency, true, true, true),
                    StatusEffectType = StatusEffectType.Poison,
                    IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                });
            }
        }

        private void PoisonSpray(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                // Spray deals no hit damage; each target only gets a stackable 2-turn poison, one
                // turn shorter than Poison Spit's.
                target.ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_MimicPoisonMist, 2)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, PoisonSprayPotency, true, true, true),
                    StatusEffectType = StatusEffectType.Poison,
                    IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                });
            }
        }

        private void Buffet(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, BuffetPotency, true));
            }
        }

        private void Divebomb(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, DivebombPotency, true));
            }
        }

        /// <summary>
        /// Trace: turn 1 casts Poison Spray on all players, turn 2 casts Buffet on all players,
        /// turn 3 Divebombs one target because the flag starts false, turn 4 uses a random skill,
        /// turn 5 Divebombs again, and so on.
        /// </summary>
        protected override void FindAndUseSkill()
        {
            if (_turnNumber == 1) // Always open with the AOE
            {
                Owner.UseSkill(Battle, _poisonAoeSkill, Battle.ValidPlayers.ToArray());
            }
            else if (_turnNumber == 2) // Second AOE
            {
                Owner.UseSkill(Battle, _buffetSkill, Battle.ValidPlayers.ToArray());
            }
            else if (!_divebombedLastTurn) // Divebomb every other turn, poison spit or AOE otherwise
            {
                Owner.UseSkill(Battle, _divebombSkill, new Battler[] { GetSingleTarget() });
                _divebombedLastTurn = true;
            }
            else
            {
                UseRandomSkill();
                _divebombedLastTurn = false;
            }
        }
    }
}
