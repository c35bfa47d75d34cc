/*
 * Runs a boss that alternates a basic attack on one target with the Blade Flurry channel.
 * FindAndUseSkill flips _tankBusterNextTurn on each call to decide which comes next. BeginTurn
 * runs event 2 once, the first time it finds the flurry queued.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.AI.Bosses {
  public class BunnyGirlAI : BossAI {
    const int KNIFE_FLURRY_POTENCY = 20;

    CustomSkill _knifeFlurry;
    /// <summary>
    /// True after a basic attack, so the next skill choice is Blade Flurry; set false again when
    /// the flurry is started.
    /// </summary>
    bool _tankBusterNextTurn;
    bool _firstTankBuster;

    public BunnyGirlAI(EnemyBattler owner) : base(owner) {
      _knifeFlurry = new CustomChannelSkill(owner, "Charge Up", 1, 1, 1,
        new Skill() {
          Name = "Blade Flurry",
          PerTargetAnimationId = 621,
          PerTargetAnimationPayloadFrame = 49,
          Scope = Data.SkillScope.SingleEnemy,
          CanBeReflected = true
        },
        KnifeFlurry, null, true, true);

      owner.Skills.Add(_knifeFlurry);

      // Makes event 2 in BeginTurn run only before the first flurry.
      _firstTankBuster = true;
    }

    public override void BeginTurn() {
      base.BeginTurn();

      if (_tankBusterNextTurn && _firstTankBuster) {
        _firstTankBuster = false;
        RunEvent(2);
      }
    }

    protected override void FindAndUseSkill() {
      if (!_tankBusterNextTurn) {
        _tankBusterNextTurn = true;
        Owner.UseSkill(Battle, Owner.AttackSkill, new[] { GetSingleTarget() }, false);
        return;
      }

      _tankBusterNextTurn = false;
      Owner.UseSkill(Battle, _knifeFlurry, true);
    }

    /// <summary>
    /// Damages each target through the channel skill at potency 20.
    /// </summary>
    void KnifeFlurry(List<Battler> targets) {
      foreach (var target in targets) {
        _knifeFlurry.DamageTarget(target, KNIFE_FLURRY_POTENCY);
      }
    }
  }
}
