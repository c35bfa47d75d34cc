/*
 * Lets an enemy start a channel. When the channel skill reaches its main payload frame, it hands a
 * turn count, an interrupt flag and a follow-up skill to the caster's AI. The first constructor
 * builds both the channel and the follow-up from plain arguments; the second takes a ready
 * follow-up skill.
 */
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data.Classes;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Battle.Skills {
  public class CustomChannelSkill : CustomSkill {
    private const int DEFAULT_CHANNELING_ANIMATION_ID = 619;
    private int _channelTurns;
    private bool _canBeInterrupted;
    private BattleSkill _skillToUseAfterChanneling;


    /// <summary>
    /// Builds the channel Skill with animation 619 and the given cooldowns. It wraps
    /// skillToUseAfterChanneling in a CustomSkill that carries both payload actions.
    /// finishCastingBeforeAnimations applies only to that follow-up; the channel itself is always
    /// built with true.
    /// </summary>
    public CustomChannelSkill (EnemyBattler owner, string skillName, int channelTurns, int skillCooldown, int skillInitialCooldown, Skill skillToUseAfterChanneling, Action<List<Battler>> postChannelMainPayload = null, Action<List<Battler>> postChannelPerTargetPayload = null, bool canBeInterrupted = true, bool finishCastingBeforeAnimations = true) : this (owner,
      new Skill() {
        Name = skillName,
        MainAnimationId = DEFAULT_CHANNELING_ANIMATION_ID,
        Cooldown = skillCooldown,
        InitialCooldown = skillInitialCooldown,
      }, channelTurns, canBeInterrupted, new CustomSkill(owner, skillToUseAfterChanneling, finishCastingBeforeAnimations) {
        MainPayloadAction = postChannelMainPayload,
        PerTargetPayloadAction = postChannelPerTargetPayload
      }, true) {

    }

    public CustomChannelSkill (EnemyBattler owner, Skill skillInfo, int channelTurns, bool canBeInterrupted, BattleSkill skillToUseAfterChanneling, bool finishCastingBeforeAnimations = true) : base (owner, skillInfo, finishCastingBeforeAnimations) {
      this._skillToUseAfterChanneling = skillToUseAfterChanneling;
      this._canBeInterrupted = canBeInterrupted;
      this._channelTurns = channelTurns;
    }

    protected override void HandleMainPayloadFrame () {
      // Base runs first, so any MainPayloadAction set on the channel skill fires before the AI
      // begins channeling; neither constructor sets one.
      base.HandleMainPayloadFrame ();

      EnemyCaster.AI.BeginChanneling (_channelTurns, _canBeInterrupted, _skillToUseAfterChanneling, null);
    }
  }
}
