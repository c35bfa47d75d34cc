/*
 * Drives a boss that acts twice per round. Its regular turn queues a bonus turn and casts Magic
 * Wind on every valid player. The bonus turn goes to the base class, and FindAndUseSkill steps
 * through a fixed skill pattern. Attenuate and Aether Burst stack a "Vulnerability" status on
 * players, and Steal Essence empties their MP. Magic Wind and Maelstrom scale their potency with
 * those stacks and spend one stack on each surviving target. The pattern index and each player's
 * stack count carry over between turns.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class SkyGuardianAI : BossAI
    {
        private const int MagicWindPotency = 5;
        private const int MaelstromPotency = 10;

        private CustomSkill _stealEssence;
        private CustomSkill _attenuateSingle;
        private CustomSkill _attenuateSingleStrong;
        private CustomSkill _attenuateAoe;
        private CustomSkill _magicWind;
        private CustomSkill _aetherBurst;
        private CustomSkill _maelstrom;
        /// <summary>
        /// Position in _pattern of the next skill FindAndUseSkill uses. After the first pass it
        /// cycles through indices 1 to 5 only.
        /// </summary>
        private int _patternIndex;
        private CustomSkill[] _pattern;

        public SkyGuardianAI(EnemyBattler owner) : base(owner)
        {
            // Attenuate - Increase the attacked enemy's vulnerability to magic attacks.
            _attenuateSingle = new CustomSkill(Owner, "Attenuate", false, 648, 15, SkillScope.SingleEnemy, DamageType.Magic, Attenuate, cancelsChanneledSkills: true);
            // Same name, animation and scope as _attenuateSingle, but applies five stacks instead
            // of one.
            _attenuateSingleStrong = new CustomSkill(Owner, "Attenuate", false, 648, 15, SkillScope.SingleEnemy, DamageType.Magic, AttenuateStrong, cancelsChanneledSkills: true);
            _attenuateAoe = new CustomSkill(Owner, "Attenuate", false, 648, 15, SkillScope.AllEnemies, DamageType.Magic, Attenuate, cancelsChanneledSkills: true);

            // Steal Essence - Drain all of an enemy's MP.
            _stealEssence = new CustomSkill(Owner, "Steal Essence", false, 649, 5, SkillScope.SingleEnemy, DamageType.Magic, StealEssence, cancelsChanneledSkills: true);

            // Magic Wind - Deals damage based on the number of vulnerability stacks
            // the enemy has. Subtract 1 stack.
            _magicWind = new CustomSkill(Owner, "Magic Wind", true, 650, 18, SkillScope.AllEnemies, DamageType.Magic, MagicWind, cancelsChanneledSkills: true);

            // Aether Burst - Applies three vulnerability stacks to all enemies.
            _aetherBurst = new CustomSkill(Owner, "Aether Burst", false, 652, 15, SkillScope.AllEnemies, DamageType.Magic, AetherBurst, cancelsChanneledSkills: true);

            // Maelstrom - Channel for one turn. Deals damage based on the number of vulnerability stacks
            // the enemy has. Subtract 1 stack.
            _maelstrom = new CustomChannelSkill(Owner, "Charge Up", 1, 0, 0, new Skill
            {
                Name = "Maelstrom",
                MainAnimationId = 246,
                MainAnimationPayloadFrame = 34,
                Scope = SkillScope.AllEnemies
            }, Maelstrom, null, true, true);

            // Order of pattern skills. Index 0 runs once per battle. Later passes run AoE
            // Attenuate, Steal Essence, strong Attenuate, Aether Burst and then the Maelstrom
            // channel, five skills per cycle.
            _pattern = new CustomSkill[]
            {
                _attenuateSingle,
                _attenuateAoe,
                _stealEssence,
                _attenuateSingleStrong,
                _aetherBurst,
                _maelstrom,
            };
        }

        private void Attenuate(List<Battler> targets)
        {
            ApplyAttenuateToTargets(targets, 1);
        }

        private void AttenuateStrong(List<Battler> targets)
        {
            ApplyAttenuateToTargets(targets, 5);
        }

        private void AetherBurst(List<Battler> targets)
        {
            ApplyAttenuateToTargets(targets, 3);
        }

        /// <summary>
        /// Each stack is a separate stackable "Vulnerability" effect lasting 999, and Magic Wind
        /// and Maelstrom count effects with this name to get the stack total. Only the first effect
        /// per target passes true for the flag the other skills pass as showNotification, so a
        /// five-stack Attenuate notifies once per target rather than five times.
        /// </summary>
        private void ApplyAttenuateToTargets(List<Battler> targets, int stacks)
        {
            foreach (var target in targets)
            {
                for (int i = 0; i < stacks; i++)
                {
                    target.ApplyStatusEffect(new StatusEffect(
                        "Vulnerability", "Magic damage taken is increased",
                        StatusIcons.StatusEffectIcon_HolyLandSkyGuardianMagicVulnerability, 999, false)
                    {
                        IsStackable = true
                    }, 
                    i == 0);
                }
            }
        }

        private void StealEssence(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                // MP is set straight to zero, and nothing is given to the boss here.
                target.BattlerStats.Mp = 0;
            }
        }

        private void MagicWind(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                // Potency grows by the base value per stack: with 3 Vulnerability stacks it is 5 *
                // (1 + 3) = 20, and with none it stays at 5.
                var potency = MagicWindPotency * (1 + target.StatusEffects.Count(x => x.Name == "Vulnerability"));
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, potency), false, false, true, false);

                if (!target.IsDead)
                {
                    const bool showNotification = true;
                    // Potency differs from the base only when the target had at least one stack,
                    // so this removes exactly one stack and never calls RemoveStatusEffect on a
                    // target without Vulnerability.
                    if (potency != MagicWindPotency)
                    {
                        target.RemoveStatusEffect(target.StatusEffects.FirstOrDefault(x => x.Name == "Vulnerability"), true, showNotification);
                    }
                }
            }
        }

        private void Maelstrom(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                // With 2 stacks this gives 10 * (1 + 2) = 30. The stacks are counted before
                // damage, and one is spent afterwards only on a surviving target that had any.
                var potency = MaelstromPotency * (1 + target.StatusEffects.Count(x => x.Name == "Vulnerability"));
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, potency), false, false, true, false);

                if (!target.IsDead)
                {
                    const bool showNotification = true;
                    if (potency != MaelstromPotency)
                    {
                        target.RemoveStatusEffect(target.StatusEffects.FirstOrDefault(x => x.Name == "Vulnerability"), true, showNotification);
                    }
                }
            }
        }

        #region Turn Taking

        public override void TakeTurn(bool isBonusTurn = false)
        {
            // A bonus turn goes to BossAI's TakeTurn with the default flag value, so only regular
            // turns cast Magic Wind.
            if (isBonusTurn)
            {
                base.TakeTurn();
                return;
            }

            // Queued before the channel check, so the boss still gets its bonus turn on a turn
            // when it is channeling and casts nothing here.
            Owner.QueueBonusTurn();

            if (IsChanneling)
            {
                return;
            }

            // Magic Wind hits every valid player on each regular turn that isn't spent channeling,
            // consuming stacks built by the pattern skills.
            Owner.UseSkill(Battle, _magicWind, Battle.ValidPlayers.ToArray());
        }

        protected override void FindAndUseSkill()
        {
            var skill = _pattern[_patternIndex];
            // Maps the skill's scope to targets. Self and any unlisted scope fall back to the boss
            // itself.
            var targets = skill.Scope switch
            {
                SkillScope.SingleEnemy => new Battler[] { GetSingleTarget() },
                SkillScope.AllEnemies => Battle.ValidPlayers.ToArray(),
                SkillScope.AllAllies => Battle.ValidEnemies.ToArray(),
                SkillScope.Self or _ => new Battler[] { Owner },
            };
            // The notification is hidden only when the pattern entry is the owner's own
            // AttackSkill.
            var showNotification = skill != Owner.AttackSkill;

            Owner.UseSkill(Battle, skill, targets, showNotification);

            _patternIndex++;
            if (_patternIndex >= _pattern.Length)
            {
                // Wraps to 1 rather than 0, which skips the single-target Attenuate opener on
                // every later cycle.
                _patternIndex = 1;
            }
        }

        #endregion
    }
}
