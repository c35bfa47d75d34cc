/*
 * Runs a boss whose every normal turn queues a bonus turn, spent on Basilisk Eye against all valid
 * players. The Eye builds Petrification stacks that lead to a kill on a later cast. Normal turns
 * open with Swipe and then pick at random among the skills that are off cooldown. _justUsedAoe is
 * set by Tremor and Swipe and cleared by Trample, which keeps a second area attack from being
 * picked before Trample lands. The constructor builds four skills and adds them to the owner's
 * skill list.
 */
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.AI.Bosses {
  public class BasiliskAI : BossAI {
    const int TramplePotency = 25;
    const int TremorPotency = 7;
    const int SwipePotency = 7;

    CustomSkill _tremorSkill;
    CustomSkill _swipeSkill;
    CustomSkill _enrageSkill;
    CustomSkill _eyeSkill;

    /// <summary>
    /// _firstTurn forces Swipe on the first skill choice. _justUsedAoe keeps Tremor and Swipe out
    /// of the candidates until Trample's payload runs.
    /// </summary>
    bool _firstTurn;
    bool _justUsedAoe;

    public BasiliskAI(EnemyBattler owner) : base(owner) {
      _tremorSkill = new CustomSkill(owner, new Skill {
        Name = "Tremor",
        MainAnimationId = 125,
        PerTargetAnimationPayloadFrame = 44,
        FinishCastingAnimationBeforeStartingMainAnimation = true,
        Cooldown = 2,
        CanBeReflected = true
      }, true);
      _tremorSkill.MainPayloadAction = Tremor;

      _swipeSkill = new CustomSkill(owner, new Skill {
        Name = "Swipe",
        PerTargetAnimationId = 120,
        FinishCastingAnimationBeforeStartingMainAnimation = true,
        Cooldown = 3,
        CanBeReflected = true
      }, true);
      _swipeSkill.MainPayloadAction = Swipe;

      _eyeSkill = new CustomSkill(owner, new Skill {
        Name = "Basilisk Eye",
        PerTargetAnimationId = 124,
        FinishCastingAnimationBeforeStartingMainAnimation = true,
        CanBeReflected = false
      }, true);
      _eyeSkill.MainPayloadAction = BasiliskEye;

      // Channel skill named Charge Up whose payload is Trample.
      _enrageSkill = new CustomChannelSkill(owner, "Charge Up", 1, 4, 0, new Skill {
        Name = "Trample",
        MainAnimationId = 126,
        Scope = SkillScope.SingleEnemy,
      }, null, Trample, true, true);

      Owner.Skills.Add(_swipeSkill);
      Owner.Skills.Add(_tremorSkill);
      Owner.Skills.Add(_eyeSkill);
      Owner.Skills.Add(_enrageSkill);

      _firstTurn = true;
    }

    /// <summary>
    /// The empty-list return guards targets[0], and only the first target is hit. Clearing
    /// _justUsedAoe here lets the area skills be picked again.
    /// </summary>
    void Trample(System.Collections.Generic.List<Battler> targets) {
      if (targets.Count == 0) return;

      _justUsedAoe = false;

      var target = targets[0];

      target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, TramplePotency, true, false, true));
    }

    /// <summary>
    /// Hits every target at potency 7 and dazes each target that survives.
    /// </summary>
    void Tremor(System.Collections.Generic.List<Battler> targets) {
      _justUsedAoe = true;

      foreach (var target in targets) {
        target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, TremorPotency));

        if (!target.IsDead) {
          target.Daze();
        }
      }
    }

    public override void TakeTurn(bool isBonusTurn = false) {
      if (isBonusTurn) {
        Owner.UseSkill(Battle, _eyeSkill, Battle.ValidPlayers.ToArray());
      } else {
        Owner.QueueBonusTurn();
        base.TakeTurn();
      }
    }

    /// <summary>
    /// Counts the target's existing Petrification stacks; with fewer than five it adds another. At
    /// five or more the target becomes Petrified, and the callback passed to PetrifyAnimation deals
    /// damage equal to its current Hp. So the first five casts build stacks and the sixth kills.
    /// </summary>
    void BasiliskEye(System.Collections.Generic.List<Battler> targets) {
      foreach (var target in targets) {
        if (target.StatusEffects.Count(x => x.Name == "Petrification") >= 5) {
          target.ApplyStatusEffect(new StatusEffect("Petrified", string.Empty, StatusIcons.StatusEffectIcon_FullyPetrified, 999));
          Battle.RunAnimation(new PetrifyAnimation(target.CurrentAnimation as BattleAnimation, () => target.Damage(target.BattlerStats.Hp)));
        } else {
          target.ApplyStatusEffect(new StatusEffect("Petrification", "Slowly being petrified.  5 stacks causes death.", StatusIcons.StatusEffectIcon_PartiallyPetrified, 999) {
            IsStackable = true,
          });
        }
      }
    }

    void Swipe(System.Collections.Generic.List<Battler> targets) {
      _justUsedAoe = true;

      foreach (var target in targets) {
        target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, SwipePotency));
      }
    }

    /// <summary>
    /// After an area skill neither Tremor nor Swipe can be a candidate, and an empty list falls
    /// back to the channel. So the channel is always chosen right after an area attack, even while
    /// its cooldown is still running.
    /// </summary>
    protected override void FindAndUseSkill() {
      if (_firstTurn) {
        _firstTurn = false;
        Owner.UseSkill(Battle, _swipeSkill, Battle.ValidPlayers.ToArray());
        return;
      }

      var sb = new System.Collections.Generic.List<BattleSkill>();

      if (_enrageSkill.CooldownRemaining <= 0) {
        sb.Add(_enrageSkill);
      }

      if (_tremorSkill.CooldownRemaining <= 0 && !_justUsedAoe) {
        sb.Add(_tremorSkill);
      }

      if (_swipeSkill.CooldownRemaining <= 0 && !_justUsedAoe) {
        sb.Add(_swipeSkill);
      }

      // Picks uniformly among the candidates. UnityEngine.Random.Range with ints excludes the
      // upper bound, so the index runs from 0 to Count-1.
      var skill = sb.Count <= 0 ? (BattleSkill)_enrageSkill : sb[UnityEngine.Random.Range(0, sb.Count)];

      if (skill == _tremorSkill) {
        Owner.UseSkill(Battle, _tremorSkill, Battle.ValidPlayers.ToArray());
      } else if (skill == _swipeSkill) {
        Owner.UseSkill(Battle, _swipeSkill, Battle.ValidPlayers.ToArray());
      } else if (skill == _enrageSkill) {
        // The channel is started on the owner itself.
        Owner.UseSkill(Battle, _enrageSkill, new Battler[] { Owner });
      }
    }
  }
}
