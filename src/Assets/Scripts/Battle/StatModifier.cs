/*
 * Defines a serializable bag of stat changes and battle behaviour flags for a battler. Most stats
 * come as a triple: an integer Base...Change, a float Base...Multiplier and a float
 * Actual...Multiplier, and nothing in this class combines them into a final value. Besides plain
 * fields it carries delegates and Battler references for reactions such as spell reflection and
 * per-turn actions. The one computed member, AffectsSpeed, looks only at the speed and agility
 * fields.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Battle
{
    [Serializable]
    public class StatModifier
    {
        /// <summary>
        /// Name, Description and DescriptionParameters are plain data here; nothing in this class
        /// fills the description with its parameters.
        /// </summary>
        public string Name;
        public string Description;
        public string[] DescriptionParameters;
        public bool PersistsBeyondDeath { get; set; }
        /// <summary>
        /// Icon region; StatusEffect passes it to the icon factory to build its sprite.
        /// </summary>
        public Rect IconRect;
        public int BasePowerChange;
        /// <summary>
        /// Float multipliers left unassigned hold 0, not 1, so an unset multiplier reads as zero
        /// wherever it is tested or applied.
        /// </summary>
        public float BasePowerMultiplier;
        public float ActualPowerMultiplier;
        public int BaseDefenseChange;
        public float BaseDefenseMultiplier;
        public float ActualDefenseMultiplier;
        public int BaseAgilityChange;
        public float BaseAgilityMultiplier;
        public float ActualAgilityMultiplier;
        public int BaseWisdomChange;
        public float BaseWisdomMultiplier;
        public float ActualWisdomMultiplier;
        public int BaseMaxHpChange;
        public float BaseMaxHpMultiplier;
        public float ActualMaxHpMultiplier;
        public int BaseMaxMpChange;
        public float BaseMaxMpMultiplier;
        public float ActualMaxMpMultiplier;
        public int BasePhysicalDamageChange;
        public float BasePhysicalDamageMultiplier;
        public float ActualPhysicalDamageMultiplier;
        public int BaseMagicalDamageChange;
        public float BaseMagicalDamageMultiplier;
        public float ActualMagicalDamageMultiplier;
        public int BaseCriticalHitRateChange;
        public float BaseCriticalHitRateMultiplier;
        public float ActualCriticalHitRateMultiplier;
        public int BaseCriticalHitMultiplierChange;
        public float BaseCriticalHitMultiplierMultiplier;
        public float ActualCriticalHitMultiplierMultiplier;
        public int BasePhysicalDefenseChange;
        public float BasePhysicalDefenseMultiplier;
        public float ActualPhysicalDefenseMultiplier;
        public int BaseMagicalDefenseChange;
        public float BaseMagicalDefenseMultiplier;
        public float ActualMagicalDefenseMultiplier;
        public int BaseBlockRateChange;
        public float BaseBlockRateMultiplier;
        public float ActualBlockRateMultiplier;
        public int BaseBlockStrengthChange;
        public float BaseBlockStrengthMultiplier;
        public float ActualBlockStrengthMultiplier;
        public int BaseDodgeRateChange;
        public float BaseDodgeRateMultiplier;
        public float ActualDodgeRateMultiplier;
        public int BaseSpeedChange;
        public float BaseSpeedMultiplier;
        public float ActualSpeedMultiplier;
        public int BaseMpRegenChange;
        public float BaseMpRegenMultiplier;
        public float ActualMpRegenMultiplier;
        public float IncomingDamageMultiplier;
        public int ExpireOnHitCount;
        public bool CounterAttack;
        public bool ExpireOnBlock;
        public bool ExpireOnReflect;
        public bool ExpireOnCounterAttack;
        public float GoldMultiplier;
        public float ExperienceMultplier;
        public float DropRateBoost;
        public int IncomingCriticalHitRateBoost;
        public float IncomingHealMultiplier;
        public bool ReflectSpells;
        public int ReflectSpellCharges;
        public bool ExpireWhenNoReflectChargesLeft;
        public bool DontReflectSpellsAtCaster;
        /// <summary>
        /// Delegate fields hold code to run against a Battler; they can be null, and nothing in
        /// this class invokes them.
        /// </summary>
        public Action<Battler> ActionToPerformOnReflection;
        public float LifeTapPercentage;
        public float ManaTapPercentage;
        public int OnExpireInstantHpAmount;
        public int OnExpireInstantMpAmount;
        public bool IsStackable;
        public int MaxNumberOfStackingStatModifiersToApplyOnHit;
        /// <summary>
        /// The on-hit modifier is a plain StatModifier, while the on-expire one is typed
        /// StatusEffect and so also carries duration and per-turn amounts.
        /// </summary>
        public StatModifier StatModifierToApplyOnHit;
        public StatusEffect StatModifierToApplyOnExpire;
        public Action<Battler, StatusEffect> ActionToInvokePerTurn;

        public int UltBarFillPerTurn;
        public bool BattleMageMarkOfEarth;
        public bool BattleMageMarkOfLightning;
        public bool BattleMageMarkOfFire;
        public bool BattleMageMarkOfIce;

        public bool CannotAct;
        public bool CannotUseSkills;
        public bool IsTaunt;
        /// <summary>
        /// TauntSource and Source refer to live Battler objects, so a modifier keeps those battlers
        /// reachable for as long as it exists.
        /// </summary>
        public Battler TauntSource;
        public bool CanBePassedOnTaunt;

        public Battler Source;
        public bool Invulnerability;
        public bool ExpireOnHolyBlastCast;
        public bool Reraise;
        public bool KillOnExpiration;

        /// <summary>
        /// True when any of the six speed or agility fields is non-zero, whatever its sign or size.
        /// Because multipliers are compared with 0, a BaseSpeedMultiplier of 1.0 on its own still
        /// gives true, and so does a modifier whose only change is BaseAgilityChange = 5, while one
        /// that touches only defense gives false.
        /// </summary>
        public bool AffectsSpeed
        {
            get { return ActualSpeedMultiplier != 0 || BaseSpeedChange != 0 || BaseSpeedMultiplier != 0
                || ActualAgilityMultiplier != 0 || BaseAgilityChange != 0 || BaseAgilityMultiplier != 0; }
        }
    }
}
