using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Battle.AI.Bosses
{
    /// <summary>
    /// Four tentacle variants, ids 278 to 281. Each grabs the party member of one class, who stays
    /// hidden until that tentacle dies. The grab cooldown is static and shared by all tentacles.
    /// </summary>
    [UsedImplicitly]
    public class OctopusTentacleAI : BossAI
    {
        const int SmashPotency = 5;
        const int SwipePotency = 3;

        readonly CustomSkill _swipe;
        readonly CustomSkill _smash;
        readonly CustomSkill _grab;

        int _patternIndex;
        readonly CustomSkill[] _pattern;

        /// <summary>
        /// Amount of turns left for the grab skill to disable.
        /// The tentacle that last used grab subtracts 1 during its turn.
        /// Grab becomes available when this is on 0.
        /// </summary>
        static int _sharedGrabCooldown;
        /// <summary>
        /// Decrements each turn so at the start of the battle,
        /// there is a bit of time before grab can be used.
        /// </summary>
        int _postSpawnGrabCooldownRemaining;

        /// <summary>
        /// The battler ID of the last tentacle to use the grab skill.
        /// This is used to decrement <see cref="_sharedGrabCooldown"/> only for
        /// that tentacle, even if there are multiple tentacles,
        /// so that the grab cooldown remains consistent no matter how many tentacles exist.
        /// </summary>
        static int _sharedGrabCooldownSetterId;

        Rect _grabbedTurnIconRect;

        EnemyAnimation _normalAnimation;
        EnemyAnimation _grabbedAnimation;

        CharacterBaseClass _targetClass;
        bool _hasGrabbedTarget;

        public OctopusTentacleAI(EnemyBattler owner) : base(owner)
        {
            // Wait X turns after spawning to grab someone.
            // Without this, multiple tentacles can grab in the first turn
            // because of the shared cooldown which starts at 0.
            _postSpawnGrabCooldownRemaining = 3;

            _swipe = new CustomSkill(
                Owner,
                "Swipe",
                false,
                663,
                13,
                SkillScope.AllEnemies,
                DamageType.Magic,
                Swipe,
                true
            );

            _smash = new CustomSkill(
                Owner,
                "Smash",
                false,
                664,
                3,
                SkillScope.SingleEnemy,
                DamageType.Magic,
                Smash,
                true
            );

            _grab = new CustomSkill(
                Owner,
                "Grab",
                false,
                244,
                20,
                SkillScope.SingleEnemy,
                DamageType.Physical,
                Grab,
                true,
                null,
                null,
                false
            );

            int spriteX = 0;
            int spriteY = 0;
            int frameW = 64;
            int frameH = 64;

            ResourceUtility.LoadTexture("Icons", "Turn Icons_noBorder");

            // The owner id must be one of 278 to 281; any other id leaves _pattern null.
            if (owner.Id == 278)
            {
                spriteX = 256;
                spriteY = 576;
                _targetClass = CharacterBaseClass.Warrior;
                _pattern = new[] { _swipe, _smash };
            }
            else if (owner.Id == 279)
            {
                spriteX = 768;
                spriteY = 576;
                _targetClass = CharacterBaseClass.Bard;
                _pattern = new[] { _smash, _swipe };
            }
            else if (owner.Id == 280)
            {
                spriteX = 256;
                spriteY = 640;
                // Ids 280 and 281 use 64x96 frames; the other two use 64x64.
                frameH = 96;
                _targetClass = CharacterBaseClass.Archer;
                _pattern = new[] { _smash, _smash };
            }
            else if (owner.Id == 281)
            {
                spriteX = 768;
                spriteY = 640;
                frameH = 96;
                _targetClass = CharacterBaseClass.Mage;
                _pattern = new[] { _swipe, _swipe };
            }

            // This is the offset (from the normal icon) that is set when the party is grabbed.
            _grabbedTurnIconRect = new Rect(Owner.TurnIconRect.x + 18, Owner.TurnIconRect.y, 18, 18);

            // This is the creature's animation when idle
            _normalAnimation = owner.IdleAnimation;

            // This is the creature's animation when the party is grabbed.
            _grabbedAnimation = new EnemyAnimation(owner.IdleAnimation.X, owner.IdleAnimation.Y, owner.Z,
                "MonsterSheetA", spriteX, spriteY, frameW, frameH, 4, owner.IdleAnimation.MillisecondsBetweenCells);

            // Hide it by default
            _grabbedAnimation.Visible = false;
        }

        void Grab(List<Battler> targets)
        {
            // A missing or dead target leaves the cooldown and the animations untouched.
            if (targets.Count == 0)
            {
                return;
            }

            Battler grabTarget = targets[0];
            if (grabTarget.IsDead)
            {
                return;
            }

            // Disable grab skills for this many turns
            _sharedGrabCooldown = 2;
            _sharedGrabCooldownSetterId = Owner.Id;
            
            // Adjust the turn order icon's position
            Owner.TurnIconRect = _grabbedTurnIconRect;

            // Swap the normal animation with the grabbed animation
            Owner.SetIdleAnimation(_grabbedAnimation);
            _normalAnimation.Visible = false;
            _grabbedAnimation.Visible = true;

            _hasGrabbedTarget = true;

            // Hide the player for a while
            grabTarget.Targetable = false;
            grabTarget.IncludeInTurnOrderWhenInvisible = false;
            grabTarget.Visible = false;

            // The target is hidden and left out of the turn order until ReleaseGrabbedTarget runs.
            Battle.TurnQueue.QueueAnimation(TurnAnimationType.SlideDownAndFadeOut, grabTarget);
        }

        public override void OnDie()
        {
            base.OnDie();

            // Only a tentacle that is holding someone releases a target or resets the shared
            // cooldown.
            if (!_hasGrabbedTarget)
            {
                return;
            }

            // Last one to use the grab skill can re-activate it
            if (_sharedGrabCooldownSetterId == Owner.Id)
            {
                _sharedGrabCooldown = 0;
            }

            // Found again with the same class lookup used to pick the grab target, so both choose
            // the first matching party member.
            PlayerBattler grabTarget =
                Battle.Players.FirstOrDefault(x => x.Actor.BaseClass == _targetClass);

            if (grabTarget != null)
            {
                ReleaseGrabbedTarget(grabTarget);
                // Added back to the next round, because the member was left out of the turn order
                // while hidden.
                Battle.TurnQueue.AddBattlerToNextRound(grabTarget);
            }
        }

        void ReleaseGrabbedTarget(Battler grabTarget)
        {
            grabTarget.Targetable = true;
            grabTarget.IncludeInTurnOrderWhenInvisible = true;
            grabTarget.Visible = true;

            grabTarget.SetAnimation(BattlerAnimationType.PhaseIn);
        }

        void Smash(List<Battler> targets)
        {
            foreach (Battler target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(
                    Owner, target, DamageType.Physical, SmashPotency, true), false, false);
            }
        }

        void Swipe(List<Battler> targets)
        {
            foreach (Battler target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(
                    Owner, target, DamageType.Physical, SwipePotency, true), false, false);
            }
        }

        public override void TakeTurn(bool isBonusTurn = false)
        {
            // While holding a target the tentacle skips its turns. A held turn only ticks the
            // cooldown, and only for the tentacle that set it.
            if (_hasGrabbedTarget)
            {
                if (_sharedGrabCooldownSetterId == Owner.Id)
                {
                    // Grab sets the cooldown to 2, so two of the grabber's held turns pass before
                    // any tentacle can grab again.
                    _sharedGrabCooldown--;
                }

                // If no other player is left, the grabbed one would remain invisible forever, which would softlock
                // the battle. This is a band aid for this issue
                if (Battle.ValidPlayers.Count == 0)
                {
                    _hasGrabbedTarget = false;
                    _normalAnimation.Visible = true;
                    _grabbedAnimation.Visible = false;

                    PlayerBattler grabTarget =
                        Battle.Players.FirstOrDefault(x => x.Actor.BaseClass == _targetClass);

                    if (grabTarget != null && !grabTarget.IsDead)
                    {
                        ReleaseGrabbedTarget(grabTarget);
                        // Damage equal to the current HP kills the released member, so the battle
                        // can end.
                        grabTarget.Damage(grabTarget.BattlerStats.Hp, false, false);
                    }
                }

                return;
            }

            base.TakeTurn(isBonusTurn);
        }

        protected override void FindAndUseSkill()
        {
            if (_sharedGrabCooldown <= 0 && _postSpawnGrabCooldownRemaining <= 0 && !_hasGrabbedTarget)
            {
                PlayerBattler grabTarget =
                    Battle.Players.FirstOrDefault(x => x.Actor.BaseClass == _targetClass);

                if (grabTarget != null && !grabTarget.IsDead)
                {
                    // Grabbing returns early and so advances neither the pattern nor the
                    // post-spawn counter.
                    Owner.UseSkill(Battle, _grab, new[] { grabTarget }, true);
                    return;
                }
            }

            CustomSkill skill = _pattern[_patternIndex];

            Battler[] targets;

            switch (skill.Scope)
            {
                case SkillScope.AllEnemies:
                    targets = Battle.ValidPlayers.ToArray();
                    break;
                case SkillScope.AllAllies:
                    targets = Battle.ValidEnemies.ToArray();
                    break;
                case SkillScope.SingleEnemy:
                    targets = new[] { GetSingleTarget() };
                    break;
                default:
                    targets = new[] { Owner };
                    break;
            }

            // With nothing to target no skill is used, and the pattern step is kept for the next
            // turn.
            if (targets.Length == 0)
            {
                return;
            }

            Owner.UseSkill(Battle, skill, targets, skill != Owner.AttackSkill);

            _patternIndex++;

            if (_patternIndex >= _pattern.Length)
            {
                _patternIndex = 0;
            }

            // Counts down only on turns that use a pattern skill, so a tentacle needs three such
            // turns before it can grab.
            if (_postSpawnGrabCooldownRemaining > 0)
            {
                _postSpawnGrabCooldownRemaining--;
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            _normalAnimation.Dispose();
            _grabbedAnimation.Dispose();

            // The shared cooldown outlives this tentacle, so the last one to use grab clears it
            if (_sharedGrabCooldownSetterId == Owner.Id)
            {
                _sharedGrabCooldown = 0;
            }
        }
    }
}
