/*
 * Runs a boss that repeats a fixed five-skill pattern on its normal turns. On every other normal
 * turn, starting with the first, it also queues a bonus turn that does nothing but summon one
 * extra enemy. TakeTurn decides whether to queue that bonus turn, and FindAndUseSkill picks the
 * next pattern skill and its targets. Each skill's callback then applies damage, healing or a
 * status effect to those targets. Only the pattern index and the bonus-turn toggle carry over
 * between turns, and when the boss dies every other living enemy dies with it.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class AbyssalDemonAI : BossAI
    {
        private const int DevourPotency = 25;
        private const int AbyssalDrainPotency = 6;
        private const int AbyssalCorruptionPotency = 4;
        private const int ShadowBlazePotency = 7;

        private CustomSkill _summon;
        private CustomSkill _abyssalDrain;
        private CustomSkill _shadowBlaze;
        private CustomSkill _devour;
        private CustomSkill _abyssalCorruption;

        /// <summary>
        /// Points at the next skill in _pattern; it resets to 0 after the last entry, so the cycle
        /// repeats for the whole fight.
        /// </summary>
        private int _patternIndex;
        private CustomSkill[] _pattern;
        private bool _doSummon;

        /// <summary>
        /// Flips on every normal turn. Because it starts true, normal turns 1, 3, 5 and so on queue
        /// a bonus turn, and turns 2, 4, 6 and so on do not.
        /// </summary>
        private bool _summonOnNextBonusTurn;
        
        public AbyssalDemonAI(EnemyBattler owner) : base(owner)
        {
            _summon = new CustomSkill(Owner, "Summon", true, 659, 1, SkillScope.Self, DamageType.Magic, Summon);
            _abyssalDrain = new CustomSkill(Owner, "Abyssal Drain", false, 216, 10, SkillScope.AllEnemies, DamageType.Magic, AbyssalDrain);
            _shadowBlaze = new CustomSkill(Owner, "Shadow Blaze", true, 232, 20, SkillScope.AllEnemies, DamageType.Magic, ShadowBlaze);
            _devour = new CustomSkill(Owner, "Devour", false, 141, 4, SkillScope.SingleEnemy, DamageType.Physical, Devour);
            _abyssalCorruption = new CustomSkill(Owner, "Abyssal Corruption", true, 233, 74, SkillScope.AllEnemies, DamageType.Magic, AbyssalCorruption);

            // Devour appears twice, so it is used on the 2nd and 5th turn of each five-turn cycle.
            _pattern = new CustomSkill[]
            {
                _shadowBlaze,
                _devour,
                _abyssalCorruption,
                _abyssalDrain,
                _devour
            };

            MainData.PlayerData.AddScoutedEnemy(1001);
            MainData.PlayerData.AddScoutedEnemy(299);

            _summonOnNextBonusTurn = true;
        }

        public override void TakeTurn(bool isBonusTurn = false)
        {
            if (!isBonusTurn)
            {
                // The queued bonus turn comes back into TakeTurn with isBonusTurn true, goes to
                // the else branch and uses only the summon skill.
                if (_summonOnNextBonusTurn)
                    Owner.QueueBonusTurn();

                _summonOnNextBonusTurn = !_summonOnNextBonusTurn;

                base.TakeTurn(isBonusTurn);
            }
            else
                Owner.UseSkill(Battle, _summon);
        }

        private void Summon(List<Battler> targets)
        {
            // The targets list is ignored; each use adds one more enemy with Id 1001 to the
            // battle.
            Battle.AddEnemy(1001);
        }

        private void Devour(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, DevourPotency));
            }
        }

        private void ShadowBlaze(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, ShadowBlazePotency));
            }
        }

        private void AbyssalCorruption(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                // DamagePerTurn is worked out once, when the effect is applied, from the boss's
                // stats at that moment.
                target.ApplyStatusEffect(new StatusEffect("Degen", "Deals damage each turn", StatusIcons.StatusEffectIcon_EldrinorAbyssalDot, 2, false)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, AbyssalCorruptionPotency, true, false, true),
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                });
            }
        }

        public override void OnDie()
        {
            base.OnDie();
            // ToList copies the current valid enemies, so the loop walks a fixed list while each
            // Die call runs.
            var enemies = Battle.ValidEnemies.ToList();
            for (var i = 0; i < enemies.Count; i++)
            {
                if (enemies[i] == Owner)
                    continue;

                enemies[i].Die();
            }
        }

        private void AbyssalDrain(List<Battler> targets)
        {
            // The boss heals by the total damage it dealt. Two targets taking 30 and 20 heal it
            // for 50, and with no targets it heals 0.
            var healAmount = 0;
            foreach (var target in targets)
            {
                var dmg = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, AbyssalDrainPotency);
                target.Damage(dmg);
                healAmount += dmg;
            }

            Owner.Heal(healAmount);
        }

        protected override void FindAndUseSkill()
        {
            // Targets follow the skill's scope from the boss's side: AllEnemies means the living
            // players, and AllAllies means the living enemies.
            var skill = _pattern[_patternIndex];
            Battler[] targets;
            switch (skill.Scope)
            {
                case SkillScope.SingleEnemy:
                    targets = new Battler[] { GetSingleTarget() };
                    break;
                case SkillScope.AllEnemies:
                    targets = Battle.ValidPlayers.ToArray();
                    break;
                case SkillScope.AllAllies:
                    targets = Battle.ValidEnemies.ToArray();
                    break;
                default:
                    targets = new Battler[] { Owner };
                    break;
            }

            Owner.UseSkill(Battle, skill, targets, skill != Owner.AttackSkill);

            // Example: after using index 4 (the second Devour) the index becomes 5, which equals
            // the length, so it resets to 0 and the next skill is Shadow Blaze.
            _patternIndex++;
            if (_patternIndex >= _pattern.Length)
                _patternIndex = 0;
        }
    }
}
