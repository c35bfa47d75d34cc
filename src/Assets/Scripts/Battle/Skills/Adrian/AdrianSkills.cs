/*
 * Adrian's battle skills, each a BattleSkill or PlayerAttack subclass whose effect is chosen by
 * the caster's specialization class (Paladin or Berserker) and its left or right augmentation.
 * Each skill overrides HandlePerTargetPayloadFrame to damage, buff, debuff or taunt through
 * Battler.ApplyStatusEffect and related calls, and every override also runs the base handler,
 * before or after its own work. Several skills first remove an existing effect with the same name
 * so that a recast leaves one fresh copy. The Berserker-only numbers passed to the base
 * constructors apply only to that class; every other class passes 0.
 */
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Adrian
{
	/// <summary>
	/// Basic attack; all of its behaviour comes from PlayerAttack, configured by the fixed numbers
	/// passed to the base constructor.
	/// </summary>
	public class AdrianAttack : PlayerAttack
	{
		public AdrianAttack(PlayerBattler player)
			: base(51, 46, 40, player, DamageType.Physical)
		{
		}
	}

	/// <summary>
	/// Ultimate: puts one Last Stand variant on the caster (or, for Berserker left, on all
	/// players), then taunts every living enemy towards the caster.
	/// </summary>
	public class AdrianUltSkill : BattleSkill
	{
		public AdrianUltSkill(Battler owner, CharacterSkill skill)
			: base(owner, skill, skill.SpecializationClass == CharacterSpecializationClass.Berserker ? 528 : 0)
		{
		}

		/// <summary>
		/// The base payload runs first, so any base effect of the skill lands before the Last Stand
		/// buffs and the taunt.
		/// </summary>
		protected override void HandlePerTargetPayloadFrame()
		{
			base.HandlePerTargetPayloadFrame();
			int duration = 2;
			// The branches are checked in order, so if both augmentations were set, left would
			// win; any class or augmentation not matched falls through to the plain 35% defense
			// buff in the final else.
			if (base.SpecializationClass == CharacterSpecializationClass.Paladin && base.HasLeftAugmentation)
			{
				base.Caster.ApplyStatusEffect(new StatusEffect("Last Stand", "Defense increased by 35% and ultimate charged by 10% per turn", StatusIcons.StatusEffectIcon_LastStandPaladinDefenseBuff, duration)
				{
					UltBarFillPerTurn = 10,
					ActualPhysicalDefenseMultiplier = 1.35f,
					ActualMagicalDefenseMultiplier = 1.35f,
					IsBeneficial = true,
					StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
					SkipTickingThisTurn = true
				});
			}
			else if (base.SpecializationClass == CharacterSpecializationClass.Paladin && base.HasRightAugmentation)
			{
				base.Caster.ApplyStatusEffect(new StatusEffect("Last Stand", "Invulnerable", StatusIcons.StatusEffectIcon_LastStandPaladinInvulnerability, duration)
				{
					Invulnerability = true,
					IsBeneficial = true,
					StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
					SkipTickingThisTurn = true
				});
			}
			else if (base.SpecializationClass == CharacterSpecializationClass.Berserker && base.HasLeftAugmentation)
			{
				// Integer half of max MP, e.g. MaxMp 95 gives 47.
				base.Caster.RestoreMp((int)base.Caster.BattlerStats.MaxMp / 2);
				List<Battler> validPlayers = BattleScene.Instance.ValidPlayers;
				foreach (Battler item in validPlayers)
				{
					if (item == base.Caster)
					{
						// Only the caster gets the defense bonus; the other players in the loop
						// get the damage bonus alone.
						item.ApplyStatusEffect(new StatusEffect("Last Stand", "Defense increased by 35% and damage increased by 15%", StatusIcons.StatusEffectIcon_LastStandBerserkerDefenseBuff, duration)
						{
							ActualPhysicalDamageMultiplier = 1.15f,
							ActualMagicalDamageMultiplier = 1.15f,
							ActualPhysicalDefenseMultiplier = 1.35f,
							ActualMagicalDefenseMultiplier = 1.35f,
							IsBeneficial = true,
							StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
							SkipTickingThisTurn = (item == base.Caster)
						});
					}
					else
					{
						item.ApplyStatusEffect(new StatusEffect("Last Stand", "Damage increased by 15%", StatusIcons.StatusEffectIcon_LastStandBerserkerAoeDamageBuff, duration)
						{
							ActualPhysicalDamageMultiplier = 1.15f,
							ActualMagicalDamageMultiplier = 1.15f,
							IsBeneficial = true,
							StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
							SkipTickingThisTurn = (item == base.Caster)
						});
					}
				}
			}
			else if (base.SpecializationClass == CharacterSpecializationClass.Berserker && base.HasRightAugmentation)
			{
				// Restores MP equal to the full MaxMp value, in contrast to half for the left
				// augmentation.
				base.Caster.RestoreMp((int)base.Caster.BattlerStats.MaxMp);
				base.Caster.ApplyStatusEffect(new StatusEffect("Last Stand", "Defense increased by 35%, damage increased by 50%, and speed increased by 50%", StatusIcons.StatusEffectIcon_LastStandBerserkerSelfDamageBuff, duration)
				{
					ActualPhysicalDamageMultiplier = 1.5f,
					ActualMagicalDamageMultiplier = 1.5f,
					ActualPhysicalDefenseMultiplier = 1.35f,
					ActualMagicalDefenseMultiplier = 1.35f,
					ActualSpeedMultiplier = 1.5f,
					IsBeneficial = true,
					StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
					SkipTickingThisTurn = true
				});
			}
			else
			{
				base.Caster.ApplyStatusEffect(new StatusEffect("Last Stand", "Defense increased by 35%", StatusIcons.StatusEffectIcon_LastStandDefenseBuff, duration)
				{
					ActualPhysicalDefenseMultiplier = 1.35f,
					ActualMagicalDefenseMultiplier = 1.35f,
					IsBeneficial = true,
					StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
					SkipTickingThisTurn = true
				});
			}
			// Every branch above ends here, so every valid enemy is taunted for the same 2 turns,
			// with TauntSource pointing back at the caster.
			List<Battler> validEnemies = BattleScene.Instance.ValidEnemies;
			foreach (Battler item2 in validEnemies)
			{
				item2.ApplyStatusEffect(new StatusEffect("Taunted", "Most single-target attacks must be directed at Adrian", StatusIcons.StatusEffectIcon_LastStandTaunt, duration)
				{
					IsTaunt = true,
					TauntSource = base.Caster,
					StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
				});
			}
		}
	}

	/// <summary>
	/// Berserker basic attack, differing from AdrianAttack only in the numbers passed to
	/// PlayerAttack.
	/// </summary>
	public class BerserkerAttack : PlayerAttack
	{
		public BerserkerAttack(PlayerBattler player)
			: base(513, 508, 34, player, DamageType.Physical)
		{
		}
	}

	/// <summary>
	/// Marks the first target so that it takes extra damage; some augmentations also add a tap
	/// effect or a caster buff.
	/// </summary>
	public class MarkSkill : BattleSkill
	{
		public MarkSkill(Battler owner, CharacterSkill skill)
			: base(owner, skill, skill.SpecializationClass == CharacterSpecializationClass.Berserker ? 537 : 0)
		{
		}

		protected override void HandlePerTargetPayloadFrame()
		{
			// Base 15% damage amplification; Berserker left raises it to 20% (1.15 + 0.05).
			float incomingDamageMultiplier = 1.15f;
			if (base.SpecializationClass == CharacterSpecializationClass.Berserker && base.HasLeftAugmentation)
			{
				incomingDamageMultiplier += 0.05f;
			}
			// Upgrading adds one turn to every effect this skill applies (3 turns become 4).
			int duration = base.IsUpgraded ? 4 : 3;
			// Only the first target is used, even if Targets holds more.
			Battler battler = base.Targets[0];
			if (base.SpecializationClass == CharacterSpecializationClass.Paladin && base.HasLeftAugmentation)
			{
				// Any existing Life Tap is removed before the new one is applied, so a recast
				// refreshes the duration rather than leaving two copies.
				StatusEffect statusEffect = battler.StatusEffects.FirstOrDefault((StatusEffect x) => x.Name == "Life Tap");
				if (statusEffect != null)
				{
					battler.RemoveStatusEffect(statusEffect, true, true);
				}
				battler.ApplyStatusEffect(new StatusEffect("Life Tap", "Attacks on this target restore HP", StatusIcons.StatusEffectIcon_AdrianMarkLifeTap, duration)
				{
					LifeTapPercentage = 0.1f,
					StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
				});
			}
			else if (base.SpecializationClass == CharacterSpecializationClass.Paladin && base.HasRightAugmentation)
			{
				StatusEffect statusEffect2 = battler.StatusEffects.FirstOrDefault((StatusEffect x) => x.Name == "Mana Tap");
				if (statusEffect2 != null)
				{
					battler.RemoveStatusEffect(statusEffect2, true, true);
				}
				battler.ApplyStatusEffect(new StatusEffect("Mana Tap", "Attacks on this target restore MP", StatusIcons.StatusEffectIcon_AdrianMarkManaTap, duration)
				{
					ManaTapPercentage = 0.02f,
					StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
				});
			}
			else if (base.SpecializationClass == CharacterSpecializationClass.Berserker && base.HasRightAugmentation)
			{
				// Blood Feud goes on the caster, not the target, and is stackable, so each
				// Berserker right cast adds another 5 MP per turn for its duration.
				base.Caster.ApplyStatusEffect(new StatusEffect("Blood Feud", "Attacks on this target grant double rage", StatusIcons.StatusEffectIcon_AdrianMarkRageUp, duration)
				{
					MpPerTurn = 5,
					IsStackable = true,
					StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
				});
			}
			// Same replace-then-apply pattern as the taps, so the mark's multiplier and duration
			// always come from the latest cast.
			StatusEffect statusEffect3 = battler.StatusEffects.FirstOrDefault((StatusEffect x) => x.Name == "Marked");
			if (statusEffect3 != null)
			{
				battler.RemoveStatusEffect(statusEffect3, true, true);
			}
			battler.ApplyStatusEffect(new StatusEffect("Marked", "Amplifies damage taken", StatusIcons.StatusEffectIcon_AdrianMark, duration)
			{
				IncomingDamageMultiplier = incomingDamageMultiplier,
				StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
			});
			// The base payload runs only after the mark and any tap are in place.
			base.HandlePerTargetPayloadFrame();
		}
	}

	/// <summary>
	/// Damages every target and, depending on class and augmentation, weakens the target, weakens
	/// the caster, or converts the damage dealt into HP or MP for the caster.
	/// </summary>
	public class PowerAttackSkill : BattleSkill
	{
		/// <summary>
		/// The Berserker-only numbers go into the base constructor; other classes pass 0 in their
		/// place.
		/// </summary>
		public PowerAttackSkill(Battler owner, CharacterSkill skill)
			: base(owner, skill, skill.SpecializationClass == CharacterSpecializationClass.Berserker ? 513 : 0, 0, (skill.SpecializationClass == CharacterSpecializationClass.Berserker) ? 516 : 0)
		{
		}

		protected override void HandlePerTargetPayloadFrame()
		{
			// Each target is handled in turn, so every per-target effect below happens once per
			// target.
			for (int i = 0; i < base.Targets.Count; i++)
			{
				Battler battler = base.Targets[i];
				// The damage actually dealt is returned through the out parameter and drives the
				// Paladin heal or MP restore below.
				DamageTarget(battler, out int damage, base.Potency);
				if (base.SpecializationClass == CharacterSpecializationClass.Berserker && base.HasLeftAugmentation)
				{
					StatusEffect statusEffect = battler.StatusEffects.FirstOrDefault((StatusEffect x) => x.Name == "Sunder Armor");
					if (statusEffect != null)
					{
						battler.RemoveStatusEffect(statusEffect, true, true);
					}
					battler.ApplyStatusEffect(new StatusEffect("Sunder Armor", "Defense reduced by 25% for 2 turns", StatusIcons.StatusEffectIcon_AdrianPowerAttackSunderArmor, 2)
					{
						ActualPhysicalDefenseMultiplier = 0.75f,
						ActualMagicalDefenseMultiplier = 0.75f,
						StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
					});
				}
				else if (base.SpecializationClass == CharacterSpecializationClass.Berserker && base.HasRightAugmentation)
				{
					// Guard Down is applied to the caster once per target, with
					// SkipTickingThisTurn set.
					base.Caster.ApplyStatusEffect(new StatusEffect("Guard Down", "Defense reduced by 20% for 1 turn", StatusIcons.StatusEffectIcon_AdrianPowerAttackGuardDown, 1)
					{
						ActualPhysicalDefenseMultiplier = 0.8f,
						ActualMagicalDefenseMultiplier = 0.8f,
						StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
						SkipTickingThisTurn = true
					});
				}
				// Paladin bonuses scale with the damage dealt, truncated to an int: 120 damage
				// heals 30 HP (left) or restores 12 MP (right).
				if (base.SpecializationClass == CharacterSpecializationClass.Paladin)
				{
					if (base.HasLeftAugmentation)
					{
						base.Caster.Heal((int)((float)damage * 0.25f));
					}
					else if (base.HasRightAugmentation)
					{
						base.Caster.RestoreMp((int)((float)damage * 0.1f));
					}
				}
			}
			base.HandlePerTargetPayloadFrame();
		}
	}

	/// <summary>
	/// Puts a charge-based Reflect effect on the caster whose reflection side effect and expiry
	/// reward depend on class and augmentation.
	/// </summary>
	public class ReflectSkill : BattleSkill
	{
		public ReflectSkill(Battler owner, CharacterSkill skill)
			: base(owner, skill, skill.SpecializationClass == CharacterSpecializationClass.Berserker ? 528 : 0)
		{
		}

		protected override void HandlePerTargetPayloadFrame()
		{
			// An existing Reflect is removed first, so recasting resets the charges rather than
			// adding a second Reflect.
			StatusEffect statusEffect = base.Caster.StatusEffects.FirstOrDefault((StatusEffect x) => x.Name == "Reflect");
			if (statusEffect != null)
			{
				base.Caster.RemoveStatusEffect(statusEffect, true, true);
			}
			// Callback run on each reflection: Berserker left hits the battler passed in with
			// 30-potency physical damage from Adrian and dazes it if it survives; Paladin left
			// gives Adrian a stackable 15% defense buff for 4 turns; every other case passes null,
			// so nothing extra happens.
			Action<Battler> actionToPerformOnReflection = (base.SpecializationClass == CharacterSpecializationClass.Berserker && base.HasLeftAugmentation) ? new Action<Battler>(delegate(Battler caster)
			{
				caster.Damage(DamageCalculator.CalculateDamage(base.Caster, caster, DamageType.Physical, 30), false, false, true);
				if (!caster.IsDead)
				{
					caster.Daze();
				}
			}) : ((base.SpecializationClass != CharacterSpecializationClass.Paladin || !base.HasLeftAugmentation) ? null : new Action<Battler>(delegate
			{
				base.Caster.ApplyStatusEffect(new StatusEffect("Divergence", "Defense increased by 15%", StatusIcons.StatusEffectIcon_AdrianReflectDefenseUp, 4)
				{
					ActualPhysicalDefenseMultiplier = 1.15f,
					ActualMagicalDefenseMultiplier = 1.15f,
					IsBeneficial = true,
					IsStackable = true,
					StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
				});
			}));
			// Duration 999 with ExpireWhenNoReflectChargesLeft means charges end the effect: 2 for
			// Berserker right, otherwise 1. Paladin right rolls the expiry reward once at cast
			// time; Unity's integer Random.Range excludes its upper bound, so it gives 200–249 HP
			// and 30–49 MP.
			base.Caster.ApplyStatusEffect(new StatusEffect("Reflect", "Spells on this target will be reflected", StatusIcons.StatusEffectIcon_AdrianReflect, 999)
			{
				ReflectSpellCharges = ((base.SpecializationClass == CharacterSpecializationClass.Berserker && base.HasRightAugmentation) ? 2 : 1),
				ExpireWhenNoReflectChargesLeft = true,
				ReflectSpells = true,
				ActionToPerformOnReflection = actionToPerformOnReflection,
				DontReflectSpellsAtCaster = (base.SpecializationClass == CharacterSpecializationClass.Paladin && (base.HasLeftAugmentation || base.HasRightAugmentation)),
				OnExpireInstantHpAmount = ((base.SpecializationClass == CharacterSpecializationClass.Paladin && base.HasRightAugmentation) ? UnityEngine.Random.Range(200, 250) : 0),
				OnExpireInstantMpAmount = ((base.SpecializationClass == CharacterSpecializationClass.Paladin && base.HasRightAugmentation) ? UnityEngine.Random.Range(30, 50) : 0),
				IsBeneficial = true
			});
			base.HandlePerTargetPayloadFrame();
		}
	}
}
