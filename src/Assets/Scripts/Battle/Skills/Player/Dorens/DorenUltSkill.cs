/*
 * Doren's ultimate song, whose effect depends on SpecializationClass and which augmentation is
 * set. An Occultist with the right augmentation only puts a heavy magic damage-over-time on all
 * valid enemies and then returns. An Occultist with the left augmentation first lowers every valid
 * enemy's power, then continues to the party effects. All paths that continue cleanse
 * non-persistent harmful effects from each valid player, heal them, and apply a song buff. The
 * song's name, power, defense and ult-bar fill vary with class and augmentation.
 */
using Assets.Scripts.Battle.AI;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Doren
{
    public class DorenUltSkill : BattleSkill
    {
        public DorenUltSkill(Battler owner, CharacterSkill skill)
            : base(owner, skill, 0, 0, 0)
        {
        }
        protected override void HandlePerTargetPayloadFrame()
        {
            // Unlike the enemy skills, the base hook runs first here, before any effect is
            // applied.
            base.HandlePerTargetPayloadFrame();
            int statusDuration = 2;

            // Chosen before any branch runs: a Healer with the left augmentation gets
            // Enlightenment, a Healer with the right gets Aether Song, and any other case gets
            // Bard Song. Left is checked first if both are set.
            string songName = SpecializationClass == CharacterSpecializationClass.Healer && HasLeftAugmentation ? "Enlightenment" :
                SpecializationClass == CharacterSpecializationClass.Healer && HasRightAugmentation ? "Aether Song" : "Bard Song";
            if (SpecializationClass == CharacterSpecializationClass.Occultist && HasRightAugmentation)
            {
                foreach (Battler enemy in BattleScene.Instance.ValidEnemies)
                {
                    // Tick damage is a magic calculation at potency 35, computed against each
                    // enemy when the effect is applied.
                    enemy.ApplyStatusEffect(new StatusEffect("Hysteria", "Deals heavy damage each turn", StatusIcons.StatusEffectIcon_DorenUltSongDebuff, statusDuration, false)
                    {   DamagePerTurn = DamageCalculator.CalculateDamage(Caster, enemy, DamageType.Magic, 35, false, true, true), 
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    }, true);
                }
                // Returning here means this path gives the party no cleanse, no heal and no song.
                return;
            }
            else if (SpecializationClass == CharacterSpecializationClass.Occultist && HasLeftAugmentation)
            {
                foreach (Battler enemy in BattleScene.Instance.ValidEnemies)
                {
                    enemy.ApplyStatusEffect(new StatusEffect("Siphoning", "PWR is reduced", StatusIcons.StatusEffectIcon_DorenUltSongDebuff, statusDuration, false)
                    {
                        ActualPowerMultiplier = 0.9f,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    }, true);
                }
            }

            string statusDescription = SpecializationClass == CharacterSpecializationClass.Healer && HasLeftAugmentation ? "Increased stats and restores HP each turn" : "Restores HP each turn";
            int healAmount = 15;
            int healPerTurn = 5;
            // Example: an Occultist with the left augmentation facing 3 valid enemies gets 1 + 3 ×
            // 0.05 = 1.15. A Healer with the left augmentation gets 1.1 regardless of enemy count,
            // and any other case gets 1.
            float powerMultiplier = 1 + BattleScene.Instance.ValidEnemies.Count * (SpecializationClass == CharacterSpecializationClass.Occultist && HasLeftAugmentation ? 0.05f : 0) + 
                (SpecializationClass == CharacterSpecializationClass.Healer && HasLeftAugmentation ? 0.1f : 0);
            float defenseMultiplier = 1 + (SpecializationClass == CharacterSpecializationClass.Healer && HasLeftAugmentation ? 0.1f : 0);
            int ultBarFillPerTurn = SpecializationClass == CharacterSpecializationClass.Healer && HasRightAugmentation ? 5 : 0;
            foreach (Battler player in BattleScene.Instance.ValidPlayers)
            {
                List<StatusEffect> statusesToRemove = new List<StatusEffect>(); //copies because you can't modify the collection while iterating it
                for (int i = 0; i < player.StatusEffects.Count; i++) //remove the negative status effects
                {
                    StatusEffect statusEffect = player.StatusEffects[i];

                    if (!statusEffect.PersistsBeyondBattle && !statusEffect.IsBeneficial)
                    {
                        statusesToRemove.Add(statusEffect);
                    }
                }
                for (int i = 0; i < statusesToRemove.Count; i++)
                {
                    player.RemoveStatusEffect(statusesToRemove[i], false, false);
                }

                // The heal follows the cleanse, with amounts from CalculateHeal at base 15 now and
                // base 5 per turn.
                player.Heal(DamageCalculator.CalculateHeal(Caster, player, healAmount), false, false);
                // Only the caster gets the ult-bar fill, which is 5 for a Healer with the right
                // augmentation and 0 otherwise. The caster's own copy also skips ticking this
                // turn, and the effect expires at both turn boundaries.
                player.ApplyStatusEffect(new StatusEffect(songName, statusDescription, StatusIcons.StatusEffectIcon_DorenUltSongBuff, statusDuration, false)
                {   HealPerTurn = DamageCalculator.CalculateHeal(Caster, player, healPerTurn),
                    ActualPowerMultiplier = powerMultiplier,
                    ActualPhysicalDefenseMultiplier = defenseMultiplier, ActualMagicalDefenseMultiplier = defenseMultiplier,
                    UltBarFillPerTurn = player == Caster ? ultBarFillPerTurn : 0,
                    IsBeneficial = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.Both,
                    SkipTickingThisTurn = player == Caster,
                }, true);
            }
        }
    }
}
