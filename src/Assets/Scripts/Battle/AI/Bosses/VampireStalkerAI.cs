/*
 * Runs a boss that opens with three Shadow Strikes and a Vampire Bite, then repeats two Shadow
 * Strikes and a Bite for the rest of the battle. Shadow Strike deals physical damage at potency 20
 * to each target it is given. The Bite deals potency 5 to the first target and, if it connects on
 * someone other than the boss, heals the boss by 9999. FindAndUseSkill turns the current pattern
 * entry's scope into a target list and advances the index.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class VampireStalkerAI : BossAI
    {
        private const int AttackPotency = 4;
        private const int BitePotency = 5;
        private const int ShadowStrikePotency = 20;

        private CustomSkill _shadowStrike;
        private CustomSkill _bite;
        private CustomSkill _attack;
        private int _patternIndex;
        private CustomSkill[] _pattern;

        public VampireStalkerAI(EnemyBattler owner) : base(owner)
        {
            _shadowStrike = new CustomSkill(Owner, "Shadow Strike", false, 134, 36, SkillScope.SingleEnemy, DamageType.Magic, ShadowStrike);
            _bite = new CustomSkill(Owner, "Vampire Bite", false, 219, 10, SkillScope.SingleEnemy, DamageType.Physical, Bite);

            // Index 0 runs only once, because the wrap in FindAndUseSkill restarts at 1, so later
            // cycles are three skills long.
            _pattern = new CustomSkill[]
            {
                _shadowStrike,
                _shadowStrike,
                _shadowStrike,
                _bite,
            };
        }

        private void Attack(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, AttackPotency), false, false, true, false);
            }
        }

        private void ShadowStrike(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, ShadowStrikePotency), false, false, true, false);
            }
        }

        private void Bite(List<Battler> targets)
        {
            // With an empty target list, the bite does nothing and grants no heal.
            if (targets.Count == 0)
                return;

            var target = targets[0];
            var missed = false;
            // The two discarded out values are ignored; only the miss flag decides the heal.
            target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, BitePotency, out var _, out var _, out missed), false, false, true, false);
            // Heals only on a hit, and never when the boss bit itself. The 9999 is passed to Heal
            // as is.
            if (!missed && target != Owner)
            {
                Owner.Heal(9999);
            }
        }

        #region Turn Taking

        protected override void FindAndUseSkill()
        {
            var skill = _pattern[_patternIndex];
            var targets = skill.Scope switch
            {
                SkillScope.SingleEnemy => new Battler[] { GetSingleTarget() },
                SkillScope.AllEnemies => Battle.ValidPlayers.ToArray(),
                SkillScope.AllAllies => Battle.ValidEnemies.ToArray(),
                SkillScope.Self or _ => new Battler[] { Owner },
            };
            var showNotification = skill != Owner.AttackSkill;

            Owner.UseSkill(Battle, skill, targets, showNotification);

            _patternIndex++;
            if (_patternIndex >= _pattern.Length)
            {
                // Restarts at 1, which drops the first Shadow Strike from every later cycle.
                _patternIndex = 1;
            }
        }

        #endregion
    }
}
