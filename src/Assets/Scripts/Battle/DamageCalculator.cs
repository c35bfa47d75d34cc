using System;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Game;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Battle
{
    public class DamageCalculator
    {
        /// <summary>
        /// Same as the full overload, without the crit, block and dodge flags. A damage-over-time
        /// tick can never crit, be blocked or be dodged.
        /// </summary>
        public static int CalculateDamage(Battler source, Battler target, DamageType damageType, int potency, bool cannotCrit = false, bool cannotBeBlocked = false, bool cannotBeDodged = false, bool isDotEffect = false)
        {
            bool isCrit;
            bool isBlocked;
            bool isDodged;

            return CalculateDamage(source, target, damageType, potency, out isCrit, out isBlocked, out isDodged, cannotCrit: cannotCrit || isDotEffect, cannotBeBlocked: cannotBeBlocked || isDotEffect, cannotBeDodged: cannotBeDodged || isDotEffect);
        }

        /// <summary>
        /// Order: dodge, stat ratio, potency, random roll, difficulty, bonuses, floor, fixed-amount
        /// override, incoming multiplier, minimum of 1, crit, block. A dodge returns 0; the minimum
        /// of 1 is applied before crit and block, so those can still move the result.
        /// </summary>
        public static int CalculateDamage(Battler source, Battler target, DamageType damageType, int potency, out bool isCrit, out bool isBlocked, out bool isDodged, bool ignoreDefense = false, bool cannotCrit = false, bool cannotBeBlocked = false, bool cannotBeDodged = false, bool canBeAmplified = true, bool guaranteeCrit = false, int? specificDamageAmount = null)
        {
            isCrit = false;
            isBlocked = false;
            isDodged = false;

            // Magic damage can only be blocked when the target is a Paladin player.
            if (damageType == DamageType.Magic)
            {
                if (!(target is PlayerBattler) || ((PlayerBattler)target).Actor.SpecializationClass != Data.CharacterSpecializationClass.Paladin)
                {
                    cannotBeBlocked = true;
                }
            }

            // Enemies never dodge or block.
            if (target is EnemyBattler)
            {
                cannotBeDodged = true;
                cannotBeBlocked = true;
            }

            // start with a dodge check, since that's pretty easily decided
            if (!cannotBeDodged && Random.Range(0, 100) < target.BattlerStats.DodgeRate)
            {
                isDodged = true;
                return 0;
            }

            // Stats are cast to int, so fractional parts are dropped. Any type other than Physical
            // or Magic uses the higher offense and the lower defense.
            float offense = (
                damageType == DamageType.Magic ? (int)source.BattlerStats.MagicalDamage :
                damageType == DamageType.Physical ? (int)source.BattlerStats.PhysicalDamage :
                Mathf.Max((int)source.BattlerStats.PhysicalDamage, (int)source.BattlerStats.MagicalDamage)
            );

            float defense = (
                damageType == DamageType.Magic ? (int)target.BattlerStats.MagicalDefense :
                damageType == DamageType.Physical ? (int)target.BattlerStats.PhysicalDefense :
                Mathf.Min((int)target.BattlerStats.PhysicalDefense, (int)target.BattlerStats.MagicalDefense)
            );

            // Equal offense and defense always give 0.5. Example: offense 50, defense 20 gives
            // (50+30)/2/(20+30) = 0.8. Offense 10, defense 100 gives 40/2/130 ≈ 0.15.
            int statsOffset = 30;
            
            // Somewhere in the 0 to 1 range - the difference between the target's defense and source's damage determines
            // how much damage will be subtracted from the source's damage
            float defenseModifier = (Mathf.Clamp01((offense + statsOffset) / 2.0f / (defense + statsOffset)));

            // Against enemies, at most half of the offense gets through
            if (target is EnemyBattler)
            {
                defenseModifier = Math.Min(0.5f, defenseModifier);
            }

            // Apply the defense against the damage
            float baseDamage = offense * defenseModifier;

            // Scale the damage according to ability potency
            float potencyModifier = potency / 10.0f;
            // Potency 10 is 1x. Example: offense 50, modifier 0.8, potency 15 gives 40 * 1.5 = 60.
            float damage = baseDamage * potencyModifier;

            // Randomize
            var randomizerRoll = Random.Range(90, 110) / 100f;
            float gameDifficultyAdjustment = 1.0f;

            // Difficulty only softens enemy damage to players. Any other mode value keeps 1.0.
            if (source is EnemyBattler && target is PlayerBattler)
            {
                switch (MainData.PlayerData.DifficultyMode)
                {
                    case DifficultyMode.Expert:
                        gameDifficultyAdjustment = 1.0f;
                        break;
                    case DifficultyMode.Hard:
                        gameDifficultyAdjustment = 0.8f;
                        break;
                    case DifficultyMode.Normal:
                        gameDifficultyAdjustment = 0.7f;
                        break;
                    case DifficultyMode.Story:
                        gameDifficultyAdjustment = 0.7f;
                        break;
                }
            }
            
            damage *= randomizerRoll;
            damage *= gameDifficultyAdjustment;

            // The Archer bonus applies only against enemies whose Id was scouted.
            if (source is PlayerBattler && ((PlayerBattler)source).Actor.BaseClass == Data.CharacterBaseClass.Archer && MainData.PlayerData.ScoutedEnemies.Contains(target.Id))
            {
                damage *= 1.05f;
            }

            // The relic bonus is checked for every source, enemies included.
            if (MainData.PlayerData.HasRelicArrowhead)
            {
                damage *= 1.02f;
            }

            damage = Mathf.FloorToInt(damage);

            // A fixed amount replaces the computed damage and disables crits. The incoming
            // multiplier and blocking still apply.
            if (specificDamageAmount != null)
            {
                cannotCrit = true;
                damage = specificDamageAmount.Value;
            }

            // Factor in defensive damage modifiers
            damage *= target.BattlerStats.IncomingDamageMultiplier;

            // minimum of 1 damage
            if (damage <= 0)
            {
                damage = 1;
            }

            // note: crits must be checked after damage, because crit needs to know how much to multiply
            // the damage by, and it cannot be snuck into the definitions of any of the multiplied stats
            // (well, it could, but it would look silly compared to this)
            if (source is EnemyBattler)
            {
                cannotCrit = true;
            }

            // The target's boost adds to the source's rate. A total of 100 or more always crits.
            double critChance = source.BattlerStats.CriticalHitRate + target.BattlerStats.IncomingCriticalHitRateBoost;
            if (guaranteeCrit || (!cannotCrit && Random.Range(0, 100) < critChance))
            {
                double critMultiplier = source.BattlerStats.CriticalHitMultiplier / 100D;
                damage *= (float)critMultiplier;
                isCrit = true;
            }

            // note: blocking a critical hit will still result in it doing critical damage
            // the damage reduction comes after the damage increase
            // if that changes, it will require more thought into how these two should interact.
            if (!cannotBeBlocked)
            {
                // Defending adds 100, so a defending target always blocks when blocking is
                // allowed.
                double blockChance = target.BattlerStats.BlockRate + (target.IsDefending ? 100 : 0);
                if (Random.Range(0, 100) < blockChance)
                {
                    // Strength is capped at 100, so a block at most zeroes the damage. Example:
                    // strength 40 leaves 60%.
                    double blockMultiplier = 1D - (target.BattlerStats.BlockStrength > 100 ? 100 : target.BattlerStats.BlockStrength) / 100D;
                    damage *= (float)blockMultiplier;
                    isBlocked = true;
                }
            }

            // The cast truncates toward zero.
            return (int)damage;
        }

        /// <summary>
        /// Target-free preview with a fixed 0.3 modifier. It has no randomness, difficulty, crit or
        /// incoming multiplier. Example: offense 50, potency 20 gives 50 * 0.3 * 2 = 30.
        /// </summary>
        public static int CalculateEstimatedDamage(Battler source, DamageType damageType, int potency)
        {
            float offense = (
                damageType == DamageType.Magic ? (int)source.BattlerStats.MagicalDamage :
                damageType == DamageType.Physical ? (int)source.BattlerStats.PhysicalDamage :
                Mathf.Max((int)source.BattlerStats.PhysicalDamage, (int)source.BattlerStats.MagicalDamage)
            );

            float defense = 0.3f;

            float defenseModifier = defense;


            // Apply the defense against the damage
            float baseDamage = offense * defenseModifier;

            // Scale the damage according to ability potency
            float potencyModifier = potency / 10.0f;
            float damage = baseDamage * potencyModifier;

            if (MainData.PlayerData.HasRelicArrowhead)
            {
                damage *= 1.02f;
            }

            return (int)damage;
        }

        /// <summary>
        /// Preview heal: half the offense stat times potency/10. Example: MagicalDamage 40, potency
        /// 10 gives 20. It has no roll or target multiplier.
        /// </summary>
        public static int CalculateEstimatedHeal(Battler source, DamageType damageType, int potency, bool useHighestDamageStat)
        {
            var percentOfOffenseStat = ((useHighestDamageStat) ?
                Mathf.Max((int)source.BattlerStats.MagicalDamage, (int)source.BattlerStats.PhysicalDamage)
                : (int)source.BattlerStats.MagicalDamage) / (2f);

            percentOfOffenseStat *= (potency / 10f);

            // Zero or negative potency gives 0.
            if (percentOfOffenseStat <= 0)
            {
                return 0;
            }

            return (int)percentOfOffenseStat;
        }

        public static int CalculateHeal(Battler source, Battler target, int potency)
        {
            bool isCritical;
            return CalculateHeal(source, target, potency, out isCritical);
        }

        /// <summary>
        /// Same base as the estimate, plus the target's heal multiplier and a 0.90 to 1.09 roll. A
        /// crit uses only the source's rate.
        /// </summary>
        public static int CalculateHeal(Battler source, Battler target, int potency, out bool isCrit, bool cannotCrit = false, bool useHighestDamageStat = false)
        {
            isCrit = false;

            var percentOfOffenseStat = ((useHighestDamageStat) ?
                Mathf.Max((int)source.BattlerStats.MagicalDamage, (int)source.BattlerStats.PhysicalDamage)
                : (int)source.BattlerStats.MagicalDamage) / (2f);

            percentOfOffenseStat *= (potency / 10f);
            percentOfOffenseStat *= target.BattlerStats.IncomingHealMultiplier;
            percentOfOffenseStat *= Random.Range(90, 110) / 100f;

            if (percentOfOffenseStat <= 0)
            {
                return 0;
            }

            // note: crits must be checked after damage, because crit needs to know how much to multiply
            // the damage by, and it cannot be snuck into the definitions of any of the multiplied stats
            // (well, it could, but it would look silly compared to this)
            if (source is EnemyBattler)
            {
                cannotCrit = true;
            }

            if (!cannotCrit && Random.Range(0, 100) < source.BattlerStats.CriticalHitRate)
            {
                double critMultiplier = source.BattlerStats.CriticalHitMultiplier / 100D;
                percentOfOffenseStat *= (float)critMultiplier;
                isCrit = true;
            }

            return (int)percentOfOffenseStat;
        }

        /// <summary>
        /// Always uses the higher offense stat and never crits. Potency may be fractional.
        /// </summary>
        public static int CalculateRestoreMp(Battler source, Battler target, float potency)
        {
            var percentOfOffenseStat = Mathf.Max((int)source.BattlerStats.MagicalDamage, (int)source.BattlerStats.PhysicalDamage) / 2.0f;
            percentOfOffenseStat *= potency / 10.0f;
            percentOfOffenseStat *= Random.Range(90, 110) / 100f;

            if (percentOfOffenseStat <= 0)
            {
                return 0;
            }

            return (int)percentOfOffenseStat;
        }
    }
}
