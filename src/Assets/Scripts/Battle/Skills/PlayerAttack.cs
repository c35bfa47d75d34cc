/*
 * Basic party attack: a casting animation, then a per-target hit that damages only the first
 * target.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.Skills {
  public class PlayerAttack : BattleSkill {
    public override int Potency {
      get {
        // The result is 10, or 11 when the player data has HasRelicTalon set.
        return 10 + (MainData.PlayerData.HasRelicTalon ? 1 : 0);
      }
    }

    protected PlayerBattler Player {get; private set;}

    /// <summary>
    /// The caster is hidden during and after the pre-attack animation, the casting animation
    /// finishes before the hit starts, and the hit cannot be dodged.
    /// </summary>
    public PlayerAttack (int preAttackAnimationId, int attackAnimationId, int payloadFrame, PlayerBattler owner, DamageType damageType) :base(owner,
      new CharacterSkill(new Skill {
        CastingAnimationId = preAttackAnimationId,
        PerTargetAnimationId = attackAnimationId,
        HideCasterAfterCastingAnimation = true,
        HideCasterDuringCastingAnimation = true,
        FinishCastingAnimationBeforeStartingMainAnimation = true,
        PerTargetAnimationPayloadFrame = payloadFrame,
        DamageType = damageType,
        CannotBeDodged = true
      },0)) {
      this.Player = owner;
      
    }

    protected override void HandlePerTargetPayloadFrame () {
      // Only Targets[0] is damaged. An empty list throws from the indexer, so a target must be
      // chosen before this frame runs.
      Battler target = Targets[0];
      DamageTarget (target, Potency, null, true);
      base.HandlePerTargetPayloadFrame ();
    }
  }
}
