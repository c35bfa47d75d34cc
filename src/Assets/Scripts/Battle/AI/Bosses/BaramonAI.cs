/*
 * Drives a four-phase boss whose health is put back to 1 when it dies. OnDamaged moves the phase
 * forward as health falls below 85%, 60% and 30%. A phase change swaps the looping skill list that
 * FindAndUseSkill walks and restarts it, then either schedules a new idle sprite for Update to
 * install or installs it at once. Outside story mode every normal turn queues a bonus turn spent
 * on Abyssal Wind. After OnDie flags the final event, TakeTurn only channels and fires Obliterate;
 * in story mode the boss instead damages itself each turn.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.AI;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.AI.Bosses {
  public class BaramonAI : BossAI {
    /// <summary>
    /// Seconds left before UpdateSprite swaps to the current phase's sprite. It is set to 2 only on
    /// a change to phase 2 or 3, and Update counts it down.
    /// </summary>
    float _timeUntilSpriteChange;

    /// <summary>
    /// Potencies passed to DamageCalculator.CalculateDamage by the matching payload methods. The
    /// bleed and corruption values set damage per turn rather than a direct hit.
    /// </summary>
    const int AbyssalWindPotency = 5;
    const int AbyssalSpikePotency = 15;
    const int AbyssalSpikeTwoPotency = 18;
    const int AbyssalSpikeTwoBleedPotency = 5;
    const int AbyssalDrainPotency = 8;
    const int AbyssalCorruptionAoePotency = 3;
    const int CrushPotency = 30;
    const int CrushAoePotency = 8;
    const int SuperCrushPotency = 35;

    CustomSkill _abyssalWind;
    CustomSkill _summon;
    CustomSkill _abyssalSpike;
    CustomSkill _stasis;

    CustomSkill _summonTwo;
    CustomSkill _abyssalSpikeTwo;
    CustomSkill _stasisTwo;
    CustomSkill _abyssalDrain;
    CustomSkill _abyssalCorruptionAoe;

    CustomSkill _crush;
    CustomSkill _abyssalWail;

    CustomSkill _summonMany;
    CustomSkill _crushAoe;
    CustomSkill _superCrush;

    CustomSkill _obliterateSkill;

    /// <summary>
    /// Position in the current phase's pattern. FindAndUseSkill advances and wraps it, and
    /// OnDamaged resets it to 0 on a phase change.
    /// </summary>
    int _patternIndex;
    /// <summary>
    /// Starts at 1 and only ever increases, up to 4. It selects both the skill pattern and the key
    /// into _animations.
    /// </summary>
    int _phaseNumber;
    /// <summary>
    /// Idle sprites keyed by phases 2, 3 and 4; phase 1 keeps the owner's original idle animation.
    /// </summary>
    Dictionary<int, EnemyAnimation> _animations;
    /// <summary>
    /// Set once by OnDie; from then on TakeTurn casts nothing but Obliterate.
    /// </summary>
    bool _runningFinalEvent;

    CustomSkill[] _phase1SkillPattern;
    CustomSkill[] _phase2SkillPattern;
    CustomSkill[] _phase3SkillPattern;
    CustomSkill[] _phase4SkillPattern;

    public override bool CanDie {
      get { return false; }
    }

    /// <summary>
    /// Set true the first time OnDie runs; nothing in this class resets it.
    /// </summary>
    public bool Defeated {
      get; set;
    }

    public BaramonAI(EnemyBattler owner) : base(owner) {
      _phaseNumber = 1;
      _abyssalWind = new CustomSkill(Owner, "Abyssal Wind", true, 683, 25, SkillScope.AllEnemies, DamageType.Magic, AbyssalWind, true, null, null, true);
      _summon = new CustomSkill(Owner, "Summon", true, 659, 1, SkillScope.Self, DamageType.Magic, Summon, true, null, null, true);
      _abyssalSpike = new CustomSkill(Owner, "Abyssal Spike", false, 681, 22, SkillScope.SingleEnemy, DamageType.Physical, AbyssalSpike, true, null, null, true);
      _abyssalCorruptionAoe = new CustomSkill(Owner, "Abyssal Corruption", true, 233, 74, SkillScope.AllEnemies, DamageType.Magic, AbyssalCorruptionAoe, true, null, null, true);
      _stasis = new CustomSkill(Owner, "Stasis", false, 132, 25, SkillScope.SingleEnemy, DamageType.Magic, Stasis, true, null, null, true);

      _summonTwo = new CustomSkill(Owner, "Summon", true, 659, 1, SkillScope.Self, DamageType.Magic, SummonTwo, true, null, null, true);
      _abyssalSpikeTwo = new CustomSkill(Owner, "Abyssal Spike", false, 682, 22, SkillScope.SingleEnemy, DamageType.Magic, AbyssalSpikeTwo, true, null, null, true);
      _stasisTwo = new CustomSkill(Owner, "Stasis", false, 132, 25, SkillScope.SingleEnemy, DamageType.Magic, StasisTwo, true, null, null, true);
      _abyssalDrain = new CustomSkill(Owner, "Abyssal Drain", false, 216, 10, SkillScope.AllEnemies, DamageType.Magic, AbyssalDrain, true, null, null, true);

      _crush = new CustomSkill(Owner, "Crush", false, 678, 12, SkillScope.SingleEnemy, DamageType.Magic, Crush, true, null, null, true);
      _abyssalWail = new CustomSkill(Owner, "Abyssal Wail", true, 611, 5, SkillScope.AllEnemies, DamageType.Magic, AbyssalWail, true, null, null, true);

      _summonMany = new CustomSkill(Owner, "Summon", true, 659, 1, SkillScope.Self, DamageType.Magic, SummonMany, true, null, null, true);
      _crushAoe = new CustomSkill(Owner, "Crush", false, 680, 3, SkillScope.AllEnemies, DamageType.Magic, CrushAoe, true, null, null, true);
      _superCrush = new CustomSkill(Owner, "Pulverize", false, 679, 7, SkillScope.SingleEnemy, DamageType.Magic, SuperCrush, true, null, null, true);

      // Cast only from TakeTurn once the final event has started; its payload is Obliterate.
      _obliterateSkill = new CustomChannelSkill(Owner, "Obliterate", 2, 0, 0,
        new Data.Classes.Skill() {
          MainAnimationId = 683,
          MainAnimationPayloadFrame = 25,
          Scope = SkillScope.AllEnemies,
          DamageType = DamageType.Magic
        },
        null, Obliterate, false, true);

      // Each phase loops through its own array in order. Abyssal Corruption appears in phases 1 to
      // 3.
      _phase1SkillPattern = new[] { _abyssalSpike, _summon, _stasis, _abyssalCorruptionAoe };
      _phase2SkillPattern = new[] { _abyssalDrain, _abyssalSpikeTwo, _stasisTwo, _summonTwo, _abyssalCorruptionAoe };
      _phase3SkillPattern = new[] { _crush, _abyssalWail, _abyssalCorruptionAoe };
      _phase4SkillPattern = new[] { _summonMany, _crushAoe, _abyssalWail, _superCrush };

      // The new sprites are offset on Y (-64 for phase 2, -80 for phases 3 and 4). They stay
      // hidden until UpdateSprite shows the one for the phase reached.
      _animations = new Dictionary<int, EnemyAnimation>();
      _animations[2] = new EnemyAnimation(owner.IdleAnimation.X, owner.Y - 64, owner.Z,
        "MonsterSheetB", 512, 96, 128, 128, 4, owner.IdleAnimation.MillisecondsBetweenCells);
      _animations[3] = new EnemyAnimation(owner.IdleAnimation.X, owner.Y - 80, owner.Z,
        "MonsterSheetB", 0, 544, 160, 160, 4, 300);
      _animations[4] = new EnemyAnimation(owner.IdleAnimation.X, owner.Y - 80, owner.Z,
        "MonsterSheetB", 0, 704, 160, 160, 4, 300);

      _animations[2].Visible = false;
      _animations[3].Visible = false;
      _animations[4].Visible = false;

      // Marks enemy 1001, the enemy the summon skills add, and enemy 299 as scouted when the fight
      // is built.
      MainData.PlayerData.AddScoutedEnemy(1001);
      MainData.PlayerData.AddScoutedEnemy(299);
    }

    /// <summary>
    /// Used on every bonus turn against all valid players; hits each one directly at potency 5.
    /// </summary>
    void AbyssalWind(List<Battler> targets) {
      foreach (var target in targets) {
        target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, AbyssalWindPotency));
      }
    }

    /// <summary>
    /// The three summon payloads ignore their targets and add one, two or three copies of enemy
    /// 1001 respectively.
    /// </summary>
    void Summon(List<Battler> targets) {
      Battle.AddEnemy(1001, true);
    }

    void SummonTwo(List<Battler> targets) {
      Battle.AddEnemy(1001, true);
      Battle.AddEnemy(1001, true);
    }

    void SummonMany(List<Battler> targets) {
      Battle.AddEnemy(1001, true);
      Battle.AddEnemy(1001, true);
      Battle.AddEnemy(1001, true);
    }

    void AbyssalSpike(List<Battler> targets) {
      foreach (var target in targets) {
        target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, AbyssalSpikePotency));
      }
    }

    void Stasis(List<Battler> targets) {
      foreach (var target in targets) {
        StunBattler(target);
      }
    }

    /// <summary>
    /// Targets whose calculated damage is 0 are skipped, so they neither take the hit nor get the
    /// bleed. A target killed by the hit gets no bleed either. The bleed lasts 1 turn and expires
    /// at the start of a turn.
    /// </summary>
    void AbyssalSpikeTwo(List<Battler> targets) {
      foreach (var target in targets) {
        var damage = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, AbyssalSpikeTwoPotency);

        if (damage == 0) continue;

        target.Damage(damage);

        if (!target.IsDead) {
          target.ApplyStatusEffect(new StatusEffect("Bleeding", "Deals damage each turn", StatusIcons.StatusEffectIcon_KoboldBleedDot, 1) {
            DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, AbyssalSpikeTwoBleedPotency, true, true, true),
            StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
          });
        }
      }
    }

    void StasisTwo(List<Battler> targets) {
      foreach (var target in targets) {
        StunBattler(target);
      }
    }

    /// <summary>
    /// Sums the damage dealt to all targets and heals the owner by that total; for example, hits of
    /// 40 and 55 heal 95. The empty-list return keeps targets[0] from throwing, and no heal happens
    /// when the first target is the owner itself.
    /// </summary>
    void AbyssalDrain(List<Battler> targets) {
      if (targets.Count == 0) return;

      var damageTotal = 0;

      foreach (var target in targets) {
        var damage = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, AbyssalDrainPotency);

        damageTotal += damage;

        target.Damage(damage);
      }

      var firstTarget = targets[0];

      if (firstTarget == Owner) return;

      Owner.Heal(damageTotal);
    }

    /// <summary>
    /// Adds a 3-turn damage-over-time effect to each target, marked stackable.
    /// </summary>
    void AbyssalCorruptionAoe(List<Battler> targets) {
      foreach (var target in targets) {
        target.ApplyStatusEffect(new StatusEffect("Degen", "Deals damage each turn", StatusIcons.StatusEffectIcon_EldrinorAbyssalDot, 3) {
          DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, AbyssalCorruptionAoePotency, isDotEffect: true),
          IsStackable = true,
          StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
        });
      }
    }

    void Crush(List<Battler> targets) {
      foreach (var target in targets) {
        target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, CrushPotency));
      }
    }

    /// <summary>
    /// Weaken effect that multiplies physical and magical output by 0.85, which is 15% less. It
    /// lasts 3 turns and expires at the end of a turn.
    /// </summary>
    void AbyssalWail(List<Battler> targets) {
      foreach (var target in targets) {
        target.ApplyStatusEffect(new StatusEffect("Damage Down", "Damage and healing are reduced",
          StatusIcons.StatusEffectIcon_EldrinorAbyssalAtkDown, 3) {
          ActualPhysicalDamageMultiplier = 0.85f,
          ActualMagicalDamageMultiplier = 0.85f,
          StatusEffectType = StatusEffectType.Weaken,
          StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
        });
      }
    }

    void CrushAoe(List<Battler> targets) {
      foreach (var target in targets) {
        target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, CrushAoePotency));
      }
    }

    /// <summary>
    /// As with AbyssalSpikeTwo, a result of 0 damage skips the target. The stun goes only on
    /// targets still alive after the hit.
    /// </summary>
    void SuperCrush(List<Battler> targets) {
      foreach (var target in targets) {
        var damage = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, SuperCrushPotency);

        if (damage == 0) continue;

        target.Damage(damage);

        if (!target.IsDead) {
          StunBattler(target);
        }
      }
    }

    /// <summary>
    /// Stuns any target except the boss itself, which shows Resisted instead. The stun lasts 1 turn
    /// and is marked stackable.
    /// </summary>
    void StunBattler(Battler battler) {
      if (battler == Owner) {
        battler.ShowFloatingText("Resisted", SystemColor.ColorDefault, FloatingTextAnimation.StaticWithFade);
        return;
      }

      battler.ApplyStatusEffect(new StatusEffect("Stun", "Cannot act", StatusIcons.StatusEffectIcon_Stun, 1) {
        CannotAct = true,
        IsStackable = true,
        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
      });
    }

    /// <summary>
    /// Ten hits of 9999 on each target, stopping early for a target once it is dead.
    /// </summary>
    void Obliterate(List<Battler> targets) {
      foreach (var target in targets) {
        for (var i = 0; i < 10; ++i) {
          if (!target.IsDead) {
            target.Damage(9999, false, false, false, true);
          }
        }
      }
    }

    /// <summary>
    /// The phase only moves forward: each branch requires the current phase to be lower, so healing
    /// back above a threshold never returns to an earlier phase. One hit can skip phases. For
    /// example, a boss in phase 1 dropping to 50% health jumps straight to phase 3 and runs event
    /// 9, and event 8 never runs.
    /// </summary>
    public override void OnDamaged(int amount, bool isCritical) {
      base.OnDamaged(amount, isCritical);

      var newPhase = _phaseNumber;

      var percentHealth = (float)Owner.BattlerStats.Hp / Owner.BattlerStats.MaxHp;

      if (percentHealth < 0.30f && _phaseNumber < 4) {
        newPhase = 4;
      } else if (percentHealth < 0.60f && _phaseNumber < 3) {
        newPhase = 3;
      } else if (percentHealth < 0.85f && _phaseNumber < 2) {
        newPhase = 2;
      }

      // On any change, the new pattern restarts from its first skill. The phase event runs and the
      // sprite swap is scheduled 2 seconds later for phases 2 and 3; phase 4 swaps immediately.
      // Each change also adds another stack of the 999-turn Abyssal Power buff.
      if (_phaseNumber != newPhase) {
        _phaseNumber = newPhase;
        _patternIndex = 0;

        if (_phaseNumber == 2) {
          RunEvent(8);
          _timeUntilSpriteChange = 2f;
        } else if (_phaseNumber == 3) {
          RunEvent(9);
          _timeUntilSpriteChange = 2f;
        } else {
          UpdateSprite();
        }

        Owner.ApplyStatusEffect(new StatusEffect("Abyssal Power", "Attuned with the power of the Abyss",
          StatusIcons.StatusEffectIcon_AbyssalStrength, 999) {
          IsStackable = true,
          IsBeneficial = true
        });
      }
    }

    /// <summary>
    /// Restores Hp to 1. Only the first call sets Defeated and starts the final event.
    /// </summary>
    public override void OnDie() {
      base.OnDie();

      Owner.BattlerStats.Hp = 1;

      if (!_runningFinalEvent) {
        Defeated = true;
        _runningFinalEvent = true;
      }
    }

    /// <summary>
    /// Hides the current idle animation and installs the current phase's sprite. Phases 2 and 3
    /// shift every on-screen anchor by +16 on X and -16 on Y. The shifts add up, so a fight that
    /// passes through both ends 32 and -32 from the start, while phase 4 adds no shift.
    /// </summary>
    void UpdateSprite() {
      Owner.IdleAnimation.Visible = false;
      Owner.SetIdleAnimation(_animations[_phaseNumber]);
      _animations[_phaseNumber].Visible = true;

      if (_phaseNumber == 2 || _phaseNumber == 3) {
        var xDif = 16;
        var yDif = -16;
        Owner.SkillUseTextX += xDif;
        Owner.SkillUseTextY += yDif;
        Owner.AddStatusEffectTextX += xDif;
        Owner.AddStatusEffectTextY += yDif;
        Owner.RemoveStatusEffectTextX += xDif;
        Owner.RemoveStatusEffectTextY += yDif;
        Owner.FeetAnimationX += xDif;
        Owner.FeetAnimationY += yDif;
        Owner.CenterAnimationX += xDif;
        Owner.CenterAnimationY += yDif;
        Owner.HeadAnimationX += xDif;
        Owner.HeadAnimationY += yDif;
        Owner.ScoutedTextX += xDif;
        Owner.ScoutedTextY += yDif;
        Owner.DamageNumberX += xDif;
        Owner.DamageNumberY += yDif;
        Owner.ChargeBarX += xDif;
        Owner.ChargeBarY += yDif;
        Owner.TargetCursorX += xDif;
        Owner.TargetCursorY += yDif;
      }
    }

    /// <summary>
    /// Counts the delay set by OnDamaged down by frame time. It calls UpdateSprite once, on the
    /// frame the delay reaches zero or below.
    /// </summary>
    public override void Update() {
      base.Update();

      if (_timeUntilSpriteChange > 0) {
        _timeUntilSpriteChange -= GameTime.DeltaTime;

        if (_timeUntilSpriteChange <= 0) {
          UpdateSprite();
        }
      }
    }

    /// <summary>
    /// The override is empty and does not call the base, so base story-mode behavior is skipped;
    /// TakeTurn checks StoryModeActive instead.
    /// </summary>
    public override void OnStoryMode() {
    }

    /// <summary>
    /// Once the final event is running, the boss starts the Obliterate channel against all valid
    /// players. While it is channeling, the turn goes to the base class instead.
    /// </summary>
    public override void TakeTurn(bool isBonusTurn = false) {
      if (_runningFinalEvent) {
        if (!IsChanneling) {
          Owner.UseSkill(Battle, _obliterateSkill, Battle.ValidPlayers.ToArray());
        } else {
          base.TakeTurn();
        }

        return;
      }

      // In story mode the boss hurts itself instead of acting: 15.1% of max HP in phase 1 and 30%
      // after that. If each hit removes its full amount, health goes from full to 84.9%, 54.9% and
      // 24.9%. Each is just below the 85%, 60% and 30% thresholds, so every turn advances one
      // phase.
      if (StoryModeActive) {
        float percent = _phaseNumber == 1 ? 0.151f : 0.3f;

        var damage = percent * Owner.BattlerStats.MaxHp;

        Owner.Damage((int)damage, false, false, true);
      } else {
        // A bonus turn always casts Abyssal Wind on all valid players. A normal turn queues that
        // bonus turn and then runs the base turn.
        if (isBonusTurn) {
          Owner.UseSkill(Battle, _abyssalWind, Battle.ValidPlayers.ToArray());
        } else {
          Owner.QueueBonusTurn();
          base.TakeTurn();
        }
      }
    }

    /// <summary>
    /// With two or fewer players it returns all of them. Otherwise the first pick is the taunt
    /// source if there is one. The second is chosen from the list with the first removed, so the
    /// two picks are distinct.
    /// </summary>
    Battler[] GetRandomTwoPlayers() {
      var playerList = Battle.ValidPlayers;

      if (playerList.Count <= 2) return playerList.ToArray();

      var tauntSource = TauntSource;

      var firstTarget = tauntSource ?? SelectEnemyTarget(null, playerList);

      playerList.Remove(firstTarget);

      var secondTarget = SelectEnemyTarget(null, playerList);

      return new Battler[] { firstTarget, secondTarget };
    }

    /// <summary>
    /// Targets follow the skill's scope, except Stasis Two, which takes up to two players from
    /// GetRandomTwoPlayers. Any other scope, such as the summons' Self, targets the owner.
    /// </summary>
    protected override void FindAndUseSkill() {
      var skillPattern = _phaseNumber == 1 ? _phase1SkillPattern : _phaseNumber == 2 ? _phase2SkillPattern : _phaseNumber == 3 ? _phase3SkillPattern : _phase4SkillPattern;

      var skill = skillPattern[_patternIndex];

      var targets = skill == _stasisTwo ? GetRandomTwoPlayers() :
        skill.Scope == SkillScope.SingleEnemy ? new Battler[] { GetSingleTarget() } :
        skill.Scope == SkillScope.AllEnemies ? Battle.ValidPlayers.ToArray() :
        skill.Scope == SkillScope.AllAllies ? Battle.ValidEnemies.ToArray() : new Battler[] { Owner };

      Owner.UseSkill(Battle, skill, targets, skill != Owner.AttackSkill);

      // Advances and wraps. For example, phase 3 has three skills, so after index 2 the next index
      // is 0.
      ++_patternIndex;

      if (_patternIndex >= skillPattern.Length) _patternIndex = 0;
    }

    /// <summary>
    /// Also disposes the three phase sprites this class created.
    /// </summary>
    public override void Dispose() {
      base.Dispose();

      foreach (var anim in _animations) {
        anim.Value.Dispose();
      }
    }
  }
}
