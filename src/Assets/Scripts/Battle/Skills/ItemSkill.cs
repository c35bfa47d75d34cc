/*
 * Runs a supplied payload on either the main or the per-target payload frame of a Skill built from
 * plain arguments. Any Battler can be the caster, and there are no scope, reflection or crit
 * options.
 */
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills {
  public class ItemSkill : BattleSkill {
    public Action<List<Battler>> MainPayloadAction;
    public Action<List<Battler>> PerTargetPayloadAction;
    

    /// <summary>
    /// isScreenAnimation puts animationId and payloadFrame in the main slots or the per-target
    /// slots, and leaves the other pair at 0. The payload frame is never zeroed, because there is
    /// no execute-after-animation option. Passing a castingAnimationId hides the caster during that
    /// animation by default.
    /// </summary>
    public ItemSkill (Battler caster, string itemName, bool isScreenAnimation, int animationId, int payloadFrame, DamageType damageType, Action<List<Battler>> payload, bool finishCastingBeforeAnimations=true, int? castingAnimationId = null, bool? hideCasterDuringAnimation = null) : base (caster,
      new CharacterSkill(new Skill {
        Name = itemName,
        MainAnimationId = isScreenAnimation ? animationId : 0,
        MainAnimationPayloadFrame = isScreenAnimation ? payloadFrame : 0,
        PerTargetAnimationId = !isScreenAnimation ? animationId : 0,
        PerTargetAnimationPayloadFrame = !isScreenAnimation ? payloadFrame : 0,
        DamageType = damageType,
      FinishCastingAnimationBeforeStartingMainAnimation = finishCastingBeforeAnimations,
      CastingAnimationId = castingAnimationId.HasValue ? castingAnimationId.Value : 0,
      HideCasterDuringCastingAnimation = hideCasterDuringAnimation.HasValue ? hideCasterDuringAnimation.Value : castingAnimationId.HasValue
    }, 0)) {

      // Only the slot that matches the animation type receives the payload. The other action stays
      // null, so its handler runs only the base.
      if (isScreenAnimation) {
        MainPayloadAction = payload;
      } else {
        PerTargetPayloadAction = payload;
      }
    }

    protected override void HandleMainPayloadFrame () {
      base.HandleMainPayloadFrame ();
      // The action runs after the base handler and receives the whole Targets list.
      if (MainPayloadAction != null) {
        MainPayloadAction (Targets);
      }
    }

    protected override void HandlePerTargetPayloadFrame () {
      base.HandlePerTargetPayloadFrame ();
      // This action also receives the full Targets list, not a single target.
      if (PerTargetPayloadAction != null) {
        PerTargetPayloadAction (Targets);
      }
    }
  }
}
