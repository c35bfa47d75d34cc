/*
 * Scripts a boss that follows a long fixed rotation of attacks and self-buffing potions, acting
 * twice on most turns. TakeTurn walks _skillRotation with _turnNumber, queues a bonus turn after
 * each normal action, and treats null slots as turns with a single action. Potion callbacks set
 * state that later attacks read: fire potion stacks raise Dark Fire's potency, and the range
 * potion counter widens single-target attacks to all players. Once the rotation is used up, normal
 * turns drink a fire potion and bonus turns cast Dark Fire, so fire damage keeps climbing.
 */
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using System.Collections.Generic;
using CustomSkill = Assets.Scripts.Battle.Skills.CustomSkill;
using DamageType = Assets.Scripts.Battle.DamageType;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class ZiamAI : BossAI
    {
        // Damage Stats
        private const int FirePotency = 3;
        private const int ClawPotency = 6;
        private const int VampireBitePotency = 5;
        private const int ShadowStrikePotency = 15;
        // Animations
        private const int FireAnimationId = 238;
        private const int FireAnimationPayloadFrame = 25;
        private const int ClawAnimationId = 120;
        private const int ClawAnimationPayloadFrame = 3;
        private const int ShadowStrikeAnimationId = 134;
        private const int ShadowStrikePayloadFrame = 0;
        private const int VampireBiteAnimationId = 219;
        private const int VampireBitePayloadFrame = 0;
        private const int CleansingPotionId = 107;
        private const int CleansingPotionAnimationFrame = 17;
        // Potions
        private const int FirePotionAnimationId = 275;
        private const int RangePotionAnimationId = 278;
        private const int VampirePotionAnimationId = 277;
        private const int PotionPayloadFrame = 23;

        private readonly CustomSkill _clawSkill;
        private readonly CustomSkill _vampireBiteSkill;
        private readonly CustomSkill _fireSkill;
        private readonly CustomSkill _shadowStrikeSkill;
        private readonly CustomSkill _useFirePotion;
        private readonly CustomSkill _useRangePotion;
        private readonly CustomSkill _useCleansingPotion;
        private readonly CustomSkill _useAbyssalPotion;
        private readonly CustomSkill _useVampirePotion;

        /// <summary>
        /// Ordered action list read by _turnNumber, where a normal turn and its bonus turn take
        /// consecutive slots. A null slot is skipped, and when a normal turn meets one, no bonus
        /// turn is queued.
        /// </summary>
        private readonly List<CustomSkill> _skillRotation;
        /// <summary>
        /// Index into _skillRotation rather than a turn count: it advances once per action plus
        /// once per skipped null slot.
        /// </summary>
        private int _turnNumber;
        /// <summary>
        /// Only ever incremented here; each stack adds 1 to Dark Fire's potency, so two potions
        /// give 3 + 2 = 5.
        /// </summary>
        private int _firePotionStacks;
        /// <summary>
        /// Set to 3 by the range potion and lowered after every skill use, bonus and self skills
        /// included, so it can go below zero; only a value above 0 has any effect.
        /// </summary>
        private int _rangePotionTurnsRemaining;
        private int _vampirePotionTurnsRemaining;

        public ZiamAI(EnemyBattler owner) : base(owner)
        {
            _fireSkill = new CustomSkill(Owner, "Dark Fire", false,
                FireAnimationId, FireAnimationPayloadFrame, SkillScope.AllEnemies, DamageType.Magic, Fire);
            _clawSkill = new CustomSkill(Owner, "Claw", false,
                ClawAnimationId, ClawAnimationPayloadFrame, SkillScope.SingleEnemy, DamageType.Physical, Claw);
            _shadowStrikeSkill = new CustomSkill(Owner, "Shadow Strike", false,
                ShadowStrikeAnimationId, ShadowStrikePayloadFrame, SkillScope.SingleEnemy, DamageType.Magic, ShadowStrike);
            _vampireBiteSkill = new CustomSkill(Owner, "Vampire Bite", false,
                VampireBiteAnimationId, VampireBitePayloadFrame, SkillScope.SingleEnemy, DamageType.Physical, VampireBite);

            _useFirePotion = new CustomSkill(Owner, "Fire Potion", false,
                FirePotionAnimationId, PotionPayloadFrame, SkillScope.Self, DamageType.Magic, FirePotion);
            _useRangePotion = new CustomSkill(Owner, "Range Potion", false,
                RangePotionAnimationId, PotionPayloadFrame, SkillScope.Self, DamageType.Magic, RangePotion);
            _useCleansingPotion = new CustomSkill(Owner, "Cleansing Potion", false,
                CleansingPotionId, PotionPayloadFrame, SkillScope.Self, DamageType.Magic, CleansingPotion);
            _useVampirePotion = new CustomSkill(Owner, "Vampiric Potion", false,
                VampirePotionAnimationId, PotionPayloadFrame, SkillScope.Self, DamageType.Magic, VampirePotion);

            // Trace: the normal turn at slot 0 drinks a fire potion and queues a bonus, and the
            // bonus turn casts Dark Fire from slot 1. The next normal turn meets null at slot 2,
            // skips to Claw at slot 3 and queues no bonus.
            _skillRotation = new List<CustomSkill>
            {
                _useFirePotion, _fireSkill, null,
                _clawSkill, _useRangePotion, _clawSkill,
                null, _clawSkill, null, _clawSkill,
                _useFirePotion, _fireSkill, _useCleansingPotion, 
                _clawSkill, null, _shadowStrikeSkill,
                null, _shadowStrikeSkill,
                _useFirePotion, _fireSkill, _useVampirePotion,
                _vampireBiteSkill, _useRangePotion, _vampireBiteSkill,
                null, _vampireBiteSkill,
                _useFirePotion, _fireSkill, null,
                _clawSkill, _useRangePotion, _clawSkill,
                null, _clawSkill, _useFirePotion, _fireSkill, null,
                _fireSkill, _useFirePotion, _fireSkill, null, _fireSkill
            };
        }

        private void Fire(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                // Base potency 3 plus the current fire potion stacks.
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, 
                    FirePotency + _firePotionStacks, true));
            }
        }

        private void VampireBite(List<Battler> targets)
        {
            var totalDamage = 0;

            foreach (var target in targets)
            {
                var damage = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, 3, true);
                target.Damage(damage);
                totalDamage += damage;
            }

            // Heals the owner by the sum of all damage dealt in this bite.
            Owner.Heal(totalDamage);
        }

        private void Claw(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, ClawPotency, true));
            }
        }

        private void ShadowStrike(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, ShadowStrikePotency, true));
            }
        }

        private void RangePotion(List<Battler> targets)
        {
            // The same counter is used as the status duration; TakeTurn lowers it right after this
            // use, so it reads 2 when the next attack checks it.
            _rangePotionTurnsRemaining = 3;
            Owner.ApplyStatusEffect(new StatusEffect("Range Up", "Attacks now hit all available targets", 
                StatusIcons.StatusEffectIcon_ZiamRangeBuff, _rangePotionTurnsRemaining)
            {
                IsBeneficial = true,
                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
            });
        }

        private void FirePotion(List<Battler> targets)
        {
            _firePotionStacks++;
            // Stackable buff with a 999-turn duration; Fire reads _firePotionStacks, not this
            // effect.
            Owner.ApplyStatusEffect(new StatusEffect("Fire Up", "Fire spell power increased", StatusIcons.StatusEffectIcon_ZiamFireBuff, 999)
            {
                IsBeneficial = true,
                IsStackable = true
            });
        }

        private void VampirePotion(List<Battler> targets)
        {
            _vampirePotionTurnsRemaining = 2;
            Owner.ApplyStatusEffect(new StatusEffect("Vampiric Up", "Increased life leech", 
                StatusIcons.StatusEffectIcon_ZiamVampiricPower, _vampirePotionTurnsRemaining)
            {
                IsBeneficial = true,
                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
            });
        }

        private void CleansingPotion(List<Battler> targets)
        {
            // ToList takes a snapshot so removing effects doesn't change the sequence being
            // enumerated; only non-beneficial effects are removed.
            foreach (var statusEffect in Owner.StatusEffects.Where(x => !x.IsBeneficial).ToList())
            {
                Owner.RemoveStatusEffect(statusEffect);
            }
        }

        public override void TakeTurn(bool isBonusTurn = false)
        {
            // Compares the counter before any null slot is skipped, so the event runs at most
            // once, and only if a turn starts with the counter at exactly 10.
            if (_turnNumber == 10)
            {
                RunEvent(20);
            }

            // Skip over any skills that we don't need to use yet
            if (_turnNumber < _skillRotation.Count && _skillRotation[_turnNumber] == null)
            {
                _turnNumber++;
            }
            else if (!isBonusTurn)
            {
                // A bonus turn never queues another one, so each normal turn gives at most one
                // extra action.
                Owner.QueueBonusTurn();
            }

            // Past the end of the rotation, a normal turn uses the fire potion and a bonus turn
            // uses Dark Fire.
            var skill = _turnNumber >= _skillRotation.Count ? (isBonusTurn ? _fireSkill : _useFirePotion) : _skillRotation[_turnNumber];
            _turnNumber++;

            // Reached only if the slot after a skipped null is also null.
            if (skill == null) return;

            // Self skills hit the owner. Other skills hit all players while the range counter is
            // above 0, Dark Fire always hits all players, and anything else hits one target from
            // GetSingleTarget.
            var targets = skill.Scope switch
            {
                SkillScope.Self => new[] { Owner },
                _ => _rangePotionTurnsRemaining > 0 || skill == _fireSkill ? Battle.ValidPlayers.ToArray() : new[] { GetSingleTarget() }
            };

            Owner.UseSkill(Battle, skill, targets);
            // Counts down on every action: after the potion sets 3, this makes it 2, so the next
            // two actions get the widened targeting and the third sees 0.
            _rangePotionTurnsRemaining--;
        }
    }
}
