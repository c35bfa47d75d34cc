/*
 * Basic enemy attack that damages each target in turn. For three specific caster ids, it also adds
 * a stacking status effect to each target that is hit and survives.
 */
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using System;

namespace Assets.Scripts.Battle.Skills {
  public class EnemyAttack : EnemySkill {
    /// <summary>
    /// Overridden to true for every attack of this class.
    /// </summary>
    protected override bool CannotCrit {
      get { return true; }
    }


    public EnemyAttack (EnemyBattler owner, Skill skillInfo) : base (owner, skillInfo) {
    }

    protected override void HandlePerTargetPayloadFrame () {
      for (int i = 0; i < Targets.Count; i++) {
        Battler t = Targets[i];
        // The rider is added only when DamageTarget returns true and the target is still alive
        // afterwards, so a killing hit adds nothing.
        if (DamageTarget (t)) {
          if (!t.IsDead) {
            // Ids are compared exactly as they stand. A caster with any other id deals the hit
            // with no rider.
            if (Caster.Id == 406) {
              t.ApplyStatusEffect (new StatusEffect ("Burning", "Deals damage each turn", 
                StatusIcons.StatusEffectIcon_SlimeBurningDot, 2, false) { StatusEffectType = StatusEffectType.Burn, 
                  DamagePerTurn = DamageCalculator.CalculateDamage(Caster, t, DamageType.Magic, 5, true, true, true), 
                  IsStackable = true, StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn}, true);
            } else if (Caster.Id == 407) {
              t.ApplyStatusEffect (new StatusEffect ("Poison", "Deals damage each turn", 
                StatusIcons.StatusEffectIcon_SlimePoisonDot, 3, false) { StatusEffectType = StatusEffectType.Poison,
                  DamagePerTurn = UnityEngine.Random.Range(20,30),
                  IsStackable = true, StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn }, true);
            } else if (Caster.Id == 310) {
              t.ApplyStatusEffect (new StatusEffect ("Chilled", "Damage is reduced", 
                StatusIcons.StatusEffectIcon_SlimeFrozenDot, 2, false) { StatusEffectType = StatusEffectType.Frozen,
                  ActualPhysicalDamageMultiplier =0.9f, ActualMagicalDamageMultiplier = 0.9f,
                  IsStackable = true, StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
              }, true);
            }
          }
        }
      }
      // The base handler runs only after every target has been damaged and given its rider.
      base.HandlePerTargetPayloadFrame ();
    }
  }
}
