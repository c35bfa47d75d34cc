/*
 * Base class for enemy skills. It keeps a typed EnemyBattler reference, offsets the caster
 * position by half the sprite size, and supplies a fallback casting animation.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills {
  public class EnemySkill : BattleSkill {
      protected EnemyBattler EnemyCaster {get; private set;}
    /// <summary>
    /// For example, X 100 with SpriteWidth 64 gives 132; Y 200 with SpriteHeight 48 gives 176,
    /// because half the height is subtracted.
    /// </summary>
    protected override int CasterX {
      get { return Caster.X + Caster.SpriteWidth / 2; }
    }

    protected override int CasterY {
      get { return Caster.Y - Caster.SpriteHeight / 2; }
    }

    protected override int CasterZ {
      get { return Caster.Z; }
    }

    /// <summary>
    /// Precedence: a nonzero CastingOverrideId first, then a positive id from the skill data,
    /// otherwise 766. A negative override still wins, because only zero is skipped.
    /// </summary>
    public override int CastingAnimationId {
      get {
        if (CastingOverrideId != 0) {
          return CastingOverrideId;
        }
        if (Skill.CastingAnimationId > 0) {
          return Skill.CastingAnimationId;
        }
        return 766;
      }
    }
                

    public EnemySkill (EnemyBattler caster, SkillIds skillId) : this(caster, new CharacterSkill(skillId,0)) {
    }

    public EnemySkill (EnemyBattler caster, Skill skill) : this (caster, new CharacterSkill (skill,0)) {
      EnemyCaster = caster;
    }

    public EnemySkill (EnemyBattler caster, CharacterSkill skill) : base(caster, skill) {
      this.EnemyCaster = caster;
    }

    protected override IAnimation CreateCastingAnimation () {
      return base.CreateCastingAnimation ();
    }
  }
}
