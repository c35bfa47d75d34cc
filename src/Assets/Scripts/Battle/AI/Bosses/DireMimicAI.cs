/*
 * Runs a boss that picks its attacks at random and keeps a group of four companion enemies topped
 * up. TakeTurn counts how many of the companion ids 631 to 634 are alive. When any are missing it
 * starts a countdown, and when the countdown ends it queues a bonus turn. On that bonus turn
 * TakeTurn casts the Loot skill, whose Summon payload adds back each missing companion, instead of
 * attacking. On normal turns control continues to the base turn, and FindAndUseSkill draws one of
 * four attacks uniformly. When the boss dies, OnDie kills every other valid enemy as well.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using UnityEngine;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class DireMimicAI : BossAI
    {
        private const int ChompPotency = 20;

        private const int PoisonSpitPotency = 6;

        private const int PoisonSprayPotency = 3;

        private const int DevourPotency = 30;

        private CustomSkill _poisonSpitSkill;

        private CustomSkill _poisonSpraySkill;

        private CustomSkill _chompSkill;

        private CustomSkill _devourSkill;

        private CustomSkill _summon;

        /// <summary>
        /// Turns left before a respawn bonus turn is queued. A value of 0 means no countdown is
        /// running.
        /// </summary>
        private int _respawnTurnsRemaining;

        public DireMimicAI(EnemyBattler owner)
            : base(owner)
        {
            _poisonSpitSkill = new CustomSkill(owner, new Skill
            {
                Name = "Poison Spit",
                PerTargetAnimationId = 138,
                PerTargetAnimationPayloadFrame = 12,
                CanBeReflected = true
            }, true)
            {
                PerTargetPayloadAction = PoisonSpit
            };
            _poisonSpraySkill = new CustomSkill(owner, new Skill
            {
                Name = "Poison Spray",
                MainAnimationId = 268,
                MainAnimationPayloadFrame = 3,
                CanBeReflected = true
            }, true)
            {
                MainPayloadAction = PoisonSpray
            };
            _chompSkill = new CustomSkill(owner, new Skill
            {
                Name = "Chomp",
                PerTargetAnimationId = 141,
                PerTargetAnimationPayloadFrame = 4,
                CanBeReflected = true
            }, true)
            {
                PerTargetPayloadAction = Chomp
            };
            _devourSkill = new CustomChannelSkill(owner, "Devour", 1, 1, 1, new Skill
            {
                Name = "Devour",
                PerTargetAnimationId = 131,
                PerTargetAnimationPayloadFrame = 4,
                Scope = SkillScope.SingleEnemy,
                CanBeReflected = true
            }, null, Devour, true, true);
            // Loot is the only Self-scope skill here. It is used only from the bonus-turn path in
            // TakeTurn, never from FindAndUseSkill.
            _summon = new CustomSkill(Owner, "Loot", true, 673, 3, SkillScope.Self, DamageType.Magic, Summon, true);
        }

        public override void OnDie()
        {
            base.OnDie();
            // Every other valid enemy is killed, not only the companions. The owner itself is
            // skipped.
            foreach (Battler validEnemy in base.Battle.ValidEnemies)
            {
                if (validEnemy != Owner)
                {
                    validEnemy.Die();
                }
            }
        }

        public override void TakeTurn(bool isBonusTurn = false)
        {
            // A bonus turn is spent entirely on Summon and returns before the countdown logic and
            // the base turn run.
            if (isBonusTurn)
            {
                Owner.UseSkill(Battle, _summon, new Battler[1]
                {
                    Owner
                }, true);
                return;
            }
            // Trace: on a turn where only 3 companions are alive, the counter is set to 2. The
            // next turn lowers it to 1, and the one after lowers it to 0 and queues a bonus turn,
            // which then resummons. Each of these normal turns still proceeds to the base turn.
            if (_respawnTurnsRemaining > 0)
            {
                _respawnTurnsRemaining--;
                if (_respawnTurnsRemaining <= 0)
                {
                    Owner.QueueBonusTurn();
                }
            }
            else if (base.Battle.ValidEnemies.Count((Battler x) => x.Id == 631 || x.Id == 632 || x.Id == 633 || x.Id == 634) != 4)
            {
                _respawnTurnsRemaining = 2;
            }
            base.TakeTurn(isBonusTurn);
        }

        private void Summon(List<Battler> targets)
        {
            // Each id is added only if no valid enemy already has it. A surviving companion is
            // therefore not duplicated, and a full group adds nothing.
            if (base.Battle.ValidEnemies.All((Battler x) => x.Id != 631))
            {
                base.Battle.AddEnemy(631, true, null, null, null);
            }
            if (base.Battle.ValidEnemies.All((Battler x) => x.Id != 632))
            {
                base.Battle.AddEnemy(632, true, null, null, null);
            }
            if (base.Battle.ValidEnemies.All((Battler x) => x.Id != 633))
            {
                base.Battle.AddEnemy(633, true, null, null, null);
            }
            if (base.Battle.ValidEnemies.All((Battler x) => x.Id != 634))
            {
                base.Battle.AddEnemy(634, true, null, null, null);
            }
        }

        private void PoisonSpit(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                // The poison's per-turn damage equals the hit just dealt, so a 40-point spit adds
                // a stackable poison of 40 per turn. It is applied only if the hit was above 0 and
                // the target lived.
                int damage = DamageCalculator.CalculateDamage(Owner, item, DamageType.Magic, 6, true, false, false);
                item.Damage(damage, false, false, true, false, false);
                if (damage > 0 && !item.IsDead)
                {
                    item.ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_MimicPoisonSpit, 3, false, null)
                    {
                        DamagePerTurn = damage,
                        StatusEffectType = StatusEffectType.Poison,
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    }, true);
                }
            }
        }

        private void PoisonSpray(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                // Spray deals no direct damage. The computed amount becomes the per-turn value of
                // a stackable poison on every target.
                int damage = DamageCalculator.CalculateDamage(Owner, item, DamageType.Magic, 3, true, false, true);
                item.ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_MimicPoisonMist, 3, false, null)
                {
                    DamagePerTurn = damage,
                    StatusEffectType = StatusEffectType.Poison,
                    IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                }, true);
            }
        }

        private void Chomp(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                item.Damage(DamageCalculator.CalculateDamage(Owner, item, DamageType.Physical, 20, true, false, false), false, false, true, false, false);
            }
        }

        private void Devour(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                item.Damage(DamageCalculator.CalculateDamage(Owner, item, DamageType.Physical, 30, true, false, false), false, false, true, false, false);
            }
        }

        protected override void FindAndUseSkill()
        {
            CustomSkill[] array = new CustomSkill[4]
            {
                _chompSkill,
                _poisonSpitSkill,
                _poisonSpraySkill,
                _devourSkill
            };
            // Unity's integer Random.Range excludes its upper bound, so each of the four attacks
            // has a 1 in 4 chance.
            CustomSkill customSkill = array[Random.Range(0, array.Length)];
            // Chomp, Poison Spit and Devour strike one target. Poison Spray, the remaining choice,
            // hits all valid players.
            Battler[] targets = (customSkill == _chompSkill || customSkill == _poisonSpitSkill || customSkill == _devourSkill) ? new Battler[1]
            {
                GetSingleTarget()
            } : base.Battle.ValidPlayers.ToArray();
            Owner.UseSkill(base.Battle, customSkill, targets, true);
        }
    }
}
