/*
 * Implements five battle skills, each a BattleSkill subclass that overrides the MP cost, a
 * casting-animation hook and the per-target payload frame. The specialization class (Occultist or
 * Healer) and the left and right augmentation flags choose which branch of each payload runs. An
 * Occultist with no augmentation pays half MP, and every Occultist cast also damages each valid
 * enemy by the current MP cost. Each payload override ends by calling the base payload. Skills
 * share state only through the caster's status effects: HealSkill's Overflow is flagged
 * ExpireOnHolyBlastCast, and HolyBlastSkill strips flagged effects from the caster.
 */
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Doren
{
	public class HealSkill : BattleSkill
	{
		/// <summary>
		/// Halved only for an Occultist with neither augmentation; integer division rounds down, so
		/// a base cost of 15 becomes 7.
		/// </summary>
		public override int MpCost => (base.SpecializationClass != CharacterSpecializationClass.Occultist || base.HasLeftAugmentation || base.HasRightAugmentation) ? base.MpCost : (base.MpCost / 2);

		public HealSkill(Battler owner, CharacterSkill skill)
			: base(owner, skill, 0, 0)
		{
		}

		protected override void BeginCastingAnimation()
		{
			base.BeginCastingAnimation();
			if (base.SpecializationClass != CharacterSpecializationClass.Occultist)
			{
				return;
			}
			// Only Occultists reach this line, so the cost is halved unless an augmentation is
			// set; a base cost of 20 with no augmentation deals 10 to every enemy, and an empty
			// enemy list deals nothing.
			int mpCost = MpCost;
			foreach (Battler validEnemy in BattleScene.Instance.ValidEnemies)
			{
				validEnemy.Damage(mpCost, false, false);
			}
		}

		protected override void HandlePerTargetPayloadFrame()
		{
			// The per-target share shrinks with the number of targets: 1 target gets 100%, 2 get
			// 75%, 3 get 55%, 4 or more get 35%. With potency 100 and 3 targets each heal is based
			// on 55; the int cast truncates.
			float d = base.Potency * ((base.Targets.Count == 1) ? 1f : ((base.Targets.Count == 2) ? 0.75f : ((base.Targets.Count == 3) ? 0.55f : 0.35f)));
			int totalHealed = 0;
			for (int i = 0; i < base.Targets.Count; i++)
			{
				Battler target = base.Targets[i];
				// HealTarget's return values are summed so the Occultist left augmentation can
				// turn part of the healing into damage.
				totalHealed += HealTarget(target, false, (int)d);
			}
			if (base.SpecializationClass == CharacterSpecializationClass.Occultist)
			{
				List<Battler> validEnemies = BattleScene.Instance.ValidEnemies;
				// The guard keeps Random.Range from being called with an empty list; the integer
				// overload excludes its maximum, so any index from 0 to Count-1 can be picked.
				if (validEnemies.Count > 0)
				{
					Battler battler = validEnemies[UnityEngine.Random.Range(0, validEnemies.Count)];
					if (base.HasLeftAugmentation)
					{
						// Deals 10% of the total healed, truncated: 230 healed gives 23 damage.
						// Left takes precedence, so Sap is applied only with the right
						// augmentation alone.
						DamageTarget(battler, 0, (int)((float)totalHealed * 0.1f));
					}
					else if (base.HasRightAugmentation)
					{
						battler.ApplyStatusEffect(new StatusEffect("Sap", "Damage reduced by 5%", StatusIcons.StatusEffectIcon_DorenHealSapDamageDebuff, 2)
						{
							ActualPhysicalDamageMultiplier = 0.95f,
							ActualMagicalDamageMultiplier = 0.95f,
							StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
						});
					}
				}
			}
			else if (base.SpecializationClass == CharacterSpecializationClass.Healer)
			{
				if (base.HasRightAugmentation)
				{
					// Lasts 999 turns and doesn't stack. ExpireOnHolyBlastCast lets
					// HolyBlastSkill's payload remove it from the caster.
					base.Caster.ApplyStatusEffect(new StatusEffect("Overflow", "PWR increased by 5% until the next time Holy Blast is cast", StatusIcons.StatusEffectIcon_DorenHealOverflowStackingIntBuff, 999, isStackable: false)
					{
						ActualPowerMultiplier = 1.05f,
						ExpireOnHolyBlastCast = true,
						IsBeneficial = true
					});
				}
			}
			base.HandlePerTargetPayloadFrame();
		}
	}

	public class HolyBlastSkill : BattleSkill
	{
		public override int MpCost => (base.SpecializationClass != CharacterSpecializationClass.Occultist || base.HasLeftAugmentation || base.HasRightAugmentation) ? base.MpCost : (base.MpCost / 2);

		/// <summary>
		/// Becomes all-enemy only with the left augmentation, for either specialization; every
		/// other combination targets a single enemy.
		/// </summary>
		public override SkillScope Scope => ((base.SpecializationClass == CharacterSpecializationClass.Occultist && base.HasLeftAugmentation) || (base.SpecializationClass == CharacterSpecializationClass.Healer && base.HasLeftAugmentation)) ? SkillScope.AllEnemies : SkillScope.SingleEnemy;

		public HolyBlastSkill(Battler owner, CharacterSkill skill)
			: base(owner, skill, 0, 0)
		{
		}

		protected override void BeginCastingAnimation()
		{
			base.BeginCastingAnimation();
			if (base.SpecializationClass != CharacterSpecializationClass.Occultist)
			{
				return;
			}
			int mpCost = MpCost;
			foreach (Battler validEnemy in BattleScene.Instance.ValidEnemies)
			{
				validEnemy.Damage(mpCost, false, false);
			}
		}

		protected override void HandlePerTargetPayloadFrame()
		{
			// An empty target list returns before the ExpireOnHolyBlastCast cleanup and before the
			// base payload runs.
			if (base.Targets.Count == 0)
			{
				return;
			}
			// Occultist left deals no direct hit; each living target gets a 2-turn Malady whose
			// per-turn damage is calculated now, from base 20 if upgraded or 15 otherwise.
			if (base.SpecializationClass == CharacterSpecializationClass.Occultist && base.HasLeftAugmentation)
			{
				foreach (Battler target in base.Targets)
				{
					if (!target.IsDead)
					{
						target.ApplyStatusEffect(new StatusEffect("Malady", "Suffering magic damage each turn", StatusIcons.StatusEffectIcon_DorenHolyBlastAoeDot, 2)
						{
							DamagePerTurn = DamageCalculator.CalculateDamage(base.Caster, target, DamageType.Magic, (!base.IsUpgraded) ? 15 : 20),
							StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
						});
					}
				}
			}
			else if (base.SpecializationClass == CharacterSpecializationClass.Occultist && base.HasRightAugmentation)
			{
				// Occultist right hits only the first target, and Corrosion is added only if that
				// target survives the hit.
				if (!base.Targets[0].IsDead)
				{
					DamageTarget(base.Targets[0]);
					if (!base.Targets[0].IsDead)
					{
						base.Targets[0].ApplyStatusEffect(new StatusEffect("Corrosion", "Suffering magic damage each turn", StatusIcons.StatusEffectIcon_DorenHolyBlastSingleTargetDot, 2)
						{
							DamagePerTurn = DamageCalculator.CalculateDamage(base.Caster, base.Targets[0], DamageType.Magic, 10),
							StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
						});
					}
				}
			}
			else if (base.SpecializationClass == CharacterSpecializationClass.Healer && base.HasLeftAugmentation)
			{
				// Healer left damages every living target and dazes only those still alive
				// afterwards.
				foreach (Battler target2 in base.Targets)
				{
					if (!target2.IsDead)
					{
						DamageTarget(target2);
						if (!target2.IsDead)
						{
							DazeTarget(target2);
						}
					}
				}
			}
			else if (!base.Targets[0].IsDead)
			{
				// Any other combination, including no augmentation, deals a single plain hit to
				// the first target if it is alive.
				DamageTarget(base.Targets[0]);
			}
			// Matching effects are gathered into a separate list first, so removing them does not
			// change the collection the foreach is walking. This cleanup runs whichever damage
			// branch ran.
			List<StatusEffect> list = new List<StatusEffect>();
			foreach (StatusEffect statusEffect in base.Caster.StatusEffects)
			{
				if (statusEffect.ExpireOnHolyBlastCast)
				{
					list.Add(statusEffect);
				}
			}
			foreach (StatusEffect item in list)
			{
				base.Caster.RemoveStatusEffect(item, false, false);
			}
			base.HandlePerTargetPayloadFrame();
		}
	}

	public class RegenSkill : BattleSkill
	{
		/// <summary>
		/// Passed to CalculateHeal below, so the heal uses the caster's highest damage stat.
		/// </summary>
		public override bool UseHighestDamageStat => true;

		public override int MpCost => (base.SpecializationClass != CharacterSpecializationClass.Occultist || base.HasLeftAugmentation || base.HasRightAugmentation) ? base.MpCost : (base.MpCost / 2);

		public RegenSkill(Battler owner, CharacterSkill skill)
			: base(owner, skill, 0, 0)
		{
		}

		protected override void BeginCastingAnimation()
		{
			base.BeginCastingAnimation();
			if (base.SpecializationClass != CharacterSpecializationClass.Occultist)
			{
				return;
			}
			int mpCost = MpCost;
			foreach (Battler validEnemy in BattleScene.Instance.ValidEnemies)
			{
				validEnemy.Damage(mpCost, false, false);
			}
		}

		protected override void HandlePerTargetPayloadFrame()
		{
			// 2 turns, or 3 when upgraded; the Regen, Refresh and Abyssal Boon effects all use
			// this duration.
			int duration = 2 + (base.IsUpgraded ? 1 : 0);
			// Only the first target is used; a list with no targets fails here.
			Battler battler = base.Targets[0];
			// Occultist left replaces the heal entirely with a buff. The buff skips ticking this
			// turn only when cast on the caster.
			if (base.SpecializationClass == CharacterSpecializationClass.Occultist && base.HasLeftAugmentation)
			{
				battler.ApplyStatusEffect(new StatusEffect("Abyssal Boon", "PWR increased by 25%, DEF reduced by 10%", StatusIcons.StatusEffectIcon_DorenRegenAbyssalStrength, duration)
				{
					ActualPowerMultiplier = 1.25f,
					ActualDefenseMultiplier = 0.9f,
					IsBeneficial = true,
					StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
					SkipTickingThisTurn = (battler == base.Caster)
				});
			}
			else
			{
				bool criticalHit = default(bool);
				// Computed once, applied immediately, and then reused as the per-turn amount of
				// the Regen effect.
				int healAmount = DamageCalculator.CalculateHeal(base.Caster, battler, base.Potency, out criticalHit, UseHighestDamageStat);
				battler.Heal(healAmount);
				StatusEffect statusEffect = new StatusEffect("Regen", "Restores HP every turn", StatusIcons.StatusEffectIcon_DorenRegen, duration)
				{
					HealPerTurn = healAmount,
					IsBeneficial = true,
					StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn,
					SkipTickingThisTurn = false
				};
				battler.ApplyStatusEffect(statusEffect);
				if (base.SpecializationClass == CharacterSpecializationClass.Occultist && base.HasRightAugmentation)
				{
					// The first stack carries no multiplier. Each time its action runs while turns
					// remain, it adds a stackable 1.05 PWR stack lasting Duration minus
					// TurnsActive: with duration 3 and 1 turn active, the new stack lasts 2 turns.
					battler.ApplyStatusEffect(new StatusEffect("Abyssal Boon", "PWR is increased", StatusIcons.StatusEffectIcon_DorenRegenAbyssBoonStackingBuff, duration)
					{
						IsBeneficial = true,
						IsStackable = true,
						StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
						SkipTickingThisTurn = true,
						ActionToInvokePerTurn = delegate(Battler affected, StatusEffect effect)
						{
							if (effect.Duration > effect.TurnsActive)
							{
								affected.ApplyStatusEffect(new StatusEffect("Abyssal Boon", "PWR is increased", StatusIcons.StatusEffectIcon_DorenRegenAbyssBoonStackingBuff, effect.Duration - effect.TurnsActive)
								{
									ActualPowerMultiplier = 1.05f,
									IsBeneficial = true,
									IsStackable = true,
									StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
									SkipTickingThisTurn = true
								});
							}
						}
					});
				}
				// Healer left grants MP equal to half the heal, truncated: a heal of 45 gives 22.
				// A heal of 1 gives 0, and the inner check skips both the MP restore and the
				// Refresh effect.
				if ((base.SpecializationClass == CharacterSpecializationClass.Healer && base.HasLeftAugmentation) && healAmount > 0)
				{
					int mpAmount = (int)((float)healAmount / 2f);
					if (mpAmount > 0)
					{
						battler.RestoreMp(mpAmount);
						StatusEffect statusEffect2 = new StatusEffect("Refresh", "Restores MP each turn", StatusIcons.StatusEffectIcon_PotionRefreshI, duration)
						{
							MpPerTurn = mpAmount,
							IsBeneficial = true,
							StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn,
							SkipTickingThisTurn = false
						};
						battler.ApplyStatusEffect(statusEffect2);
					}
				}
			}
			base.HandlePerTargetPayloadFrame();
		}
	}

	public class ReviveSkill : BattleSkill
	{
		public override int MpCost => (base.SpecializationClass != CharacterSpecializationClass.Occultist || base.HasLeftAugmentation || base.HasRightAugmentation) ? base.MpCost : (base.MpCost / 2);

		public ReviveSkill(Battler owner, CharacterSkill skill)
			: base(owner, skill, 0, 0)
		{
		}

		protected override void BeginCastingAnimation()
		{
			base.BeginCastingAnimation();
			if (base.SpecializationClass != CharacterSpecializationClass.Occultist)
			{
				return;
			}
			int mpCost = MpCost;
			foreach (Battler validEnemy in BattleScene.Instance.ValidEnemies)
			{
				validEnemy.Damage(mpCost, false, false);
			}
		}

		protected override void HandlePerTargetPayloadFrame()
		{
			// Only the first target is used; it is revived only if it is dead.
			Battler battler = base.Targets[0];
			if (battler.IsDead)
			{
				// The target returns with 25% of max HP, or 75% when upgraded: a MaxHp of 200
				// gives 50 or 150.
				int healAmount = (int)((float)battler.BattlerStats.MaxHp * (base.IsUpgraded ? 0.75f : 0.25f));
				base.Targets[0].Heal(healAmount, false, true);
				if (base.SpecializationClass == CharacterSpecializationClass.Occultist && base.HasLeftAugmentation)
				{
					List<Battler> validEnemies = BattleScene.Instance.ValidEnemies;
					if (validEnemies.Count > 0)
					{
						// Occultist left deals the same amount that was just restored to one
						// random enemy, and only if at least one enemy remains.
						validEnemies[UnityEngine.Random.Range(0, validEnemies.Count)].Damage(healAmount, false, false, true);
					}
				}
				else if (base.SpecializationClass == CharacterSpecializationClass.Occultist && base.HasRightAugmentation)
				{
					// The stackable 999-turn buff goes on the caster, not the target, so every
					// revive adds another stack.
					base.Caster.ApplyStatusEffect(new StatusEffect("PWR Up", "PWR increased by 10%", StatusIcons.StatusEffectIcon_DorenReviveSoulEaterIntBuff, 999)
					{
						ActualPowerMultiplier = 1.1f,
						IsStackable = true
					});
				}
				else if (base.SpecializationClass == CharacterSpecializationClass.Healer && base.HasRightAugmentation)
				{
					// Healer right strips every effect marked PersistsBeyondBattle from the
					// revived ally. They are collected first so the removal loop does not change
					// the list it is walking.
					List<StatusEffect> list = new List<StatusEffect>();
					foreach (StatusEffect statusEffect in battler.StatusEffects)
					{
						if (statusEffect.PersistsBeyondBattle)
						{
							list.Add(statusEffect);
						}
					}
					foreach (StatusEffect item in list)
					{
						battler.RemoveStatusEffect(item, false, false);
					}
				}
			}
			else if (base.SpecializationClass == CharacterSpecializationClass.Healer && base.HasLeftAugmentation)
			{
				// A living target only gains anything with Healer left; ReplaceEffect installs the
				// 999-turn Re-raise, and other combinations on a living target just run the base
				// payload.
				ReplaceEffect(battler, new StatusEffect("Re-raise", "Will immediately be revived with 25% HP upon injury", StatusIcons.StatusEffectIcon_DorenReviveReraise, 999)
				{
					Reraise = true,
					IsBeneficial = true
				});
			}
			base.HandlePerTargetPayloadFrame();
		}
	}

	public class TimeManipulationSkill : BattleSkill
	{
		public override int MpCost => (base.SpecializationClass != CharacterSpecializationClass.Occultist || base.HasLeftAugmentation || base.HasRightAugmentation) ? base.MpCost : (base.MpCost / 2);

		public TimeManipulationSkill(Battler owner, CharacterSkill skill)
			: base(owner, skill, 0, 0)
		{
		}

		/// <summary>
		/// Unlike the other skills, the Occultist MP-cost damage to enemies lands after the casting
		/// animation rather than when it begins.
		/// </summary>
		protected override void PostCastingAnimation()
		{
			base.PostCastingAnimation();
			if (base.SpecializationClass != CharacterSpecializationClass.Occultist)
			{
				return;
			}
			int mpCost = MpCost;
			foreach (Battler validEnemy in BattleScene.Instance.ValidEnemies)
			{
				validEnemy.Damage(mpCost, false, false);
			}
		}

		protected override void HandlePerTargetPayloadFrame()
		{
			int duration = 2 + (base.IsUpgraded ? 1 : 0);
			foreach (Battler target in base.Targets)
			{
				// Player targets always get Defense Up plus at most one augmentation buff. An
				// Occultist with the right augmentation gives players only Defense Up and instead
				// lowers the defense of non-player targets.
				if (target is PlayerBattler)
				{
					target.ApplyStatusEffect(new StatusEffect("Defense Up", "Defense increased by 15%", StatusIcons.StatusEffectIcon_MimicDefenseUp, duration)
					{
						ActualPhysicalDefenseMultiplier = 1.15f,
						ActualMagicalDefenseMultiplier = 1.15f,
						IsBeneficial = true,
						StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
						SkipTickingThisTurn = (target == base.Caster)
					});
					if (base.SpecializationClass == CharacterSpecializationClass.Occultist && base.HasLeftAugmentation)
					{
						target.ApplyStatusEffect(new StatusEffect("Critical Up", "Critical hit rate increased by 10%", StatusIcons.StatusEffectIcon_PotionCritRate, duration)
						{
							BaseCriticalHitRateChange = 10,
							IsBeneficial = true,
							StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
							SkipTickingThisTurn = (target == base.Caster)
						});
					}
					else if (base.SpecializationClass == CharacterSpecializationClass.Healer && base.HasLeftAugmentation)
					{
						// Doubles speed and also adds a flat 30 base speed.
						target.ApplyStatusEffect(new StatusEffect("Speed Up", "Speed is increased", StatusIcons.StatusEffectIcon_DorenHaste, duration)
						{
							ActualSpeedMultiplier = 2f,
							BaseSpeedChange = 30,
							IsBeneficial = true,
							StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
							SkipTickingThisTurn = (target == base.Caster)
						});
					}
					else if (base.SpecializationClass == CharacterSpecializationClass.Healer && base.HasRightAugmentation)
					{
						target.ApplyStatusEffect(new StatusEffect("Dodge Up", "Dodge rate increased by 10%", StatusIcons.StatusEffectIcon_DodgeRateUp, duration)
						{
							BaseDodgeRateChange = 10,
							IsBeneficial = true,
							StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
							SkipTickingThisTurn = (target == base.Caster)
						});
					}
				}
				else if (base.SpecializationClass == CharacterSpecializationClass.Occultist && base.HasRightAugmentation)
				{
					target.ApplyStatusEffect(new StatusEffect("Defense Down", "Defense reduced by 15%", StatusIcons.StatusEffectIcon_DiansGullyHauntDefenseDown, duration)
					{
						ActualPhysicalDefenseMultiplier = 0.85f,
						ActualMagicalDefenseMultiplier = 0.85f,
						StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
					});
				}
			}
			base.HandlePerTargetPayloadFrame();
		}
	}
}
