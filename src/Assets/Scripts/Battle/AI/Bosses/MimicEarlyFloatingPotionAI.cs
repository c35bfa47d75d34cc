/*
 * Runs a support enemy that acts once (LimitedTurns = 1) on behalf of the enemy with Id 900. Its
 * Aura strips that enemy's Regen and puts a 50% healing-down effect on every player. When it dies,
 * the debuff is removed from all battlers and enemy 900 gets a fresh Regen that heals 400 per
 * turn.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.AI.Bosses
{
	public class MimicEarlyFloatingPotionAI : BossAI
	{
		CustomSkill _skill;

		/// <summary>
		/// Removal in OnDie matches on this text, so it must stay equal to the description written
		/// by Aura.
		/// </summary>
		const string DebuffDescription = "Healing reduced by 50%";

		public MimicEarlyFloatingPotionAI(EnemyBattler owner) : base(owner)
		{
			_skill = new CustomSkill(owner, new Skill
			{
				Name = "Aura",
				MainAnimationId = 622,
				CanBeReflected = false
			}) {MainPayloadAction = Aura};

			MainData.PlayerData.AddScoutedEnemy(Owner.Id);

			Owner.LimitedTurns = 1;
		}

		void Aura(List<Battler> targets)
		{
			var mimic = Battle.Enemies.FirstOrDefault(x => x.Id == 900);
			if (mimic != null)
			{
				// Only the first effect named "Regen" is removed.
				var regen = mimic.StatusEffects.FirstOrDefault(x => x.Name == "Regen");
				if (regen != null)
				{
					mimic.RemoveStatusEffect(regen);
				}
			}

			foreach (var target in targets)
			{
				target.ApplyStatusEffect(new StatusEffect("Healing Down", "Healing reduced by 50%", StatusIcons.StatusEffectIcon_MimicFloatingPotionHealingDownAura, 999, false, null)
				{
					IncomingHealMultiplier = 0.5f,
					PersistsBeyondDeath = true
				});
			}
		}
		
		public override void OnDie()
		{
			// Scans Battle.Players and Battle.Enemies rather than only valid battlers, so holders
			// of the PersistsBeyondDeath debuff are reached too.
			var battlers = new List<Battler>();
			battlers.AddRange(Battle.Players);
			battlers.AddRange(Battle.Enemies);

			foreach (var battler in battlers)
			{
				// Only the first matching effect on each battler is removed.
				StatusEffect toRemove = null;
				foreach (var effect in battler.StatusEffects)
				{
					if (effect.Description == DebuffDescription)
					{
						toRemove = effect;
						break;
					}
				}

				if (toRemove != null)
				{
					battler.RemoveStatusEffect(toRemove, true);
				}
			}

			var mimic = Battle.Enemies.FirstOrDefault(x => x.Id == 900);
			if (mimic != null)
			{
				var regen = mimic.StatusEffects.FirstOrDefault(x => x.Name == "Regen");
				// Any existing Regen is removed before the new one is applied, so enemy 900 ends
				// up with a single Regen.
				if (regen != null)
				{
					mimic.RemoveStatusEffect(regen, true);
				}
				mimic.ApplyStatusEffect(new StatusEffect("Regen", "Restores HP every turn", StatusIcons.StatusEffectIcon_MimicRegen, 999, false, null)
				{
					HealPerTurn = 400,
					IsBeneficial = true
				});
			}


			base.OnDie();
		}

		protected override void FindAndUseSkill()
		{
			// Aura targets all of Battle.Players, not just valid ones.
			var players = new List<Battler>();
			players.AddRange(Battle.Players);

			Owner.UseSkill(Battle, _skill, players.ToArray(), true);
		}
	}
}
