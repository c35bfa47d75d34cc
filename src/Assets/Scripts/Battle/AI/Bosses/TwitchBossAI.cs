/*
 * Runs a boss that repeats a six-step pattern of two skills. Swipe hits every valid player at
 * potency 7, and Bash hits one target at potency 25. Both callbacks compute damage as physical.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class TwitchBossAI : BossAI
    {
        private const int SwipePotency = 7;
        private const int BashPotency = 25;

        private CustomSkill _swipe;
        private CustomSkill _bash;
        private int _patternIndex;
        private CustomSkill[] _pattern;

        public TwitchBossAI(EnemyBattler owner) : base(owner)
        {
            _swipe = new CustomSkill(owner, "Swipe", false, 653, 3, SkillScope.AllEnemies, DamageType.Magic, Swipe);
            _bash = new CustomSkill(owner, "Bash", false, 667, 3, SkillScope.SingleEnemy, DamageType.Magic, Bash);

            // The cycle is swipe, bash, swipe, swipe, bash, bash, and it restarts at index 0 after
            // the last bash.
            _pattern = new CustomSkill[]
            {
                _swipe,
                _bash,
                _swipe,
                _swipe,
                _bash,
                _bash
            };
        }

        private void Swipe(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, SwipePotency), false, false, true, false);
            }
        }

        private void Bash(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, BashPotency), false, false, true, false);
            }
        }

        #region Turn Taking

        protected override void FindAndUseSkill()
        {
            var skill = _pattern[_patternIndex];
            // Only SingleEnemy picks a single target; every other scope targets all valid players.
            // UseSkill below always shows the notification.
            var targets = skill.Scope switch
            {
                SkillScope.SingleEnemy => new Battler[] { GetSingleTarget() },
                SkillScope.AllEnemies or _ => Battle.ValidPlayers.ToArray(),
            };

            Owner.UseSkill(Battle, skill, targets, true);

            _patternIndex++;
            if (_patternIndex >= _pattern.Length)
            {
                _patternIndex = 0;
            }
        }

        #endregion
    }
}
