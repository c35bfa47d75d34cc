/*
 * Runs a boss that moves through five phases: each turn FindAndUseSkill takes the next skill from
 * the current phase's fixed rotation. OnDamaged checks the owner's HP ratio and moves the phase
 * forward below 70%, 50%, 30% and 15%. Each phase change adds one stacking Injury status per phase
 * advanced, shows the animation stored for the new phase and restarts the rotation. TakeTurn
 * queues one bonus turn per regular turn in phases 1 to 3. In story mode the boss damages itself
 * instead of acting.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class FinalNashAI : BossAI
    {
        private const int AttackPotency = 4;
        private const int BleedSwordPotency = 5;
        private const int PoisonSwordPotency = 3;
        private const int PoisonDotPotency = 6;
        private const int BleedDotPotency = 2;
        private const int BlizzardPotency = 8;
        private const int VampireBitePotency = 20;
        private const int IceBlastPotency = 30;
        private const int DoubleStrikePotency = 4;
        private const int ShadowStrikePotency = 25;

        private CustomSkill _attack;

        private CustomSkill _leftSword;
        private CustomSkill _rightSword;

        private CustomSkill _blizzard;
        private CustomSkill _iceBlast;

        private CustomSkill _vampireBite;

        private CustomSkill _doubleStrike;
        private CustomSkill _shadowStrike;

        /// <summary>
        /// Position in the current phase's rotation. OnDamaged resets it to 0 because rotations
        /// differ in length: index 5 from phase 1 would run past phase 4's four entries.
        /// </summary>
        private int _patternIndex;
        /// <summary>
        /// Runs from 1 to 5 and only ever grows, because OnDamaged sets a target phase only when it
        /// is above the current one.
        /// </summary>
        private int _phaseNumber;

        /// <summary>
        /// Keyed by phase number 1 to 5. Key 1 holds the owner's starting idle animation, so
        /// Dispose also disposes that one.
        /// </summary>
        private readonly Dictionary<int, EnemyAnimation> _animations;

        private readonly CustomSkill[] _phase1SkillPattern;
        private readonly CustomSkill[] _phase2SkillPattern;
        private readonly CustomSkill[] _phase3SkillPattern;
        private readonly CustomSkill[] _phase4SkillPattern;
        private readonly CustomSkill[] _phase5SkillPattern; // this is supposed to be a berserk mode, repeats the same skill. 

        public FinalNashAI(EnemyBattler owner) : base(owner)
        {
            _phaseNumber = 1;

            int bodySize = 32;

            _animations = new Dictionary<int, EnemyAnimation>();

            // base pose
            _animations[1] = owner.IdleAnimation;

            // Line 11, Col 2
            _animations[2] = new EnemyAnimation(owner.IdleAnimation.X, owner.IdleAnimation.Y, owner.Z, "MonsterSheetA", 256, 352, bodySize, bodySize, 4, owner.IdleAnimation.MillisecondsBetweenCells);

            // Line 11, Col 3
            _animations[3] = new EnemyAnimation(owner.IdleAnimation.X, owner.IdleAnimation.Y, owner.Z, "MonsterSheetA", 384, 352, bodySize, bodySize, 4, owner.IdleAnimation.MillisecondsBetweenCells);

            // Line 11, Col 4
            _animations[4] = new EnemyAnimation(owner.IdleAnimation.X, owner.IdleAnimation.Y, owner.Z, "MonsterSheetA", 512, 352, bodySize, bodySize, 4, owner.IdleAnimation.MillisecondsBetweenCells);

            // Line 11, Col 5
            _animations[5] = new EnemyAnimation(owner.IdleAnimation.X, owner.IdleAnimation.Y, owner.Z, "MonsterSheetA", 640, 352, bodySize, bodySize, 4, owner.IdleAnimation.MillisecondsBetweenCells);

            // Phase 2 to 5 bodies start hidden; OnDamaged shows the one for the phase reached and
            // hides the previous one.
            _animations[2].Visible = false;
            _animations[3].Visible = false;
            _animations[4].Visible = false;
            _animations[5].Visible = false;

            // Each skill here is bound to one of the private callbacks below, which receives the
            // targets FindAndUseSkill picks from the skill's scope.
            _attack = new CustomSkill(Owner,
                "",
                false,
                120,
                3,
                SkillScope.SingleEnemy,
                DamageType.Physical,
                Attack, true, 770, false, true);

            _leftSword = new CustomSkill(Owner,
                "Serrated Blade",
                false,
                269,
                7,
                SkillScope.SingleEnemy,
                DamageType.Physical,
                BleedSword, true, 770, false, true);

            _rightSword = new CustomSkill(Owner,
                "Poison Blade",
                false,
                142,
                7,
                SkillScope.SingleEnemy, DamageType.Magic,
                PoisonSword, true, 768, false, true);

            // AllEnemies scope, so FindAndUseSkill hands this skill every valid player.
            _doubleStrike = new CustomSkill(Owner,
                "Double Strike",
                false,
                143,
                7,
                SkillScope.AllEnemies, DamageType.Physical,
                DoubleStrike, true, 770, false, true);

            _blizzard = new CustomSkill(Owner,
                "Blizzard",
                true,
                81,
                39,
                SkillScope.AllEnemies, DamageType.Magic,
                Blizzard, true, 776, false, true);

            _iceBlast = new CustomSkill(Owner,
                "Ice Blast",
                false,
                77,
                34,
                SkillScope.SingleEnemy,
                DamageType.Magic,
                IceBlast, true, 776, false, true);

            _vampireBite = new CustomSkill(Owner,
                "Vampire Bite",
                false,
                219,
                14,
                SkillScope.SingleEnemy, DamageType.Physical,
                VampireBite, true, 766, false, true);

            _shadowStrike = new CustomSkill(Owner,
                "Shadow Strike",
                false,
                134,
                36,
                SkillScope.SingleEnemy,
                DamageType.Physical,
                ShadowStrike, true, 766, false, true);

            // Rotations play in order and wrap. The same skill object can appear several times in
            // one rotation.
            _phase1SkillPattern = new[] { _blizzard, _leftSword, _rightSword, _iceBlast, _blizzard, _doubleStrike };

            _phase2SkillPattern = new[] { _iceBlast, _doubleStrike, _leftSword, _doubleStrike, _iceBlast, _rightSword };

            _phase3SkillPattern = new[] { _shadowStrike, _vampireBite, _leftSword, _vampireBite, _rightSword, _shadowStrike };

            _phase4SkillPattern = new[] { _vampireBite, _vampireBite, _shadowStrike, _vampireBite };

            _phase5SkillPattern = new[] { _attack };
        }

        private void Attack(List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Physical, AttackPotency, true), false, false, true);
            }
        }

        /// <summary>
        /// Hits each target once with AttackPotency. With its all-enemies scope that is one hit on
        /// every valid player.
        /// </summary>
        private void DoubleStrike(List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Physical, AttackPotency, true), false, false, true);
            }
        }

        private void ShadowStrike(List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Physical, ShadowStrikePotency, true), false, false, true);
            }
        }

        /// <summary>
        /// Uses the long CalculateDamage overload to learn whether the target resisted. Bleeding is
        /// added only if the hit was not resisted and the target survived it.
        /// </summary>
        private void BleedSword(List<Battler> targets)
        {
            foreach (var t in targets)
            {
                var damage = DamageCalculator.CalculateDamage(Owner, t, DamageType.Physical, BleedSwordPotency, out var _, out var _, out var targetResisted, false, false, false, false, true, false, null);
                t.Damage(damage, false, false, true);

                if (!targetResisted && !t.IsDead)
                {
                    // The per-turn damage is computed once here, from the stats at the time of the
                    // hit, and is not recomputed on later turns.
                    t.ApplyStatusEffect(new StatusEffect("Bleeding", "Deals damage each turn", StatusIcons.StatusEffectIcon_PirateBleed, 1)
                    {
                        DamagePerTurn = DamageCalculator.CalculateDamage(Owner, t, DamageType.Physical, BleedDotPotency, true, true, true),
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    }, true);
                }
            }
        }

        /// <summary>
        /// Same flow as BleedSword. The status is also tagged StatusEffectType.Poison, so code that
        /// checks the type can find it.
        /// </summary>
        private void PoisonSword(List<Battler> targets)
        {
            foreach (var t in targets)
            {
                var damage = DamageCalculator.CalculateDamage(Owner, t, DamageType.Physical, PoisonSwordPotency, out var _, out var _, out var targetResisted, false, false, false, false, true, false, null);
                t.Damage(damage, false, false, true);

                if (!targetResisted && !t.IsDead)
                {
                    t.ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_Poison, 2)
                    {
                        DamagePerTurn = DamageCalculator.CalculateDamage(Owner, t, DamageType.Physical, PoisonDotPotency, true, true, true),
                        StatusEffectType = StatusEffectType.Poison,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    }, true);
                }
            }
        }

        private void Blizzard(List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Physical, BlizzardPotency, true), false, false, true);
            }
        }

        private void IceBlast(List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Physical, IceBlastPotency, true), false, false, true);
            }
        }

        /// <summary>
        /// Adds up the damage dealt to all targets and heals the owner by that sum. For example,
        /// hits of 100 and 80 heal 180.
        /// </summary>
        private void VampireBite(List<Battler> targets)
        {
            // Returning on an empty list keeps the targets[0] check below in range.
            if (targets.Count == 0)
            {
                return;
            }

            var totalDamage = 0;
            foreach (var t in targets)
            {
                var damage = DamageCalculator.CalculateDamage(Owner, t, DamageType.Physical, VampireBitePotency, true);
                totalDamage += damage;
                t.Damage(damage, false, false, true);
            }

            // don't heal if the only target is self
            if (targets[0] == Owner)
            {
                return;
            }

            Owner.Heal(totalDamage);
        }

        /// <summary>
        /// The threshold checks run from the deepest one up, so one big hit can skip phases. For
        /// example, in phase 2 at HP 280 of 1000 (ratio 0.28), the 0.15 check fails, the 0.30 check
        /// passes and the target phase is 4.
        /// </summary>
        public override void OnDamaged(int amount, bool isCritical)
        {
            base.OnDamaged(amount, isCritical);

            var targetPhase = _phaseNumber;
            {
                var healthRatio = Owner.BattlerStats.Hp / (float)Owner.BattlerStats.MaxHp;
                if (healthRatio < 0.15f && _phaseNumber < 5)
                {
                    targetPhase = 5;
                }
                else if (healthRatio < 0.30f && _phaseNumber < 4)
                {
                    targetPhase = 4;
                }
                else if (healthRatio < 0.50f && _phaseNumber < 3)
                {
                    targetPhase = 3;
                }
                else if (healthRatio < 0.70f && _phaseNumber < 2)
                {
                    targetPhase = 2;
                }
            }

            if (_phaseNumber != targetPhase)
            {
                // In that example this is 2, so two Injury stacks are added and each cuts damage
                // dealt to 0.95 of its value.
                var strengthReduce = targetPhase - _phaseNumber;
                for (var i = 0; i < strengthReduce; i++)
                {
                    // The last argument is true only for the first stack of a multi-phase jump.
                    Owner.ApplyStatusEffect(new StatusEffect("Injury", "Battle prowess reduced", StatusIcons.StatusEffectIcon_Injury, 999)
                    {
                        ActualPhysicalDamageMultiplier = 0.95f,
                        ActualMagicalDamageMultiplier = 0.95f,
                        IsStackable = true,
                    },
                    i == 0);
                }

                // The old idle animation is hidden before the swap so two bodies are never drawn
                // together; the phase number must be updated first because it picks the new
                // animation.
                Owner.IdleAnimation.Visible = false;
                _phaseNumber = targetPhase;
                Owner.SetIdleAnimation(_animations[_phaseNumber]);
                _animations[_phaseNumber].Visible = true;
                // Restart the rotation so the new, possibly shorter, pattern is not indexed out of
                // range.
                _patternIndex = 0;
            }
        }

        public override void OnStoryMode()
        {
            StoryModeDamage();
        }

        /// <summary>
        /// Deals 31% of MaxHp in phase 1 and 20% afterwards, truncated to an int. With MaxHp 1000
        /// that is 310, then 200.
        /// </summary>
        private void StoryModeDamage()
        {
            var story35 = _phaseNumber == 1 ? 0.31f * Owner.BattlerStats.MaxHp : 0.2f * Owner.BattlerStats.MaxHp;
            Owner.Damage((int)story35, false, false, true);
        }

        /// <summary>
        /// Bonus turns are queued only from regular turns, so phases 1 to 3 act at most twice per
        /// round and phases 4 and 5 act once.
        /// </summary>
        public override void TakeTurn(bool isBonusTurn = false)
        {
            if (StoryModeActive)
            {
                StoryModeDamage();
                return;
            }

            if (!isBonusTurn && _phaseNumber <= 3)
            {
                Owner.QueueBonusTurn();
            }

            base.TakeTurn(isBonusTurn);
        }

        /// <summary>
        /// The phase picks the rotation and the skill's scope picks the targets. SingleEnemy gets
        /// one target from GetSingleTarget, AllEnemies gets the valid players, AllAllies gets the
        /// valid enemies, and anything else targets the owner.
        /// </summary>
        protected override void FindAndUseSkill()
        {
            var skillPattern = _phaseNumber == 1 ? _phase1SkillPattern
                : _phaseNumber == 2 ? _phase2SkillPattern
                : _phaseNumber == 3 ? _phase3SkillPattern
                : _phaseNumber == 4 ? _phase4SkillPattern
                : _phase5SkillPattern;
            var skill = skillPattern[_patternIndex];

            var targets = skill.Scope == SkillScope.SingleEnemy ? new[] { GetSingleTarget() }
                : skill.Scope == SkillScope.AllEnemies ? this.Battle.ValidPlayers.ToArray()
                : skill.Scope == SkillScope.AllAllies ? this.Battle.ValidEnemies.ToArray()
                : new Battler[] { Owner };

            // The last argument is false only when the chosen skill is the owner's own
            // AttackSkill.
            Owner.UseSkill(this.Battle, skill, targets, skill != Owner.AttackSkill);

            // Advance and wrap. The one-entry phase 5 rotation always goes back to index 0.
            _patternIndex++;

            if (_patternIndex >= skillPattern.Length)
            {
                _patternIndex = 0;
            }
        }

        /// <summary>
        /// Disposes every phase animation as well as the base-class resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            foreach (var animation in _animations)
            {
                animation.Value.Dispose();
            }
        }
    }
}
