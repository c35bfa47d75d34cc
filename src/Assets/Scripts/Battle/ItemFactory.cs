/*
 * Turns a battle item into a usable skill and supplies the targeting scope for a set of item ids.
 * GetScope maps a few ids to fixed scopes and falls back to a single ally for the rest.
 * GetItemSkill reads the player's relic flag once, picks an effect delegate by item id, and wraps
 * it with the item's animation data in an ItemSkill. The delegates capture the caster and the
 * potency multiplier, and do their healing, damage or status work only when later called with a
 * target list. The one exception changes ultimate charge while the skill is being built.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Models;
using UnityEngine;

namespace Assets.Scripts.Battle {
    public static class ItemFactory {
        /// <summary>
        /// Scope comes from id checks in order, so an id listed in more than one branch would take
        /// the first match. Every id not named here, including unknown ids, falls through to
        /// SingleAlly; for example 1215 and 1223 get SingleAlly.
        /// </summary>
        public static SkillScope GetScope(int itemId) {
            // NOTE: Since skill scope is not stored in the item, we manually map the item scope here
            if (itemId == 1214 || itemId == 1225) { // Phoenix/Ultimis
                return SkillScope.SingleDeadAlly;
            } else if (itemId == 1269) { // Poison Bomb
                return SkillScope.AllEnemies;
            } else if (itemId == 1268 || itemId == 1218) { // Lightning/Weakness Potion
                return SkillScope.SingleEnemy;
            } else if (itemId == 1216 || itemId == 1219) { // Lucky potion (and corresponding ult boost)
                return SkillScope.Self;
            } else {
                return SkillScope.SingleAlly;
            }
        }

        /// <summary>
        /// The switch sets at most one effect delegate; ids without a case leave it null, and the
        /// ItemSkill is built with a null effect. Most effects scale a base amount by the potency
        /// multiplier and truncate it to int before applying it to each target.
        /// </summary>
        public static ItemSkill GetItemSkill(Battler caster, EquippableItem item, int castingAnimationId) {
            // Read once per call and captured by every lambda below, so all effects of one skill
            // use the same value. Example: a base of 125 becomes (int)(125 * 1.25) = 156 with the
            // locket, or 125 without it.
            var potencyMultiplier = MainData.PlayerData.HasRelicLocket ? 1.25f : 1f;

            // Note: Items can have no passive/use effect if they need to use BattleScene:Instance:
            // eg, ItemId 1219 Ultimission Potion
            System.Action<List<Battler>> itemEffect = null;
            switch (item.Id) {
                case 42: // Magic Water
                    itemEffect = (targets) => {
                        foreach (var target in targets) {
                            target.Heal((int)(125f * potencyMultiplier));
                        }
                    };
                    break;
                case 1245: // Tiny Elixir
                    itemEffect = (targets) => {
                        // Computed once outside the loop, so every target heals the same amount:
                        // 40, or 50 with the locket. The status description gets five times that
                        // figure, so "200" or "250".
                        var healAmount = (int)(40 * potencyMultiplier);
                        foreach (var target in targets) {
                            target.Heal(healAmount);
                            target.ApplyStatusEffect(new StatusEffect("Regen", "Restores {0} HP over 5 turns", StatusIcons.StatusEffectIcon_PotionRegen, 4, false, new[] { (healAmount * 5).ToString() }) { HealPerTurn = healAmount, IsBeneficial = true, IsStackable = true, StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn });
                        }
                    };
                    break;
                case 1269: // Poison Bomb
                    itemEffect = (targets) => {
                        foreach (var target in targets) {
                            // Damage per turn is the larger of a fixed floor and the calculated
                            // magic damage for this caster and target. With the locket the floor
                            // is (int)(20 * 1.25) = 25 and the base passed to the calculator is
                            // (int)(5 * 1.25) = 6. The value is fixed when the status is applied
                            // and stored as DamagePerTurn.
                            var damageAmount = Mathf.Max((int)(20f * potencyMultiplier), DamageCalculator.CalculateDamage(caster, target, DamageType.Magic, (int)(5f * potencyMultiplier)));
                            target.ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn for 3 turns", StatusIcons.StatusEffectIcon_PotionPoison, 3, false, null) { DamagePerTurn = damageAmount, IsStackable = true, StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn });
                        }
                    };
                    break;
                case 1268: // Lightning Bomb
                    itemEffect = (targets) => {
                        foreach (var target in targets) {
                            // Same floor-or-calculated pattern as the poison, applied as immediate
                            // damage. With the locket the floor is (int)93.75 = 93 and the
                            // calculator base is 25; without it they are 75 and 20.
                            target.Damage(Mathf.Max((int)(75f * potencyMultiplier), DamageCalculator.CalculateDamage(caster, target, DamageType.Magic, (int)(20f * potencyMultiplier))), false, false);
                        }
                    };
                    break;
                case 1210: // Mana Water
                    itemEffect = (targets) => {
                        // Gives 15 MP, or (int)18.75 = 18 with the locket. The MP is restored at
                        // once and again through the Refresh status, which is stored in MpPerTurn;
                        // the description shows twice the amount.
                        var mpAmount = (int)(15 * potencyMultiplier);
                        foreach (var target in targets) {
                            target.RestoreMp(mpAmount);
                            target.ApplyStatusEffect(new StatusEffect("Refresh", "Restores {0} MP over 2 turns", StatusIcons.StatusEffectIcon_PotionRefreshI, 1, false, new[] { (mpAmount * 2).ToString() }) {
                                MpPerTurn = mpAmount,
                                IsBeneficial = true,
                                PersistsBeyondDeath = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                            });
                        }
                    };
                    break;
                case 1211: // Small Attack Potion
                    itemEffect = (targets) => {
                        // Kept as a float fraction rather than an int. It becomes both damage
                        // multipliers (1.15, or 1.1875 with the locket), and times 100 it gives
                        // the percentage shown in the description.
                        var attackAmount = 0.15f * potencyMultiplier;
                        foreach (var target in targets) {
                            target.ApplyStatusEffect(new StatusEffect("Damage Up", "Damage increased by {0}% for 5 turns", StatusIcons.StatusEffectIcon_PotionDamageI, 5, false, new[] { (attackAmount*100f).ToString() }) {
                                ActualPhysicalDamageMultiplier = 1f + attackAmount,
                                ActualMagicalDamageMultiplier = 1f + attackAmount,
                                IsBeneficial = true,
                                PersistsBeyondDeath = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                            });
                        }
                    };
                    break;
                case 1212: // Small Magic Potion
                    itemEffect = (targets) => {
                        var magicAmount = 0.25f * potencyMultiplier;
                        foreach (var target in targets) {
                            // Computed before the status is applied, so it reads Wisdom as it was
                            // before this buff was added. Example: Wisdom 40 gives ceil(40 * 0.25
                            // * 0.5) = 5; with the locket, ceil(40 * 0.3125 * 0.5) = ceil(6.25) =
                            // 7.
                            var gainedMp = Mathf.CeilToInt(target.BattlerStats.Wisdom * magicAmount * 0.5f);
                            target.ApplyStatusEffect(new StatusEffect("Wisdom Up", "Wisdom increased by {0}% for 5 turns", StatusIcons.StatusEffectIcon_PotionWisdomI, 5, false, new[] { (magicAmount*100f).ToString() }) {
                                ActualWisdomMultiplier = 1f + magicAmount,
                                IsBeneficial = true,
                                PersistsBeyondDeath = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                            });
                            // The bonus MP is added straight onto BattlerStats.Mp, not through
                            // RestoreMp.
                            target.BattlerStats.Mp += gainedMp;
                        }
                    };
                    break;
                case 1213: // Small Defense Potion
                    itemEffect = (targets) => {
                        // Raises both defense multipliers to 1.25, or 1.3125 with the locket.
                        var defenseAmount = 0.25f * potencyMultiplier;
                        foreach (var target in targets) {
                            target.ApplyStatusEffect(new StatusEffect("Defense Up", "Defense increased by {0}% for 5 turns", StatusIcons.StatusEffectIcon_PotionDefenseI, 5, false, new[] { (defenseAmount*100f).ToString() }) {
                                ActualPhysicalDefenseMultiplier = 1f + defenseAmount,
                                ActualMagicalDefenseMultiplier = 1f + defenseAmount,
                                IsBeneficial = true,
                                PersistsBeyondDeath = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                            });
                        }
                    };
                    break;
                case 1214: // Phoenix Downlift
                    itemEffect = (targets) => {
                        var healPercentage = 0.25f * potencyMultiplier;
                        foreach (var target in targets) {
                            // Scales with the target's own MaxHp, not a fixed amount. Example:
                            // MaxHp 200 heals 50, or (int)62.5 = 62 with the locket. GetScope
                            // gives this id SingleDeadAlly.
                            var healAmount = (int)(target.BattlerStats.MaxHp * healPercentage);
                            target.Heal(healAmount, false, true);
                        }
                    };
                    break;
                case 1215: // Small Lucky Potion
                    itemEffect = (targets) => {
                        // Multiplies the critical hit rate by 1.25, or by 1.3125 with the locket.
                        var critRateBoost = 0.25f * potencyMultiplier;
                        foreach (var target in targets) {
                            target.ApplyStatusEffect(new StatusEffect("Critical Up", "Critical rate increased by {0}% for 5 turns", StatusIcons.StatusEffectIcon_PotionCritRate, 5, false, new[] { (critRateBoost*100f).ToString() }) {
                                ActualCriticalHitRateMultiplier = 1f + critRateBoost,
                                IsBeneficial = true,
                                PersistsBeyondDeath = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                            });
                        }
                    };
                    break;
                case 1216: // Lucky Potion
                    itemEffect = (targets) => {
                        // Stored as a raw fraction in DropRateBoost, 0.5 or 0.625, rather than as
                        // a multiplier. The duration argument of 999 is much larger than the 5 the
                        // other buffs pass.
                        var dropRateBoost = 0.50f * potencyMultiplier;
                        foreach (var target in targets) {
                            target.ApplyStatusEffect(new StatusEffect("Lucky", "Enemy drop rates increased {0}%", StatusIcons.StatusEffectIcon_PotionLuck, 999, false, new[] { (dropRateBoost*100f).ToString() }) {
                                DropRateBoost = dropRateBoost,
                                IsBeneficial = true,
                                PersistsBeyondDeath = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                            });
                        }
                    };
                    break;
                case 1217: // Hero Elixir
                    itemEffect = (targets) => {
                        foreach (var target in targets) {
                            // Heals a flat 200, or 250 with the locket.
                            target.Heal((int)(200f * potencyMultiplier));
                        }
                    };
                    break;
                case 1218: // Weakness Potion
                    itemEffect = (targets) => {
                        // Here the locket makes the debuff stronger: the multiplier falls from
                        // 0.75 to 1 - 0.3125 = 0.6875. The description turns it back into a
                        // reduction percentage, 100 - 68.75 = 31.25. IsBeneficial is not set for
                        // this status.
                        var defenseMultiplier = 1f - 0.25f * potencyMultiplier;
                        foreach (var target in targets) {
                            target.ApplyStatusEffect(new StatusEffect("Defense Down", "Defense reduced by {0}% for 5 turns", StatusIcons.StatusEffectIcon_PotionDefenseDown, 5, false, new[] { (100f-defenseMultiplier*100f).ToString() }) {
                                ActualPhysicalDefenseMultiplier = defenseMultiplier,
                                ActualMagicalDefenseMultiplier = defenseMultiplier,
                                PersistsBeyondDeath = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                            });
                        }
                    };
                    break;
                case 1219: // Ultimission Potion
                    // Runs as soon as the skill is built, not when it hits targets, and no effect
                    // delegate is assigned for this id. Adds 25 charge, or (int)31.25 = 31 with
                    // the locket.
                    BattleScene.Instance.UltManager.IncreaseCharge((int)(25 * potencyMultiplier));
                    break;
                case 1220: // Big Attack Potion
                    itemEffect = (targets) => {
                        // Same as the small attack potion but with a 0.25 base: multiplier 1.25,
                        // or 1.3125 with the locket.
                        var attackAmount = 0.25f * potencyMultiplier;
                        foreach (var target in targets) {
                            target.ApplyStatusEffect(new StatusEffect("Damage Up", "Damage increased by {0}% for 5 turns", StatusIcons.StatusEffectIcon_PotionDamageII, 5, false, new[] { (attackAmount*100f).ToString() }) {
                                ActualPhysicalDamageMultiplier = 1f + attackAmount,
                                ActualMagicalDamageMultiplier = 1f + attackAmount,
                                IsBeneficial = true,
                                PersistsBeyondDeath = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                            });
                        }
                    };
                    break;
                case 1221: // Big Defense Potion
                    itemEffect = (targets) => {
                        // Sets defense multipliers of 1.4, or 1.5 with the locket.
                        var defenseAmount = 0.40f * potencyMultiplier;
                        foreach (var target in targets) {
                            target.ApplyStatusEffect(new StatusEffect("Defense Up", "Defense increased by {0}% for 5 turns", StatusIcons.StatusEffectIcon_PotionDefenseII, 5, false, new[] { (defenseAmount*100f).ToString() }) {
                                ActualPhysicalDefenseMultiplier = 1f + defenseAmount,
                                ActualMagicalDefenseMultiplier = 1f + defenseAmount,
                                IsBeneficial = true,
                                PersistsBeyondDeath = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                            });
                        }
                    };
                    break;
                case 1222: // Big Magic Potion
                    itemEffect = (targets) => {
                        var magicAmount = 0.40f * potencyMultiplier;
                        foreach (var target in targets) {
                            // Uses the same steps as the small magic potion with a 0.40 base.
                            // Example: Wisdom 40 gives ceil(8) = 8 MP, or ceil(40 * 0.5 * 0.5) =
                            // 10 with the locket.
                            var gainedMp = Mathf.CeilToInt(target.BattlerStats.Wisdom * magicAmount * 0.5f);
                            target.ApplyStatusEffect(new StatusEffect("Wisdom Up", "Wisdom increased by {0}% for 5 turns", StatusIcons.StatusEffectIcon_PotionWisdomII, 5, false, new[] { (magicAmount*100f).ToString() }) {
                                ActualWisdomMultiplier = 1f + magicAmount,
                                IsBeneficial = true,
                                PersistsBeyondDeath = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                            });
                            target.BattlerStats.Mp += gainedMp;
                        }
                    };
                    break;
                case 1223: // Freedom Potion
                    itemEffect = (targets) => {
                        foreach (var target in targets) {
                            // Heals by the target's full MaxHp, and the potency multiplier does
                            // not apply.
                            target.Heal(target.BattlerStats.MaxHp);
                        }
                    };
                    break;
                case 1224: // Big Refresh
                    itemEffect = (targets) => {
                        // Gives 30 MP at once plus 30 per turn through Refresh, or (int)37.5 = 37
                        // with the locket.
                        var mpAmount = (int)(30 * potencyMultiplier);
                        foreach (var target in targets) {
                            target.RestoreMp(mpAmount);
                            target.ApplyStatusEffect(new StatusEffect("Refresh ", "Restores {0} MP over 2 turns", StatusIcons.StatusEffectIcon_PotionRefreshII, 1, false, new[] { (mpAmount * 2).ToString() }) {
                                MpPerTurn = mpAmount,
                                IsBeneficial = true,
                                PersistsBeyondDeath = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                            });
                        }
                    };
                    break;
                case 1225: // Ultimis Potion
                    itemEffect = (targets) => {
                        // Works like the 1214 case with three times the fraction: 0.75, or 0.9375
                        // with the locket. Example: MaxHp 200 heals 150, or (int)187.5 = 187.
                        var healPercentage = 0.75f * potencyMultiplier;
                        foreach (var target in targets) {
                            var healAmount = (int)(target.BattlerStats.MaxHp * healPercentage);
                            target.Heal(healAmount, false, true);
                        }
                    };
                    break;
            }

            // Every item skill is built with the Magic damage type whatever the item does. The
            // effect passed here may be null, either for an unlisted id or for 1219, whose work
            // was already done above.
            return new ItemSkill(caster, item.Name, item.BattleAnimationIsScreenScope, item.BattleAnimationId, item.BattleAnimationPayloadFrame, DamageType.Magic, itemEffect, castingAnimationId: castingAnimationId);
        }
    }
}
