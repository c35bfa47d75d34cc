/*
 * Drives a three-phase boss: each call to FindAndUseSkill picks the next skill from the current
 * phase's fixed rotation, and the delegates handed to each CustomSkill, such as BleedSword and
 * VampireBite, deal the damage and apply the effects. Phase one ends once HP falls to 80% of max;
 * that turn runs an event, queues a bonus turn and sets _summonAfterEvent, so the next call
 * summons enemy Id 233. Phase two ends when no valid enemy with Id 233 remains, which sets
 * _blizzardAfterEvent so phase three opens with Blizzard. OnDie also kills a surviving enemy with
 * Id 233.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Enemies;
using Assets.Scripts.Models;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class NashAI : BossAI
    {
        /// <summary>
        /// Each potency is the value passed to DamageCalculator.CalculateDamage for its skill; the
        /// two Dot values size the per-turn damage of the bleed and poison effects, not the hit
        /// that applies them.
        /// </summary>
        private const int BleedSwordPotency = 4;
        private const int PoisonSwordPotency = 2;
        private const int PoisonDotPotency = 4;
        private const int BleedDotPotency = 2;
        private const int BlizzardPotency = 5;
        private const int VampireBitePotency = 10;
        private const int PommelPotency = 2;
        private const int IceBlastPotency = 9;
        private const int DoubleStrikePotency = 4;
        private CustomSkill _summonSkill;
        private CustomSkill _leftSword;
        private CustomSkill _rightSword;
        private CustomSkill _pommelSkill;
        private CustomSkill _blizzard;
        private CustomSkill _iceBlast;
        private CustomSkill _vampireBite;
        private CustomSkill _doubleStrike;

        /// <summary>
        /// Position in the current phase's pattern array; reset to 0 on each phase change and
        /// wrapped to 0 after the last entry.
        /// </summary>
        private int _patternIndex;
        /// <summary>
        /// Current phase, starting at 1; it only grows, one step per transition in FindAndUseSkill,
        /// and any value above 2 selects the phase-three pattern.
        /// </summary>
        private int _phaseNumber;
        /// <summary>
        /// One-shot flags read at the top of FindAndUseSkill, so the turn after a phase-change
        /// event uses Summon or Blizzard instead of the rotation.
        /// </summary>
        private bool _summonAfterEvent;
        private bool _blizzardAfterEvent;

        public NashAI(EnemyBattler owner) : base(owner)
        {
            _phaseNumber = 1;
            _summonSkill = new CustomSkill(Owner, "Summon", true, (int) SkillAnimationName.Summon, 0, SkillScope.AllEnemies, DamageType.Magic, Summon, true, executeAfterAnimation: true);
            _leftSword = new CustomSkill(Owner, "Serrated Blade", false, (int) SkillAnimationName.BleedSword, 7, SkillScope.SingleEnemy, DamageType.Physical, BleedSword, true, (int) SoundEffectName.BleedSword, false, true);
            _rightSword = new CustomSkill(Owner, "Poison Blade", false, (int) SkillAnimationName.PoisonSword, 7, SkillScope.SingleEnemy, DamageType.Magic, PoisonSword, true, (int) SoundEffectName.PoisonSword, false, true);
            _pommelSkill = new CustomSkill(Owner, "Pommel", false, (int) SkillAnimationName.Pommel, 3, SkillScope.SingleEnemy, DamageType.Physical, Pommel, true, (int) SoundEffectName.Pommel, false, true);
            _doubleStrike = new CustomSkill(Owner, "Double Strike", false, (int) SkillAnimationName.DoubleStrike, 7, SkillScope.AllEnemies, DamageType.Physical, DoubleStrike, true, (int) SoundEffectName.BleedSword, false, true);
            _blizzard = new CustomSkill(Owner, "Blizzard", true, (int) SkillAnimationName.FreezePlus, 39, SkillScope.AllEnemies, DamageType.Magic, Blizzard, true, (int) SoundEffectName.Ice, false, true);
            _iceBlast = new CustomSkill(Owner, "Ice Blast", false, (int) SkillAnimationName.Freeze, 34, SkillScope.SingleEnemy, DamageType.Magic, IceBlast, true, (int) SoundEffectName.Ice, false, true);
            _vampireBite = new CustomSkill(Owner, "Vampire Bite", false, (int) SkillAnimationName.VampireBite, 14, SkillScope.SingleEnemy, DamageType.Physical, VampireBite, true, (int) SoundEffectName.Pommel, false, true);
            // Phase three starts with Blizzard at entry 0, which is why the Blizzard opener in
            // FindAndUseSkill leaves _patternIndex at 1.
            _phaseOneSkillPattern = new[]
            {
                _leftSword, _rightSword, _doubleStrike
            };
            _phaseTwoSkillPattern = new[]
            {
                _leftSword, _rightSword, _pommelSkill, _leftSword, _rightSword, _doubleStrike
            };
            _phaseThreeSkillPattern = new[]
            {
                _blizzard, _vampireBite, _iceBlast, _blizzard, _rightSword, _iceBlast, _vampireBite, _blizzard, _leftSword
            };

            // Enemy Ids 233 and 234 are marked as scouted in player data as soon as this AI is
            // built.
            MainData.PlayerData.AddScoutedEnemy(233);
            MainData.PlayerData.AddScoutedEnemy(234);
        }

        private CustomSkill[] _phaseOneSkillPattern;
        private CustomSkill[] _phaseTwoSkillPattern;
        private CustomSkill[] _phaseThreeSkillPattern;

        public override void OnScouted()
        {
            base.OnScouted();

            // Scouting this boss also runs event 11 after the base handling.
            RunEvent(11);
        }

        private void Summon(List<Battler> targets)
        {
            // Looks up the enemy record with Id 233 and adds it at a fixed position with the
            // owner's Z, then runs event 8.
            var nightmareInfo = Database.Enemies.FirstOrDefault(e => e.Id == 233);

            BattleScene.Instance.AddEnemy(nightmareInfo, true, 182, 144, Owner.Z);

            RunEvent(8);
        }

        private void DoubleStrike(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, DoubleStrikePotency, true));
            }
        }

        private void BleedSword(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                var damage = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, BleedSwordPotency, true);
                target.Damage(damage);
                // The bleed is added only when the hit did more than zero damage and the target
                // survived, so a miss or a killing blow adds no effect; DamagePerTurn is fixed
                // once, when the effect is created.
                if (!target.IsDead && damage > 0)
                {
                    var bleedDot = new StatusEffect("Bleeding", "Deals damage each turn", StatusIcons.StatusEffectIcon_PirateBleed, 2, false, null)
                    {
                        DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, BleedDotPotency, true, true, true),
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn,
                    };

                    target.ApplyStatusEffect(bleedDot);
                }
            }
        }

        private void PoisonSword(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                var damage = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, PoisonSwordPotency, true);
                target.Damage(damage);
                // Same rule as BleedSword: no poison after a zero-damage hit or on a killed
                // target; this effect is also tagged StatusEffectType.Poison, which the bleed is
                // not.
                if (!target.IsDead && damage > 0)
                {
                    var poisonDot = new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_Poison, 2, false, null)
                    {
                        DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, PoisonDotPotency, true, true, true),
                        StatusEffectType = StatusEffectType.Poison,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn,
                    };
                    target.ApplyStatusEffect(poisonDot);
                }
            }
        }

        private void Pommel(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, PommelPotency, true));
            }
        }

        private void Blizzard(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, BlizzardPotency, true));
            }
        }

        private void IceBlast(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, IceBlastPotency, true));
            }
        }

        private void VampireBite(List<Battler> targets)
        {
            // An empty target list returns early, which also keeps targets[0] below in range.
            if (targets.Count == 0)
                return;
            // Damage is summed over all targets and healed back to the owner in one call, e.g.
            // hits of 40 and 25 heal 65.
            int damageDone = 0;
            foreach (var target in targets)
            {
                var damage = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, VampireBitePotency, true);
                damageDone += damage;

                target.Damage(damage);
            }

            // No heal when the first target is the owner itself, so the bite cannot restore HP by
            // hitting its own user.
            if (targets[0] == Owner)
                return;

            Owner.Heal(damageDone);
        }

        protected override void FindAndUseSkill()
        {
            // Pending phase-change actions come before every other branch and are cleared before
            // use, so each fires once.
            if (_summonAfterEvent)
            {
                _summonAfterEvent = false;
                Owner.UseSkill(Battle, _summonSkill, new Battler[] { Owner });
                return;
            }
            if (_blizzardAfterEvent)
            {
                _blizzardAfterEvent = false;
                // Blizzard is entry 0 of the phase-three pattern, so setting the index to 1 makes
                // the next turn go on with Vampire Bite instead of repeating Blizzard.
                Owner.UseSkill(Battle, _blizzard, Battle.ValidPlayers.ToArray());
                _patternIndex = 1;
                return;
            }

            //Phase Two
            if (_phaseNumber == 1 && Owner.BattlerStats.Hp <= Owner.BattlerStats.MaxHp * 0.8f)
            {
                // Example: with MaxHp 1000 the check passes at Hp 800 or below. This turn is spent
                // on event 12, and the following call takes the _summonAfterEvent branch.
                _phaseNumber++;
                _patternIndex = 0;
                _summonAfterEvent = true;
                Owner.QueueBonusTurn();
                RunEvent(12);
                return;
            }

            //Phase Three
            if (_phaseNumber == 2)
            {
                // Phase three starts on the first phase-two turn where no valid enemy with Id 233
                // is present, whether it died or was never added.
                if (!Battle.ValidEnemies.Any(x => x.Id == 233))
                {
                    _phaseNumber++;
                    _patternIndex = 0;
                    _blizzardAfterEvent = true;

                    Owner.QueueBonusTurn();
                    RunEvent(15);
                    return;
                }
            }

            // Phase 1 and 2 pick their own patterns; every higher phase uses the phase-three
            // pattern.
            var pattern = _phaseNumber == 1
                ? _phaseOneSkillPattern
                : _phaseNumber == 2
                    ? _phaseTwoSkillPattern
                    : _phaseThreeSkillPattern;

            CustomSkill skill = pattern[_patternIndex];
            // Single-target skills get one target from GetSingleTarget; every other scope hits all
            // valid players.
            Battler[] targets = skill.Scope == SkillScope.SingleEnemy
                ? new[] { GetSingleTarget() }
                : Battle.ValidPlayers.ToArray();

            Owner.UseSkill(Battle, skill, targets);

            // The index moves on only after the skill is used and wraps at the array length, e.g.
            // phase one goes 0, 1, 2, 0.
            _patternIndex++;
            if (_patternIndex >= pattern.Length)
                _patternIndex = 0;
        }

        public override void OnDie()
        {
            base.OnDie();

            // The enemy with Id 233 is killed too if it is still alive when this boss dies.
            var wingedOne = Battle.Enemies.FirstOrDefault(x => x.Id == 233);

            if (wingedOne != null
                && !wingedOne.IsDead)
            {
                wingedOne.Die();
            }
        }
    }
}
