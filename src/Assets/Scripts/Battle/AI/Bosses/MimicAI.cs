/*
 * Runs a boss that attacks with one of three random skills on each normal turn and brings back a
 * summoned enemy with Id 630 after a countdown. When no enemy with Id 630 is present, TakeTurn
 * starts a two-turn countdown. When the countdown reaches zero, it queues a bonus turn, and that
 * turn casts Loot, whose Summon adds the enemy back. When this boss dies, every other valid enemy
 * dies too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.AI.Bosses
{
	public class MimicAI : BossAI
	{
		/// <summary>
		/// Potencies passed to DamageCalculator.CalculateDamage; the Poison Mist value only sets a
		/// per-turn poison amount and never deals a direct hit.
		/// </summary>
		const int ChompPotency = 15;
		const int PoisonSpitPotency = 6;
		const int PoisonSprayPotency = 3;

		CustomSkill _poisonSpitSkill;
		CustomSkill _poisonSpraySkill;
		CustomSkill _chompSkill;
		CustomSkill _summon;
		/// <summary>
		/// Turns left before the bonus summon turn; zero means no countdown is running.
		/// </summary>
		int _respawnTurnsRemaining;

		public MimicAI(EnemyBattler owner) : base(owner)
		{
			_poisonSpitSkill = new CustomSkill(owner, new Skill
			{
				Name = "Poison Spit",
				PerTargetAnimationId = 138,
				PerTargetAnimationPayloadFrame = 12,
				CanBeReflected = true
			}) {PerTargetPayloadAction = PoisonSpit};

			_poisonSpraySkill = new CustomSkill(owner, new Skill
			{
				Name = "Poison Mist",
				MainAnimationId = 268,
				MainAnimationPayloadFrame = 3,
				CanBeReflected = true
			}) {MainPayloadAction = PoisonSpray};

			_chompSkill = new CustomSkill(owner, new Skill
			{
				Name = "Chomp",
				PerTargetAnimationId = 141,
				PerTargetAnimationPayloadFrame = 4,
				CanBeReflected = true
			}) {PerTargetPayloadAction = Chomp};

			_summon = new CustomSkill(Owner, "Loot", true, 673, 3, SkillScope.Self, DamageType.Magic, Summon);
		}

		public override void OnDie()
		{
			// base.OnDie runs before the other enemies are killed, and Owner is skipped so it does
			// not die twice.
			base.OnDie();

			foreach (var battler in Battle.ValidEnemies)
			{
				if (battler != Owner)
				{
					battler.Die();
				}
			}
		}

		void Summon(List<Battler> targets)
		{
			// targets is ignored; each cast adds one enemy with Id 630.
			Battle.AddEnemy(630);
		}

		void PoisonSpit(List<Battler> targets)
		{
			foreach (var battler in targets)
			{
				var dmg = DamageCalculator.CalculateDamage(Owner, battler, DamageType.Magic, PoisonSpitPotency, true, false, false);

				battler.Damage(dmg, false, false, true, false, false);

				// A hit that deals 0 leaves no poison. Otherwise the poison ticks for the hit's
				// own amount, so a 40-damage spit also leaves a 40-per-turn poison.
				if (!battler.IsDead && dmg > 0)
				{
					battler.ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_MimicPoisonSpit, 3, false, null)
					{
						DamagePerTurn = dmg,
						StatusEffectType = StatusEffectType.Poison,
						IsStackable = true,
						StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
					});
				}
			}
		}

		void PoisonSpray(List<Battler> targets)
		{
			foreach (var battler in targets)
			{
				// Deals no direct damage; the per-turn amount is calculated separately for each
				// target with different flags from Poison Spit.
				battler.ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_MimicPoisonMist, 2, false, null)
				{
					DamagePerTurn = DamageCalculator.CalculateDamage(Owner, battler, DamageType.Magic, PoisonSprayPotency, true, true, true),
					StatusEffectType = StatusEffectType.Poison,
					IsStackable = true,
					StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
				});
			}
		}
		
		void Chomp(List<Battler> targets)
		{
			foreach (var battler in targets)
			{
				battler.Damage(DamageCalculator.CalculateDamage(Owner, battler, DamageType.Physical, ChompPotency, true, false, false), false, false, true, false, false);
			}
		}

		public override void TakeTurn(bool isBonusTurn = false)
		{
			// The bonus turn only summons and returns, so no normal attack follows it.
			if (isBonusTurn)
			{
				Owner.UseSkill(Battle, _summon, new[] {Owner}, true);
				return;
			}

			// Example: a turn that finds no enemy 630 sets the counter to 2 and still attacks. The
			// next turn lowers it to 1, and the turn after lowers it to 0 and queues the bonus
			// turn. Because of the else, the missing-summon check is skipped while a countdown is
			// running.
			if (_respawnTurnsRemaining > 0)
			{
				_respawnTurnsRemaining--;

				if (_respawnTurnsRemaining <= 0)
				{
					Owner.QueueBonusTurn();
				}
			}
			else if (Battle.ValidEnemies.All(x => x.Id != 630))
			{
				_respawnTurnsRemaining = 2;
			}

			base.TakeTurn(isBonusTurn);
		}

		protected override void FindAndUseSkill()
		{
			var availableSkills = new[]
			{
				_chompSkill, _poisonSpitSkill, _poisonSpraySkill
			};

			// With int arguments, Random.Range excludes the upper bound, so each of the three
			// skills has an equal chance.
			var skill = availableSkills[UnityEngine.Random.Range(0, availableSkills.Length)];
			// Chomp and Poison Spit hit a single target chosen by GetSingleTarget; Poison Mist
			// hits every valid player.
			var targets = skill == _chompSkill || skill == _poisonSpitSkill ? new Battler[]{GetSingleTarget()} : Battle.ValidPlayers.ToArray();

			Owner.UseSkill(Battle, skill, targets, true);
		}
	}
}
