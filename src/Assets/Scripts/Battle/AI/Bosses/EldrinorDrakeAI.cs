/*
 * Runs a drake boss on a four-step skill cycle chosen by the owner's Id. All three cycles share
 * Rake, Buffet and Divebomb and differ in one elemental skill: Venom for id 0x124, Shock for 0x125
 * and Blizzard otherwise, each wrapped as a Charge Up channel skill. FindAndUseSkill takes the
 * current entry, builds targets from its scope, uses it and advances the index, wrapping to 0, so
 * every cycle ends on Divebomb. The private payload methods apply damage, poison or chill to
 * whatever targets the skill reaches.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;
using UnityEngine;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class EldrinorDrakeAI : BossAI
    {
        private const int RakePotency = 5;

        private const int IcePotency = 6;

        private const int PoisonPotency = 3;

        private const int LightningPotency = 9;

        private const int BuffetPotency = 4;

        private const int DivebombPotency = 6;

        private CustomSkill _rake;

        private CustomSkill _buffet;

        private CustomSkill _poison;

        private CustomSkill _lightning;

        private CustomSkill _ice;

        private CustomSkill _divebomb;

        private int _patternIndex;

        private CustomSkill[] _pattern;

        public EldrinorDrakeAI(EnemyBattler owner)
            : base(owner)
        {
            _rake = new CustomSkill(Owner, "Rake", false, 653, 3, SkillScope.SingleEnemy, DamageType.Physical, Rake, true);
            _buffet = new CustomSkill(Owner, "Buffet", false, 658, 3, SkillScope.AllEnemies, DamageType.Physical, Buffet, true);
            // Divebomb differs from Rake and Buffet in its boolean argument and in a payload frame
            // of 40 instead of 3.
            _divebomb = new CustomSkill(Owner, "Divebomb", true, 657, 40, SkillScope.AllEnemies, DamageType.Physical, Divebomb, true);
            _poison = new CustomChannelSkill(Owner, "Charge Up", 1, 0, 0, new Skill
            {
                Name = "Venom",
                MainAnimationId = 654,
                MainAnimationPayloadFrame = 12,
                Scope = SkillScope.AllEnemies
            }, null, Poison, true, true);
            // The callback's position differs between the channel skills. Shock and Blizzard pass
            // their payload before the null, while Venom passes Poison after it.
            _lightning = new CustomChannelSkill(Owner, "Charge Up", 1, 0, 0, new Skill
            {
                Name = "Shock",
                MainAnimationId = 655,
                MainAnimationPayloadFrame = 34,
                Scope = SkillScope.AllEnemies
            }, Lightning, null, true, true);
            _ice = new CustomChannelSkill(Owner, "Charge Up", 1, 0, 0, new Skill
            {
                Name = "Blizzard",
                MainAnimationId = 656,
                MainAnimationPayloadFrame = 34,
                Scope = SkillScope.AllEnemies
            }, Ice, null, true, true);
            // Every branch has 4 entries, so the wrap in FindAndUseSkill happens right after each
            // Divebomb.
            if (Owner.Id == 0x124)
            {
                _pattern = new CustomSkill[4]
                {
                    _buffet,
                    _rake,
                    _poison,
                    _divebomb
                };
            }
            else if (Owner.Id == 0x125)
            {
                _pattern = new CustomSkill[4]
                {
                    _lightning,
                    _rake,
                    _buffet,
                    _divebomb
                };
            }
            else
            {
                _pattern = new CustomSkill[4]
                {
                    _rake,
                    _ice,
                    _buffet,
                    _divebomb
                };
            }
        }

        private void Rake(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                item.Damage(DamageCalculator.CalculateDamage(Owner, item, DamageType.Physical, 5, true, false, false), false, false, true, false, false);
            }
        }

        private void Buffet(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                item.Damage(DamageCalculator.CalculateDamage(Owner, item, DamageType.Physical, 4, true, false, false), false, false, true, false, false);
            }
        }

        private void Divebomb(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                item.Damage(DamageCalculator.CalculateDamage(Owner, item, DamageType.Physical, 6, true, false, false), false, false, true, false, false);
            }
        }

        private void Poison(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                // The poison is stackable, so each Venom adds another instance. Its per-turn
                // damage is fixed at application from potency 3.
                item.ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_Poison, 2, false, null)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Owner, item, DamageType.Physical, 3, true, true, true),
                    IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                }, true);
            }
        }

        private void Lightning(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                // Shock deals potency 9 to each target, the highest direct potency among the
                // drake's skills, and applies no status.
                item.Damage(DamageCalculator.CalculateDamage(Owner, item, DamageType.Physical, 9, true, false, false), false, false, true, false, false);
            }
        }

        private void Ice(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                item.Damage(DamageCalculator.CalculateDamage(Owner, item, DamageType.Physical, 6, true, false, false), false, false, true, false, false);
                // The chill goes only to targets that survive the damage.
                if (!item.IsDead)
                {
                    // Any existing Chilled is removed first, so a second Blizzard replaces the
                    // effect instead of adding another copy, and a target holds at most one
                    // Chilled from this path.
                    StatusEffect statusEffect = item.StatusEffects.FirstOrDefault(((StatusEffect x) => x.Name == "Chilled"));
                    if (statusEffect != null)
                    {
                        item.RemoveStatusEffect(statusEffect, true, true);
                    }
                    // Setting both multipliers to 0.9 scales a value of 100 down to 90.
                    item.ApplyStatusEffect(new StatusEffect("Chilled", "Damage is reduced", StatusIcons.StatusEffectIcon_SeriIceMarkDamageDown, 2, false, null)
                    {
                        ActualPhysicalDamageMultiplier = 0.9f,
                        ActualMagicalDamageMultiplier = 0.9f,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    }, true);
                }
            }
        }

        protected override void FindAndUseSkill()
        {
            // The index is always in range here, because the wrap below resets it to 0 when it
            // reaches 4.
            CustomSkill customSkill = _pattern[_patternIndex];
            Battler[] array;
            if (customSkill.Scope == SkillScope.SingleEnemy)
            {
                array = new Battler[1]
                {
                    GetSingleTarget()
                };
            }
            else if (customSkill.Scope == SkillScope.AllEnemies)
            {
                // AllEnemies resolves to the valid players, AllAllies to the valid enemies on the
                // boss's side, and any other scope to the owner alone.
                array = base.Battle.ValidPlayers.ToArray();
            }
            else if (customSkill.Scope == SkillScope.AllAllies)
            {
                array = base.Battle.ValidEnemies.ToArray();
            }
            else
            {
                array = new EnemyBattler[1]
                {
                    Owner
                };
            }
            // For id 0x125 the order is Shock, Rake, Buffet, Divebomb, then back to Shock.
            Owner.UseSkill(base.Battle, customSkill, array, customSkill != Owner.AttackSkill);
            _patternIndex++;
            if (_patternIndex >= _pattern.Length)
            {
                _patternIndex = 0;
            }
        }
    }
}
