/*
 * Runs a boss that cycles Ink, Torrent and Regenerate and adds tentacle enemies after a delay.
 * TakeTurn starts a countdown once the number of valid enemies differs from five, and when it runs
 * out queues a bonus turn whose only action is Summon; other turns go to base.TakeTurn.
 * FindAndUseSkill picks targets by the skill's scope and advances the rotation, and OnDie kills
 * every other valid enemy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class OctopusAI : BossAI
    {
        private const int TurnsToWaitAfterTentacleDiesBeforeRespawning = 3;
        private const int WaterAoePotency = 5;
        private const int HealPotency = 10;

        private CustomSkill _ink;
        private CustomSkill _waterAoe;
        private CustomSkill _summon;
        private CustomSkill _heal;

        /// <summary>
        /// A value of 0 means no countdown is running.
        /// </summary>
        private int _turnsUntilTentacleRespawn;

        private int _patternIndex;
        private CustomSkill[] _pattern;

        public OctopusAI(EnemyBattler owner) : base(owner)
        {
            _ink = new CustomSkill(Owner, "Ink", false, (int)SkillAnimationName.Ink, 12, SkillScope.SingleEnemy, DamageType.Physical, Ink, true, executeAfterAnimation: true);
            _waterAoe = new CustomSkill(Owner, "Torrent", true, (int)SkillAnimationName.Water, 40, SkillScope.AllEnemies, DamageType.Physical, WaterAoe, true, executeAfterAnimation: true);
            _summon = new CustomSkill(Owner, string.Empty, true, (int)SkillAnimationName.OctopusSummon, 3, SkillScope.Self, DamageType.Physical, Summon, true, executeAfterAnimation: true);
            _heal = new CustomSkill(Owner, "Regenerate", false, (int)SkillAnimationName.OctopusHeal, 4, SkillScope.AllAllies, DamageType.Physical, Heal, true, executeAfterAnimation: true);
            
            _pattern = new[]
            {
                _ink, _waterAoe, _heal
            };
        }

        private void Summon(List<Battler> targets)
        {
            var possibilities = new List<int>();

            // Candidates are the four Ids with no valid enemy present, and one is chosen uniformly
            // because Range's int overload excludes the upper bound; with all four present nothing
            // spawns.
            if (Battle.ValidEnemies.All(x => x.Id != 278))
                possibilities.Add(278);
            
            if (Battle.ValidEnemies.All(x => x.Id != 279))
                possibilities.Add(279);
            
            if (Battle.ValidEnemies.All(x => x.Id != 280))
                possibilities.Add(280);
            
            if (Battle.ValidEnemies.All(x => x.Id != 281))
                possibilities.Add(281);

            if (possibilities.Count == 0)
                return;

            var idToSpawn = possibilities[UnityEngine.Random.Range(0, possibilities.Count)];

            Battle.AddEnemy(idToSpawn);
        }

        private void Heal(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                // Regenerate targets every valid enemy, the owner included, each healed by its own
                // CalculateHeal result.
                target.Heal(DamageCalculator.CalculateHeal(Owner, target, HealPotency));
            }
        }

        private void WaterAoe(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, WaterAoePotency, true));
            }
        }

        private void Ink(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                // Ink deals no damage; it only applies a silence that sets CannotUseSkills and has
                // a duration argument of 2.
                var inkDebuff = new StatusEffect("Silence", "Cannot use skills", StatusIcons.StatusEffectIcon_Silence, 2, false, null)
                {
                    CannotUseSkills = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
                };

                target.ApplyStatusEffect(inkDebuff);
            }
        }

        public override void TakeTurn(bool isBonusTurn = false)
        {
            // A bonus turn always summons, skipping the countdown and the rotation.
            if (isBonusTurn)
            {
                Owner.UseSkill(Battle, _summon);
                return;
            }

            // Example: a tentacle dies, so the next turn sees a count other than five, sets the
            // counter to 3 and still acts; the next two turns drop it to 2 and 1 and act; the turn
            // after drops it to 0, queues the bonus turn and skips its own action. No new
            // countdown starts while one runs.
            if (_turnsUntilTentacleRespawn > 0)
            {
                _turnsUntilTentacleRespawn--;

                if (_turnsUntilTentacleRespawn <= 0)
                {
                    Owner.QueueBonusTurn();
                    return;
                }
            }
            else if (Battle.ValidEnemies.Count != 5)
            {
                _turnsUntilTentacleRespawn = TurnsToWaitAfterTentacleDiesBeforeRespawning;
            }

            base.TakeTurn(isBonusTurn);
        }

        public override void OnDie()
        {
            base.OnDie();

            // Every other valid enemy dies with the owner.
            foreach (var tentacleMonster in Battle.ValidEnemies.Where(x => x != Owner))
            {
                tentacleMonster.Die();
            }
        }

        protected override void FindAndUseSkill()
        {
            var skill = _pattern[_patternIndex];
            // Self scope targets the owner; AllAllies means the enemy side here and AllEnemies the
            // players.
            var targets = skill.Scope == SkillScope.SingleEnemy
                ? new[] { GetSingleTarget() }
                : skill.Scope == SkillScope.AllAllies ? Battle.ValidEnemies.ToArray() : skill.Scope == SkillScope.AllEnemies ? Battle.ValidPlayers.ToArray() : (Battler[])new[] { Owner };

            // With no targets the index is not advanced, so the same skill is tried again next
            // turn.
            if (targets.Length == 0)
                return;

            Owner.UseSkill(Battle, skill, targets, skill != Owner.AttackSkill);

            _patternIndex++;
            if (_patternIndex >= _pattern.Length)
                _patternIndex = 0;
        }
    }
}
