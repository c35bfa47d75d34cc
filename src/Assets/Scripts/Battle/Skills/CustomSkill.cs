/*
 * Enemy skill whose effect is a supplied delegate rather than a subclass, run on the main or the
 * per-target payload frame. The long constructor turns plain arguments into a Skill and chooses
 * which slot the animation and payload use. Both it and the Skill constructor end up setting
 * CannotCrit and the finish-casting flag on the skill data.
 */
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Battle.Skills {
  public class CustomSkill : EnemySkill {
    public Action<List<Battler>> MainPayloadAction;
    public Action<List<Battler>> PerTargetPayloadAction;

    /// <summary>
    /// isScreenAnimation sends animationId, payloadFrame and payload to the main slots, otherwise
    /// to the per-target slots. For example, false, 50 and 8 give PerTargetAnimationId 50, frame 8
    /// and MainAnimationId 0. executeAfterAnimation sets the payload frame to 0. A given
    /// castingAnimationId hides the caster unless hideCasterDuringAnimation says otherwise.
    /// </summary>
    public CustomSkill (EnemyBattler owner, string skillName, bool isScreenAnimation, int animationId, int payloadFrame, SkillScope scope, 
      DamageType damageType, Action<List<Battler>> payload, 
      bool finishCastingBeforeAnimations = true, int? castingAnimationId = null, bool? hideCasterDuringAnimation = null, bool canBeReflected = true, bool executeAfterAnimation = false, bool cancelsChanneledSkills = false) : this(owner, new Skill {
        Name               = skillName,
        MainAnimationId    = isScreenAnimation ? animationId : 0,
        MainAnimationPayloadFrame = isScreenAnimation && !executeAfterAnimation ? payloadFrame : 0,
        PerTargetAnimationId    = !isScreenAnimation? animationId : 0,
        PerTargetAnimationPayloadFrame = !isScreenAnimation && !executeAfterAnimation ? payloadFrame : 0,
        Scope = scope,
        CanBeReflected = canBeReflected,
        DamageType = damageType,
      CastingAnimationId = castingAnimationId.HasValue ? castingAnimationId.Value : 0,
      HideCasterDuringCastingAnimation = hideCasterDuringAnimation.HasValue ? hideCasterDuringAnimation.Value : castingAnimationId.HasValue
      }, finishCastingBeforeAnimations) {
      if (cancelsChanneledSkills) {
        // += appends, so the interrupt runs after the supplied payload, and it still works when
        // payload was null. The ?. check skips any target that is not an EnemyBattler.
        payload += targets => targets.ForEach(t => (t as EnemyBattler)?.AI.InterruptChanneling());
      }
      if (isScreenAnimation) {
        MainPayloadAction = payload;
      } else {
        PerTargetPayloadAction = payload;
      }

    }

    public CustomSkill (EnemyBattler owner, Skill skillInfo, bool finishCastingBeforeAnimations = true) : this (owner, new CharacterSkill (skillInfo,0)) {
      // These flags are set in the constructor body, after the chained constructor has already
      // wrapped skillInfo in a CharacterSkill.
      skillInfo.FinishCastingAnimationBeforeStartingMainAnimation = finishCastingBeforeAnimations;
      skillInfo.CannotCrit = true;
    }

    public CustomSkill (EnemyBattler owner, CharacterSkill skillInfo) : base (owner, skillInfo) {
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

      // This action also receives the full Targets list, not a single target, so the delegate must
      // loop over the targets itself.
      if (PerTargetPayloadAction != null) {
        PerTargetPayloadAction (Targets);
      }
    }
  }
}
