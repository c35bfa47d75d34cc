/*
 * Holds the battle-side state of one combatant: HP/MP changes, status effects and their turn-based
 * expiry, floating combat text, and the sprite animations that show its state. The battle scene
 * drives it per round. BeginRound resets per-round flags and regenerates MP. BeginTurn runs
 * per-turn effect actions, ticks start-of-turn damage and heal, and then either ends the turn at
 * once or arms it. UpdateTurn and UpdateTurnParallel are polled each frame: they run the current
 * skill, the subclass's BeginTakingTurn/UpdateTakingTurn hooks and a short post-turn delay before
 * EndTurn ticks the remaining effects. Most state changes also push updates to the shared
 * BattleScene.Instance.TurnQueue, which controls turn order and its on-screen display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Config;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.Player;
using Assets.Scripts.Text;
using UnityEngine;

namespace Assets.Scripts.Battle
{
  /// <summary>
  /// Abstract base for combatants; subclasses supply sprite size, id, level and the per-turn
  /// decision logic through BeginTakingTurn and UpdateTakingTurn.
  /// </summary>
  public abstract class Battler : IColorable
  {
    /// <summary>
    /// Seconds left before EndTurn runs once FinishTakingTurn has been called; UpdateTurn counts it
    /// down by GameTime.DeltaTime.
    /// </summary>
    private float _postTurnDelayTimeRemaining;
    /// <summary>
    /// Set by BeginTurn when the battler can act, so the next UpdateTurn calls BeginTakingTurn
    /// exactly once.
    /// </summary>
    private bool _takeTurnNextUpdate;
    /// <summary>
    /// Set by FinishTakingTurn; while true, UpdateTurn waits out the post-turn delay and then calls
    /// EndTurn, which clears it.
    /// </summary>
    private bool _endTurnNextUpdate;
    /// <summary>
    /// Set only by Escape; makes DefaultAnimation return None and makes a finished animation hide
    /// the battler instead of returning to idle.
    /// </summary>
    private bool _escaped;
    private bool _visible;
    /// <summary>
    /// Animations built lazily by GetCachedAnimation, keyed by animation type, so switching back to
    /// a type reuses its object and Dispose can release them all.
    /// </summary>
    protected Dictionary<BattlerAnimationType, IAnimation> CachedAnimations;
    protected GameObject GameObject;
    /// <summary>
    /// Short one-shot overlays such as hit, dodge or reflect effects; UpdateAnimations advances
    /// them and disposes each one when it finishes.
    /// </summary>
    private List<BattleAnimation> _effectAnimations;
    /// <summary>
    /// Skill whose animation is still running; while it is non-null, UpdateTurn does nothing and
    /// UpdateTurnParallel advances the skill instead.
    /// </summary>
    private BattleSkill _skillInUse;
    /// <summary>
    /// Set by Wait, so that after a wait the battler's re-queued turn does not tick start-of-turn
    /// effects a second time in the same round; cleared only by BeginRound.
    /// </summary>
    private bool _skipTickingStartTurnDebuffs;
    /// <summary>
    /// Set by Wait to skip end-of-turn ticking when the waiting turn ends; BeginTurn clears it, so
    /// the ticking happens at the end of the resumed turn.
    /// </summary>
    private bool _skipTickingEndTurnDebuffs;
    /// <summary>
    /// Marks that start-of-turn effects already ran this round, e.g. through
    /// BeginTurnButOnlyTickDebuffs, so BeginTurn does not run them again.
    /// </summary>
    private bool _turnStartDebuffsTicked;
    /// <summary>
    /// Marks that end-of-turn effects already ran this round so EndTurn does not tick them twice;
    /// reset in BeginRound.
    /// </summary>
    private bool _turnEndDebuffsTicked;

    public abstract int SpriteWidth { get; }

    public abstract int SpriteHeight { get; }

    public abstract int Id { get; }

    public abstract int Level { get; }

    protected GameFontType FloatingNumberFont
    {
      get
      {
        return GameFontType.MenuText;
      }
    }

    public bool FirstStrike { get; protected set; }

    protected bool HasReraise
    {
      get
      {
        // True if any active effect carries Reraise; Die then skips the slide-out animation that
        // removes the battler from the turn queue.
        return Enumerable.Any<StatusEffect>(this.StatusEffects, x => x.Reraise);
      }
    }

    /// <summary>
    /// Delegates tinting to the current animation; with no animation the getter returns the same
    /// mid-gray that SetAnimation assigns to each new animation, and the setter is ignored.
    /// </summary>
    public virtual Color Color
    {
      get
      {
        if (this.CurrentAnimation != null)
          return this.CurrentAnimation.Color;
        return new Color(0.5f, 0.5f, 0.5f, 1f);
      }
      set
      {
        if (this.CurrentAnimation == null)
          return;
        this.CurrentAnimation.Color = value;
      }
    }

    public bool Targetable { get; set; }

    public bool IncludeInTurnOrderWhenInvisible { get; set; }

    /// <summary>
    /// Keeps three things in step: the flag, the Unity GameObject's active state, and the current
    /// animation's visibility.
    /// </summary>
    public virtual bool Visible
    {
      get
      {
        return this._visible;
      }
      set
      {
        this._visible = value;
        // The cast to UnityEngine.Object uses Unity's overloaded equality, so a destroyed
        // GameObject also counts as null here.
        if ((UnityEngine.Object) this.GameObject != (UnityEngine.Object) null)
          this.GameObject.SetActive(value);
        if (this.CurrentAnimation == null)
          return;
        this.CurrentAnimation.Visible = value;
      }
    }

    public bool Dazed { get; set; }

    public virtual bool ExcludeTurnNextRound { get; set; }

    /// <summary>
    /// True as soon as any one effect reflects spells; effects are scanned in the order they were
    /// applied.
    /// </summary>
    public bool ReflectMagic
    {
      get
      {
        for (int index = 0; index < this.StatusEffects.Count; ++index)
        {
          if (this.StatusEffects[index].ReflectSpells)
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Requires both flags on the same effect; a reflect effect and a separate effect carrying only
    /// the second flag do not combine.
    /// </summary>
    public bool DontReflectSpellsAtCaster
    {
      get
      {
        for (int index = 0; index < this.StatusEffects.Count; ++index)
        {
          if (this.StatusEffects[index].ReflectSpells && this.StatusEffects[index].DontReflectSpellsAtCaster)
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Returns the callback from the first effect in list order that has one, without checking
    /// whether that effect reflects spells; null when none has one.
    /// </summary>
    public Action<Battler> ActionToPerformOnReflection
    {
      get
      {
        for (int index = 0; index < this.StatusEffects.Count; ++index)
        {
          if (this.StatusEffects[index].ActionToPerformOnReflection != null)
            return this.StatusEffects[index].ActionToPerformOnReflection;
        }
        return null;
      }
    }

    public bool IsChannelingUlt { get; set; }

    public CharacterStats BattlerStats { get; private set; }

    public int MinGold { get; set; }

    public int MaxGold { get; set; }

    public int Experience { get; set; }

    public int X { get; protected set; }

    public int Y { get; protected set; }

    public int Z { get; protected set; }

    public bool IsSilenced
    {
      get
      {
        return Enumerable.Any<StatusEffect>(this.StatusEffects, x => x.CannotUseSkills);
      }
    }

    /// <summary>
    /// A dead battler can never act; a living one can act only if no effect sets CannotAct.
    /// ApplyStatusEffect and RemoveStatusEffect compare this before and after a change to decide
    /// whether to refresh the turn queue display.
    /// </summary>
    public bool CanAct
    {
      get
      {
        if (!this.IsDead)
          return Enumerable.All<StatusEffect>(this.StatusEffects, x => !x.CannotAct);
        return false;
      }
    }

    public Texture2D TurnIcon { get; protected set; }

    public Rect TurnIconRect { get; set; }

    public Color TurnIconColor { get; protected set; }

    public Texture2D PlayerTurnWindowIcon { get; protected set; }

    protected int AttackAnimationId { get; set; }

    public BattlerAnimationType CurrentAnimationType { get; protected set; }

    protected BattlerAnimation AnimationSet { get; set; }

    public IAnimation CurrentAnimation { get; protected set; }

    protected bool SkipNextRegen { get; set; }

    public bool HasStrongDefense { get; protected set; }

    public bool HasElvenFocus
    {
      get
      {
        return Enumerable.Any<StatusEffect>(this.StatusEffects, x => x.StatusEffectType == StatusEffectType.ElvenFocus);
      }
    }

    /// <summary>
    /// Returns the renderer of the first active cell of the current animation, or null when the
    /// animation is not a BattleAnimation or has no cells yet.
    /// </summary>
    public SpriteRenderer Sprite
    {
      get
      {
        BattleAnimation battleAnimation = this.CurrentAnimation as BattleAnimation;
        if (battleAnimation == null || battleAnimation.ActiveCells.Count == 0)
          return null;
        return battleAnimation.ActiveCells[0].GetComponent<SpriteRenderer>();
      }
    }

    protected bool HasActiveEffectAnimations
    {
      get
      {
        return this._effectAnimations.Count > 0;
      }
    }

    protected List<FloatingNumber> FloatingNumbers { get; private set; }

    protected List<FloatingNumber> FloatingTexts { get; private set; }

    public bool IsDefending { get; private set; }

    public string Name { get; set; }

    public virtual bool IsDone { get; private set; }

    public bool WaitedLastTurn { get; protected set; }

    public bool Waiting { get; protected set; }

    /// <summary>
    /// Death is derived from HP alone, so any code that lowers Hp to zero or below makes the
    /// battler dead, even without Die being called.
    /// </summary>
    public bool IsDead
    {
      get
      {
        return this.BattlerStats.Hp <= 0;
      }
    }

    public List<StatusEffect> StatusEffects { get; private set; }

    public List<StatusEffectDisplay> StatusEffectDisplays { get; private set; }

    public List<Action> OnDieEvents { get; set; }

    public virtual TextAlignment SkillUseTextAlignment { get; protected set; }

    public virtual TextAlignment StatusEffectTextAlignment { get; protected set; }

    public virtual TextAlignment DamageNumbersAlignment { get; protected set; }

    public virtual int SkillUseTextX { get; set; }

    public virtual int SkillUseTextY { get; set; }

    public virtual int AddStatusEffectTextX { get; set; }

    public virtual int AddStatusEffectTextY { get; set; }

    public virtual int RemoveStatusEffectTextX { get; set; }

    public virtual int RemoveStatusEffectTextY { get; set; }

    public virtual int FeetAnimationX { get; set; }

    public virtual int FeetAnimationY { get; set; }

    public virtual int CenterAnimationX { get; set; }

    public virtual int CenterAnimationY { get; set; }

    public virtual int HeadAnimationX { get; set; }

    public virtual int HeadAnimationY { get; set; }

    public virtual int ScoutedTextX { get; set; }

    public virtual int ScoutedTextY { get; set; }

    public virtual int DamageNumberX { get; set; }

    public virtual int DamageNumberY { get; set; }

    public virtual int ChargeBarX { get; set; }

    public virtual int ChargeBarY { get; set; }

    public virtual int TargetCursorX { get; set; }

    public virtual int TargetCursorY { get; set; }

    /// <summary>
    /// Battlers created with HP above zero start at full HP; those created with zero or less stay
    /// dead. All collections are created here, so members may assume they are non-null.
    /// </summary>
    protected Battler(CharacterStats stats, string name, int x, int y, int z)
    {
      this._visible = true;
      this.BattlerStats = stats;
      if (this.BattlerStats.Hp > 0)
        this.BattlerStats.Hp = this.BattlerStats.MaxHp;
      this.StatusEffects = new List<StatusEffect>();
      this.StatusEffectDisplays = new List<StatusEffectDisplay>();
      this.FloatingNumbers = new List<FloatingNumber>();
      this.FloatingTexts = new List<FloatingNumber>();
      this._effectAnimations = new List<BattleAnimation>();
      this.CachedAnimations = new Dictionary<BattlerAnimationType, IAnimation>();
      this.OnDieEvents = new List<Action>();
      this.X = x;
      this.Y = y;
      this.Z = z;
      this.IncludeInTurnOrderWhenInvisible = true;
      this.Targetable = true;
    }

    public void ApplyEffectAnimation(int animationId)
    {
      // Plays one effect at the battler's position, one layer in front of its sprite (Z + 1); the
      // Linq lookup returns null if no database entry has the id.
      BattleAnimation battleAnimation = new BattleAnimation(GameScreen.BattleScreen, Enumerable.FirstOrDefault<Assets.Scripts.Data.Animation>(Database.Animations, x => x.Id == animationId), this.X, this.Y, this.Z + 1, this.GameObject, 0, 0, (List<IColorable>) null, 0, false, CustomSettings.FastBattleAnimations);
      this._effectAnimations.Add(battleAnimation);
    }

    /// <summary>
    /// Spends one charge on the first reflecting effect only, removing it if it is out of charges
    /// and marked to expire then, and then removes every effect flagged ExpireOnReflect. For
    /// example, an effect with 1 charge and ExpireWhenNoReflectChargesLeft drops to 0 and is
    /// removed after one reflection.
    /// </summary>
    public void ReflectSpell()
    {
      // Effects flagged ExpireOnReflect are gathered first and removed afterwards, so
      // StatusEffects is not changed while it is being indexed.
      List<StatusEffect> statusEffectList = new List<StatusEffect>();
      for (int index = 0; index < this.StatusEffects.Count; ++index)
      {
        if (this.StatusEffects[index].ReflectSpells)
        {
          --this.StatusEffects[index].ReflectSpellCharges;
          if (this.StatusEffects[index].ReflectSpellCharges <= 0 && this.StatusEffects[index].ExpireWhenNoReflectChargesLeft)
            this.RemoveStatusEffect(this.StatusEffects[index], false, false);
          // The break limits the charge cost to one effect even when several effects reflect.
          break;
        }
      }
      for (int index = 0; index < this.StatusEffects.Count; ++index)
      {
        if (this.StatusEffects[index].ExpireOnReflect)
          statusEffectList.Add(this.StatusEffects[index]);
      }
      for (int index = 0; index < statusEffectList.Count; ++index)
        this.RemoveStatusEffect(statusEffectList[index], false, false);
      this.ApplyEffectAnimation(675);
    }

    /// <summary>
    /// Puts the battler back into the turn order and applies a one-turn shield that cuts incoming
    /// damage to a quarter for the next 2 hits, expiring at the start of its next turn, whichever
    /// comes first.
    /// </summary>
    public virtual void Revive()
    {
      BattleScene.Instance.TurnQueue.AddBattler(this);
      this.ApplyStatusEffect(new StatusEffect("Protection", "Damage taken is reduced for 1 turn or the next 2 hits", StatusIcons.StatusEffectIcon_PostReviveTemporaryDamageShield, 1, false, (string[]) null)
      {
        IncomingDamageMultiplier = 0.25f,
        ExpireOnHitCount = 2,
        IsBeneficial = true,
        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
      }, true);
      this.SetAnimation(this.DefaultAnimation);
    }

    /// <summary>
    /// Called once per round. It clears the flags that stop effects from ticking twice within one
    /// round, clears Dazed, and regenerates MP for living battlers only.
    /// </summary>
    public virtual void BeginRound()
    {
      this._skipTickingStartTurnDebuffs = false;
      this._skipTickingEndTurnDebuffs = false;
      this._turnStartDebuffsTicked = false;
      this._turnEndDebuffsTicked = false;
      this.Dazed = false;
      if (this.IsDead)
        return;
      this.RegenMp();
    }

    /// <summary>
    /// Lets the scene run start-of-turn damage and heal without starting a turn; the flag it sets
    /// keeps BeginTurn from applying them again this round.
    /// </summary>
    public virtual void BeginTurnButOnlyTickDebuffs()
    {
      this.TickHpMpDebuffs();
    }

    /// <summary>
    /// With SkipNextRegen set, the normal regen is replaced by a fixed 35-point restore with its
    /// own effect, and the flag is consumed. Otherwise MpRegen is truncated to a whole number and
    /// added silently; only the summed MpPerTurn of effects shows a floating number. For example,
    /// MpRegen 4.7 adds 4, and effects giving 3 and 2 then show a restore of 5.
    /// </summary>
    protected void RegenMp()
    {
      if (this.SkipNextRegen)
      {
        this.ApplyEffectAnimation(275);
        this.RestoreMp(35);
        this.SkipNextRegen = false;
      }
      else
      {
        this.BattlerStats.Mp += (double) (int) this.BattlerStats.MpRegen;
        int amount = 0;
        using (List<StatusEffect>.Enumerator enumerator = this.StatusEffects.GetEnumerator())
        {
          while (enumerator.MoveNext())
            amount += enumerator.Current.MpPerTurn;
        }
        if (amount == 0)
          return;
        this.RestoreMp(amount);
      }
    }

    /// <summary>
    /// Sums every start-of-turn and Both effect into one net HP change, so damage and healing net
    /// out into a single number. For example, DamagePerTurn 10 plus HealPerTurn 4 gives -6, which
    /// becomes Damage(6). Only StartOfTurn effects age here; Both effects age in
    /// TickNonDamagingDebuffs. If any expiring effect has KillOnExpiration, the battler takes MaxHp
    /// damage instead, and the other expired effects and the net change are not applied.
    /// </summary>
    protected void TickHpMpDebuffs()
    {
      this._turnStartDebuffsTicked = true;
      int amount = 0;
      bool killOnExpiration = false;
      List<StatusEffect> statusEffectList = new List<StatusEffect>();
      foreach (StatusEffect statusEffect in this.StatusEffects)
      {
        if (statusEffect.StatusEffectExpirationTime == StatusEffectExpirationTime.StartOfTurn || statusEffect.StatusEffectExpirationTime == StatusEffectExpirationTime.Both)
        {
          amount = amount - statusEffect.DamagePerTurn + statusEffect.HealPerTurn;
          if (statusEffect.StatusEffectExpirationTime != StatusEffectExpirationTime.Both)
          {
            // A freshly applied effect can set SkipTickingThisTurn so the turn it lands on is not
            // counted toward its duration.
            if (statusEffect.SkipTickingThisTurn)
            {
              statusEffect.SkipTickingThisTurn = false;
            }
            else
            {
              statusEffect.TurnsActive++;
              // An effect with Duration 2 is removed on the tick where TurnsActive reaches 2.
              if (statusEffect.TurnsActive >= statusEffect.Duration)
              {
                if (statusEffect.KillOnExpiration)
                  killOnExpiration = true;
                statusEffectList.Add(statusEffect);
              }
            }
          }
        }
      }
      if (killOnExpiration)
      {
        // The damage bypasses invulnerability (ignoreInvulnerability is true) and cannot remove
        // effects, so the kill is not blocked by a shield effect.
        this.Damage(this.BattlerStats.MaxHp, false, false, true, false, false);
      }
      else
      {
        foreach (StatusEffect effect in statusEffectList)
          this.RemoveStatusEffect(effect, false, false);
        if (amount == 0)
          return;
        if (amount > 0)
          this.Heal(amount, false, false);
        else
          this.Damage(amount * -1, false, false, false, false, false);
      }
    }

    /// <summary>
    /// Ages every effect not bound to the start of turn (EndOfTurn and Both), with the same
    /// skip-one-tick rule. Expired effects are collected and removed after the loop, because
    /// removal changes StatusEffects.
    /// </summary>
    protected void TickNonDamagingDebuffs()
    {
      this._turnEndDebuffsTicked = true;
      List<StatusEffect> statusEffectList = new List<StatusEffect>();
      foreach (StatusEffect statusEffect in this.StatusEffects)
      {
        if (statusEffect.StatusEffectExpirationTime != StatusEffectExpirationTime.StartOfTurn)
        {
          if (statusEffect.SkipTickingThisTurn)
          {
            statusEffect.SkipTickingThisTurn = false;
          }
          else
          {
            statusEffect.TurnsActive++;
            if (statusEffect.TurnsActive >= statusEffect.Duration)
              statusEffectList.Add(statusEffect);
          }
        }
      }
      foreach (StatusEffect effect in statusEffectList)
        this.RemoveStatusEffect(effect, false, false);
    }

    public void DodgeAttack()
    {
      this.ApplyEffectAnimation(672);
      this.ShowFloatingText(this.DamageNumberX, this.DamageNumberY, "Dodge", SystemColor.ColorDefault, FloatingTextAnimation.Bounce, (Sprite) null, false, false, GameFontType.BattleText);
    }

    /// <summary>
    /// An amount of zero means a miss: a dodge for living targets, and nothing for dead ones.
    /// Otherwise, invulnerability turns the hit into 0 (still shown); the first lethal hit on a
    /// player can be survived once per battle at 1 HP; and a lethal hit calls Die. A non-lethal hit
    /// may expire block-bound and hit-count effects and applies on-hit stat modifiers.
    /// </summary>
    public virtual void Damage(int amount, bool isCritical = false, bool isBlocked = false, bool canRemoveDebuffs = true, bool ignoreInvulnerability = false, bool isUltimate = false)
    {
      if (amount == 0)
      {
        if (this.IsDead)
          return;
        this.DodgeAttack();
      }
      else
      {
        if (!ignoreInvulnerability && Enumerable.Any<StatusEffect>(this.StatusEffects, x => x.Invulnerability))
          amount = 0;
        // Checks the scene-wide flag and clears it, so only one lethal hit per battle is survived,
        // across all player battlers.
        if (amount >= this.BattlerStats.Hp && BattleScene.Instance.PlayerSurviveFirstDeath && this is PlayerBattler)
        {
          BattleScene.Instance.PlayerSurviveFirstDeath = false;
          this.BattlerStats.Hp = 1;
        }
        else
          this.BattlerStats.Hp -= amount;
        if (isCritical)
          this.ApplyEffectAnimation(782);
        SystemColor color = isCritical ? SystemColor.CriticalNumber : (isUltimate ? SystemColor.UltimateNumber : SystemColor.ColorDefault);
        GameFontType font = isUltimate ? GameFontType.UltimateText : GameFontType.BattleText;
        this.ShowFloatingNumber(amount.ToString(), color, false, false, font);
        if (isBlocked)
          this.ApplyEffectAnimation(671);
        if (this.BattlerStats.Hp <= 0)
        {
          this.Die();
        }
        else
        {
          if (!canRemoveDebuffs)
            return;
          List<StatModifier> statModifierList = new List<StatModifier>();
          List<StatusEffect> statusEffectList = new List<StatusEffect>();
          for (int index = 0; index < this.StatusEffects.Count; ++index)
          {
            // ExpireOnBlock takes priority; an effect removed by the block is not also counted as
            // a hit.
            if (this.StatusEffects[index].ExpireOnBlock && isBlocked)
            {
              statusEffectList.Add(this.StatusEffects[index]);
            }
            else if (this.StatusEffects[index].ExpireOnHitCount > 0 && amount > 0)
            {
              // Once one effect of a given name is queued, later effects with the same name are
              // skipped for this hit, so a stack loses at most one instance per hit. The continue
              // also skips their on-hit modifier.
              bool alreadyQueued = false;
              for (int queuedIndex = 0; queuedIndex < statusEffectList.Count; ++queuedIndex)
              {
                if (statusEffectList[queuedIndex].Name == this.StatusEffects[index].Name)
                {
                  alreadyQueued = true;
                  break;
                }
              }
              if (alreadyQueued)
                continue;
              --this.StatusEffects[index].ExpireOnHitCount;
              if (this.StatusEffects[index].ExpireOnHitCount <= 0)
                statusEffectList.Add(this.StatusEffects[index]);
            }
            if (this.StatusEffects[index].StatModifierToApplyOnHit != null)
              statModifierList.Add(this.StatusEffects[index].StatModifierToApplyOnHit);
          }
          // Removes exactly one queued effect per name, choosing the one with the fewest turns
          // left (Duration - TurnsActive). For example, queued copies with 3 and 1 turns left
          // remove the 1-turn copy.
          while (statusEffectList.Count > 0)
          {
            StatusEffect effectToRemove = statusEffectList[0];
            List<StatusEffect> sameNameEffects = Enumerable.ToList<StatusEffect>(Enumerable.Where<StatusEffect>(statusEffectList, x => x.Name == effectToRemove.Name));
            if (sameNameEffects.Count > 0)
              effectToRemove = Enumerable.First<StatusEffect>(Enumerable.OrderBy<StatusEffect, int>(sameNameEffects, x => x.Duration - x.TurnsActive));
            foreach (StatusEffect statusEffect in sameNameEffects)
              statusEffectList.Remove(statusEffect);
            this.RemoveStatusEffect(effectToRemove, false, false);
          }
          // Each on-hit modifier becomes a beneficial effect lasting 999 turns and carries over
          // only the multipliers and stacking flag of the modifier.
          foreach (StatModifier statModifier in statModifierList)
            this.ApplyStatusEffect(new StatusEffect(statModifier.Name, statModifier.Description, statModifier.IconRect, 999, false, statModifier.DescriptionParameters)
            {
              ActualAgilityMultiplier = statModifier.ActualAgilityMultiplier,
              ActualPowerMultiplier = statModifier.ActualPowerMultiplier,
              ActualPhysicalDamageMultiplier = statModifier.ActualPhysicalDamageMultiplier,
              ActualMagicalDamageMultiplier = statModifier.ActualMagicalDamageMultiplier,
              IsStackable = statModifier.IsStackable,
              IsBeneficial = true
            }, true);
        }
      }
    }

    /// <summary>
    /// Dead targets are healed only when canRevive is true; when the heal lifts HP above zero,
    /// Revive runs before the number is shown. A plain heal does not clamp HP to MaxHp here.
    /// </summary>
    public virtual void Heal(int amount, bool isCrit = false, bool canRevive = false)
    {
      if (this.IsDead && !canRevive)
        return;
      bool isDead = this.IsDead;
      this.BattlerStats.Hp += amount;
      if (!this.IsDead & isDead)
        this.Revive();
      this.ShowFloatingNumber(amount.ToString(), SystemColor.ColorHeal, false, false, GameFontType.BattleText);
    }

    /// <summary>
    /// Berserker MP is shown as localized rage text; doNotLocalize stops the already localized
    /// string from being localized again.
    /// </summary>
    public virtual void RestoreMp(int amount)
    {
      if (this.IsDead)
        return;
      SystemColor color = SystemColor.ColorMp;
      string number = amount.ToString();
      bool doNotLocalize = false;
      if (this.BattlerStats.SpecializationClass == CharacterSpecializationClass.Berserker)
      {
        color = SystemColor.RageBarRed;
        number = Localization.Localize("{0} Rage", amount.ToString());
        doNotLocalize = true;
      }
      this.BattlerStats.Mp += (double) amount;
      this.ShowFloatingNumber(number, color, doNotLocalize, false, GameFontType.BattleText);
    }

    /// <summary>
    /// Registers the effect both in StatusEffects and as a stat modifier on BattlerStats. It merges
    /// stackable effects into an existing display with the same name, and reselects the default
    /// animation because effects can change it, as with reflect or Elven Focus. The turn queue is
    /// touched only when it exists.
    /// </summary>
    public virtual void ApplyStatusEffect(StatusEffect effect, bool showFloatingText = true)
    {
      // CanAct is captured before the add, so the queue display is refreshed only when this effect
      // changes whether the battler can act.
      bool canAct = this.CanAct;
      this.StatusEffects.Add(effect);
      this.BattlerStats.StatModifiers.Add(effect);
      if (!effect.DontShowInStatusEffectsList)
      {
        StatusEffectDisplay statusEffectDisplay = null;
        // Non-stackable effects, and stackable ones with no matching display, each get their own
        // StatusEffectDisplay, so two non-stackable effects with one name show two icons.
        if (effect.IsStackable)
        {
          for (int index = 0; index < this.StatusEffectDisplays.Count; ++index)
          {
            if (this.StatusEffectDisplays[index].PrimaryEffect.Name == effect.Name)
            {
              this.StatusEffectDisplays[index].AddStack(effect);
              statusEffectDisplay = this.StatusEffectDisplays[index];
              break;
            }
          }
        }
        if (statusEffectDisplay == null)
        {
          statusEffectDisplay = new StatusEffectDisplay(effect);
          this.StatusEffectDisplays.Add(statusEffectDisplay);
        }
        if (showFloatingText)
          this.ShowAddStatusEffectText(statusEffectDisplay != null ? statusEffectDisplay.IconSprite : null, effect.Name, effect.IsBeneficial);
      }
      if (this.CurrentAnimationType != this.DefaultAnimation)
        this.SetAnimation(this.DefaultAnimation);
      if (BattleScene.Instance.TurnQueue == null)
        return;
      // Speed-affecting effects change the order of the next round, so every position is
      // recomputed.
      if (effect.AffectsSpeed)
        BattleScene.Instance.TurnQueue.RecalculateAllNextRoundPositions();
      if (canAct == this.CanAct)
        return;
      BattleScene.Instance.TurnQueue.RefreshDisplay();
    }

    /// <summary>
    /// Applies the effect's on-expire HP and MP grants, then detaches it from both lists and from
    /// its display. The display is disposed once its stacks reach zero. For living battlers it also
    /// chains StatModifierToApplyOnExpire, shows removal text, and refreshes turn order. Null is
    /// ignored.
    /// </summary>
    public virtual void RemoveStatusEffect(StatusEffect effect, bool removeAllStacks = false, bool dontShowFloatingText = false)
    {
      if (effect == null)
        return;
      bool canAct = this.CanAct;
      // The on-expire grants run before the effect is removed; Heal uses canRevive false, so they
      // cannot revive a dead battler.
      if (effect.OnExpireInstantHpAmount > 0)
        this.Heal(effect.OnExpireInstantHpAmount, false, false);
      if (effect.OnExpireInstantMpAmount > 0)
        this.RestoreMp(effect.OnExpireInstantMpAmount);
      this.StatusEffects.Remove(effect);
      this.BattlerStats.StatModifiers.Remove(effect);
      // The display is found by effect name, so removing one stack of a named effect affects the
      // shared icon for that name.
      StatusEffectDisplay statusEffectDisplay = Enumerable.FirstOrDefault<StatusEffectDisplay>(this.StatusEffectDisplays, x => x.PrimaryEffect.Name == effect.Name);
      if (statusEffectDisplay != null)
      {
        if (removeAllStacks)
          statusEffectDisplay.RemoveAllStacks();
        else
          statusEffectDisplay.RemoveStack(effect);
      }
      if (statusEffectDisplay != null && statusEffectDisplay.Stacks <= 0)
      {
        statusEffectDisplay.Dispose();
        this.StatusEffectDisplays.Remove(statusEffectDisplay);
        if (this.CurrentAnimationType != this.DefaultAnimation)
          this.SetAnimation(this.DefaultAnimation);
      }
      // A dead battler gets no follow-up modifier, removal text or turn-order update.
      if (this.IsDead)
        return;
      if (effect.StatModifierToApplyOnExpire != null)
        this.ApplyStatusEffect(effect.StatModifierToApplyOnExpire, true);
      // The removal text is suppressed while text with the same wording is still floating, so an
      // effect expiring as it is announced does not show duplicates.
      if (!dontShowFloatingText && Enumerable.All<FloatingNumber>(this.FloatingNumbers, x => x.Text != effect.Name) && Enumerable.All<FloatingNumber>(this.FloatingTexts, x => x.Text != effect.Name))
        this.ShowRemoveStatusEffectText(statusEffectDisplay != null ? statusEffectDisplay.IconSprite : null, effect.Name);
      if (!this.IsDead && effect.AffectsSpeed)
        BattleScene.Instance.TurnQueue.RecalculateAllNextRoundPositions();
      if (canAct == this.CanAct)
        return;
      BattleScene.Instance.TurnQueue.RefreshDisplay();
    }

    /// <summary>
    /// Skill names are anchored at SkillUseTextX. Right alignment uses x as is, Left shifts by the
    /// full text width, and other values shift by half. For example, x 200 with width 40 gives 160
    /// for Left and 180 for centered. These texts go into FloatingTexts and do not stack with
    /// damage numbers.
    /// </summary>
    public void ShowSkillUseText(string text)
    {
      int x = this.SkillUseTextX;
      if (this.SkillUseTextAlignment != TextAlignment.Right)
      {
        int width = GameFont.MeasureStringWidth(text, GameFontType.BattleText, true);
        x -= this.SkillUseTextAlignment == TextAlignment.Left ? width : width / 2;
      }
      this.FloatingTexts.Add(new ImmovableFloatingNumber(x, this.SkillUseTextY, this.SkillUseTextY, SystemColor.ColorCritical, text));
    }

    /// <summary>
    /// Places free-form text at the scouted-text anchor, using the skill text alignment rules, then
    /// sends it through the stacking placement shared with damage numbers.
    /// </summary>
    public void ShowFloatingText(string text, SystemColor color, FloatingTextAnimation animation)
    {
      int x = this.ScoutedTextX;
      if (this.SkillUseTextAlignment != TextAlignment.Right)
      {
        int width = GameFont.MeasureStringWidth(text, GameFontType.BattleText, true);
        x -= this.SkillUseTextAlignment == TextAlignment.Left ? width : width / 2;
      }
      this.ShowFloatingText(x, this.ScoutedTextY, text, color, animation, (Sprite) null, false, false, GameFontType.BattleText);
    }

    /// <summary>
    /// The width used for alignment includes the icon's width, so the icon and the name are
    /// positioned as one unit.
    /// </summary>
    public void ShowAddStatusEffectText(Sprite icon, string text, bool effectIsBeneficial)
    {
      int x = this.AddStatusEffectTextX;
      if (this.StatusEffectTextAlignment != TextAlignment.Right)
      {
        int width = ((UnityEngine.Object) icon == (UnityEngine.Object) null ? 0 : (int) icon.rect.width) + GameFont.MeasureStringWidth(text, GameFontType.BattleText, true);
        x -= this.StatusEffectTextAlignment == TextAlignment.Left ? width : width / 2;
      }
      this.ShowFloatingText(x, this.AddStatusEffectTextY, text, effectIsBeneficial ? SystemColor.StatusEffectBeneficial : SystemColor.StatusEffectHarmful, FloatingTextAnimation.StaticWithFade, icon, false, false, GameFontType.BattleText);
    }

    public void ShowRemoveStatusEffectText(Sprite icon, string text)
    {
      int x = this.RemoveStatusEffectTextX;
      if (this.StatusEffectTextAlignment != TextAlignment.Right)
      {
        int width = ((UnityEngine.Object) icon == (UnityEngine.Object) null ? 0 : (int) icon.rect.width) + GameFont.MeasureStringWidth(text, GameFontType.BattleText, true);
        x -= this.StatusEffectTextAlignment == TextAlignment.Left ? width : width / 2;
      }
      this.ShowFloatingText(x, this.RemoveStatusEffectTextY, text, SystemColor.ColorDisabled, FloatingTextAnimation.StaticWithFade, icon, false, false, GameFontType.BattleText);
    }

    /// <summary>
    /// Damage and heal numbers are measured with the battle font and shifted by
    /// DamageNumbersAlignment in the same way as skill text, then bounce.
    /// </summary>
    public virtual void ShowFloatingNumber(string number, SystemColor color, bool doNotLocalize = false, bool noTextShadow = false, GameFontType font = GameFontType.BattleText)
    {
      int x = this.DamageNumberX;
      if (this.DamageNumbersAlignment != TextAlignment.Right)
      {
        int width = GameFont.MeasureStringWidth(number, GameFontType.BattleText, false);
        x -= this.DamageNumbersAlignment == TextAlignment.Left ? width : width / 2;
      }
      this.ShowFloatingText(x, this.DamageNumberY, number, color, FloatingTextAnimation.Bounce, (Sprite) null, noTextShadow, doNotLocalize, font);
    }

    /// <summary>
    /// Texts launched from the same anchor y are stacked: the new text starts at the smallest
    /// current Y of any live text from that anchor, or at y if none exists. For example, from y 100
    /// with live texts at 90 and 80, the new text starts at 80.
    /// </summary>
    protected virtual void ShowFloatingText(int x, int y, string text, SystemColor color, FloatingTextAnimation animation, Sprite icon = null, bool noTextShadow = false, bool doNotLocalize = false, GameFontType font = GameFontType.BattleText)
    {
      int numberY = y;
      for (int index = 0; index < this.FloatingNumbers.Count; ++index)
      {
        if ((double) this.FloatingNumbers[index].NumberSetStartingY == (double) y && (double) this.FloatingNumbers[index].Y <= (double) numberY)
          numberY = (int) this.FloatingNumbers[index].Y;
      }
      this.FloatingNumbers.Add(new FloatingNumber(x, numberY, y, color, text, icon, animation, noTextShadow, doNotLocalize, font));
    }

    /// <summary>
    /// Forces HP to exactly 0 and runs every death callback. Unless a Reraise effect is active, it
    /// then queues the slide-out that removes the battler from the turn display.
    /// </summary>
    public virtual void Die()
    {
      this.BattlerStats.Hp = 0;
      foreach (Action onDieEvent in this.OnDieEvents)
        onDieEvent();
      if (this.HasReraise)
        return;
      BattleScene.Instance.TurnQueue.QueueAnimation(TurnAnimationType.SlideDownAndFadeOut, this);
    }

    public virtual void Defend()
    {
      this.IsDefending = true;
    }

    public void UseSkill(BattleScene battle, BattleSkill skill, bool darkenScreen = true)
    {
      this.UseSkill(battle, skill, (Battler[]) null, darkenScreen);
    }

    /// <summary>
    /// Order matters here. The skill starts before MP is spent (clamped at 0). The cooldown is
    /// stored as one more than Cooldown, so Cooldown 2 becomes 3. Ultimates also consume the
    /// scene's ult charge. _skillInUse makes UpdateTurn pause until UpdateTurnParallel sees the
    /// skill stop casting.
    /// </summary>
    public virtual void UseSkill(BattleScene battle, BattleSkill skill, Battler[] targets, bool darkenScreen = true)
    {
      if (darkenScreen)
        battle.DarkenScreenForSkill();
      this._skillInUse = skill;
      // The battler switches to its own skill-use pose only when the skill has no casting
      // animation and does not hide the caster.
      if (!skill.HideCasterDuringCastingAnimation && !skill.HasCastingAnimation)
        this.SetAnimation(BattlerAnimationType.SkillUse);
      skill.Use(targets, darkenScreen ? 1 : 0);
      this.ShowSkillUseText(skill.Name);
      this.BattlerStats.Mp -= (double) skill.MpCost;
      if (this.BattlerStats.Mp < 0.0)
        this.BattlerStats.Mp = 0.0;
      if (skill.Cooldown > 0)
        skill.CooldownRemaining = skill.Cooldown + 1;
      if (!skill.IsUltimate)
        return;
      battle.UltManager.SpendUlt();
    }

    public void UseItem(BattleScene battle, EquippableItem item, Battler[] targets)
    {
      // Without the relic goblet the item is always consumed. With it, Random.Range(0, 100)
      // returns 0–99, so values below 80 consume the item: 80% of uses spend it and 20% keep it.
      if (!MainData.PlayerData.HasRelicGoblet || UnityEngine.Random.Range(0, 100) < 80)
        MainData.PlayerData.RemoveItem(item.Id, 1);
      ItemSkill itemSkill = ItemFactory.GetItemSkill(this, item, this.GetAnimationId(BattlerAnimationType.Item));
      this.UseSkill(battle, itemSkill, targets, true);
    }

    /// <summary>
    /// A battler still due to act this round is pushed to the end of this round; otherwise it is
    /// pushed to the end of the next round.
    /// </summary>
    public void Daze()
    {
      this.Dazed = true;
      if (BattleScene.Instance.TurnQueue.CurrentRoundContainsBattler(this))
        BattleScene.Instance.TurnQueue.QueueAnimation(TurnAnimationType.MoveToEndOfCurrentRound, this);
      else
        BattleScene.Instance.TurnQueue.QueueAnimation(TurnAnimationType.MoveToEndOfNextRound, this);
    }

    /// <summary>
    /// Moves the battler to the end of the current round and sets both skip flags. Start-of-turn
    /// effects then do not tick again when the turn resumes, and end-of-turn effects tick once, at
    /// the end of the resumed turn.
    /// </summary>
    public void Wait()
    {
      this.Waiting = true;
      BattleScene.Instance.TurnQueue.QueueAnimation(TurnAnimationType.MoveToEndOfCurrentRound, this);
      this._skipTickingStartTurnDebuffs = true;
      this._skipTickingEndTurnDebuffs = true;
    }

    /// <summary>
    /// Does nothing when the type is already current or when no animation exists for it, so the
    /// previous animation keeps playing. None hides the battler instead. A new animation is
    /// restarted from its first frame, takes the battler's visibility and starts with the neutral
    /// gray tint.
    /// </summary>
    public void SetAnimation(BattlerAnimationType animType)
    {
      if (this.CurrentAnimation != null && this.CurrentAnimationType == animType)
        return;
      if (animType == BattlerAnimationType.None)
      {
        this.Visible = false;
      }
      else
      {
        IAnimation cachedAnimation = this.GetCachedAnimation(animType);
        if (cachedAnimation == null)
          return;
        if (this.CurrentAnimation != null && this.CurrentAnimation is BattleAnimation)
          (this.CurrentAnimation as BattleAnimation).Visible = false;
        this.CurrentAnimation = cachedAnimation;
        if (cachedAnimation is BattleAnimation)
        {
          BattleAnimation battleAnimation = cachedAnimation as BattleAnimation;
          battleAnimation.Reset();
          battleAnimation.Loop = this.IsLoopingAnimation(animType);
        }
        if (this.CurrentAnimation != null)
          this.CurrentAnimation.Visible = this.Visible;
        cachedAnimation.Color = new Color(0.5f, 0.5f, 0.5f, 1f);
        this.CurrentAnimationType = animType;
      }
    }

    /// <summary>
    /// Priority order, highest first: escaped, dead, channeling an ultimate, Elven Focus,
    /// defending, reflecting, and otherwise idle.
    /// </summary>
    public BattlerAnimationType DefaultAnimation
    {
      get
      {
        if (this._escaped)
          return BattlerAnimationType.None;
        if (this.IsDead)
          return BattlerAnimationType.Dead;
        if (this.IsChannelingUlt)
          return BattlerAnimationType.SkillUse;
        if (this.HasElvenFocus)
          return BattlerAnimationType.Empowered;
        if (this.IsDefending)
          return BattlerAnimationType.Defending;
        if (this.ReflectMagic)
          return BattlerAnimationType.Reflect;
        return BattlerAnimationType.IdleStance;
      }
    }

    /// <summary>
    /// Reflect uses a fixed id per specialization and Attack uses AttackAnimationId. Any other type
    /// indexes the animation set's base_data by its enum value, and 0 means no animation.
    /// </summary>
    protected virtual int GetAnimationId(BattlerAnimationType animType)
    {
      int animationId = 0;
      if (animType == BattlerAnimationType.Reflect)
        animationId = this.BattlerStats.SpecializationClass != CharacterSpecializationClass.Berserker ? 53 : 515;
      else if (animType == BattlerAnimationType.Attack)
        animationId = this.AttackAnimationId;
      else
        animationId = this.AnimationSet == null || this.AnimationSet.base_data.Length <= (int) animType ? 0 : this.AnimationSet.base_data[(int) animType].animation_id;
      return animationId;
    }

    /// <summary>
    /// Only ids above 0 are built and cached; a type with no animation returns null and is looked
    /// up again on every request.
    /// </summary>
    protected virtual IAnimation GetCachedAnimation(BattlerAnimationType animType)
    {
      IAnimation animation = null;
      if (this.CachedAnimations.ContainsKey(animType))
        animation = this.CachedAnimations[animType];
      else
      {
        int id = this.GetAnimationId(animType);
        if (id > 0)
        {
          // Fast-animation mode is applied only to types that CanAnimationBeSpedUp allows, so idle
          // and status poses keep normal speed.
          animation = new BattleAnimation(GameScreen.BattleScreen, Enumerable.FirstOrDefault<Assets.Scripts.Data.Animation>(Database.Animations, x => x.Id == id), this.X, this.Y, this.Z, this.GameObject, 0, 0, (List<IColorable>) null, 0, false, this.CanAnimationBeSpedUp(animType) && CustomSettings.FastBattleAnimations);
          this.CachedAnimations[animType] = animation;
        }
      }
      return animation;
    }

    protected bool CanAnimationBeSpedUp(BattlerAnimationType animationType)
    {
      switch (animationType)
      {
        case BattlerAnimationType.IdleStance:
        case BattlerAnimationType.Dead:
        case BattlerAnimationType.Victory:
        case BattlerAnimationType.Defending:
        case BattlerAnimationType.BadStatus:
        case BattlerAnimationType.Empowered:
          return false;
        default:
          return true;
      }
    }

    /// <summary>
    /// The listed idle and status poses loop, as does Reflect. Defending loops only while
    /// IsDefending is true. Every other type plays once, and UpdateAnimations then switches back to
    /// the default.
    /// </summary>
    private bool IsLoopingAnimation(BattlerAnimationType animType)
    {
      if (animType != BattlerAnimationType.BadStatus && animType != BattlerAnimationType.Dead && !(animType == BattlerAnimationType.Defending && this.IsDefending) && animType != BattlerAnimationType.Empowered && animType != BattlerAnimationType.Frozen && animType != BattlerAnimationType.IdleStance && animType != BattlerAnimationType.Oiled && animType != BattlerAnimationType.Shocked && animType != BattlerAnimationType.Stunned && animType != BattlerAnimationType.Victory)
        return animType == BattlerAnimationType.Reflect;
      return true;
    }

    /// <summary>
    /// PhaseOut plays once; when it finishes, UpdateAnimations hides the battler instead of
    /// returning to a default pose.
    /// </summary>
    public void Escape()
    {
      this._escaped = true;
      this.SetAnimation(BattlerAnimationType.PhaseOut);
    }

    /// <summary>
    /// Called every frame. It advances floating numbers, floating texts and effect overlays, then
    /// disposes finished ones after each loop so the lists are not changed while iterating. When
    /// the main animation finishes, it hides an escaped battler or falls back to the default
    /// animation.
    /// </summary>
    public virtual void UpdateAnimations()
    {
      List<FloatingNumber> expiredFloatingNumbers = new List<FloatingNumber>();
      for (int index = 0; index < this.FloatingNumbers.Count; ++index)
      {
        this.FloatingNumbers[index].Update();
        if (this.FloatingNumbers[index].Expired)
          expiredFloatingNumbers.Add(this.FloatingNumbers[index]);
      }
      foreach (FloatingNumber floatingNumber in expiredFloatingNumbers)
      {
        this.FloatingNumbers.Remove(floatingNumber);
        floatingNumber.Dispose();
      }
      List<FloatingNumber> expiredFloatingTexts = new List<FloatingNumber>();
      for (int index = 0; index < this.FloatingTexts.Count; ++index)
      {
        this.FloatingTexts[index].Update();
        if (this.FloatingTexts[index].Expired)
          expiredFloatingTexts.Add(this.FloatingTexts[index]);
      }
      foreach (FloatingNumber floatingNumber in expiredFloatingTexts)
      {
        this.FloatingTexts.Remove(floatingNumber);
        floatingNumber.Dispose();
      }
      List<BattleAnimation> battleAnimationList = new List<BattleAnimation>();
      foreach (BattleAnimation effectAnimation in this._effectAnimations)
      {
        effectAnimation.Update();
        if (effectAnimation.IsDone)
          battleAnimationList.Add(effectAnimation);
      }
      foreach (BattleAnimation battleAnimation in battleAnimationList)
      {
        battleAnimation.Dispose();
        this._effectAnimations.Remove(battleAnimation);
      }
      foreach (StatusEffectDisplay statusEffectDisplay in this.StatusEffectDisplays)
        statusEffectDisplay.Update();
      if (this.CurrentAnimation == null)
        return;
      this.CurrentAnimation.Update();
      if (!this.CurrentAnimation.IsDone)
        return;
      if (this._escaped)
        this.Visible = false;
      else
        this.SetAnimation(this.DefaultAnimation);
    }

    /// <summary>
    /// Starts the battler's turn: clears IsDone and the end-tick skip, records whether the previous
    /// turn was a wait, and drops the defend stance. It runs per-turn effect actions, then
    /// start-of-turn ticks. A dead battler ends the turn at once. A battler that cannot act shows
    /// Stunned and ends the turn at once. Otherwise the decision phase is armed for the next
    /// UpdateTurn.
    /// </summary>
    public void BeginTurn()
    {
      this.IsDone = false;
      this._skipTickingEndTurnDebuffs = false;
      if (this.Waiting)
      {
        this.Waiting = false;
        this.WaitedLastTurn = true;
      }
      else
        this.WaitedLastTurn = false;
      if (this.IsDefending)
      {
        this.IsDefending = false;
        this.SetAnimation(this.DefaultAnimation);
      }
      // Effects with per-turn actions are collected first, because an action may add or remove
      // effects while the list would be indexed.
      List<StatusEffect> statusEffectList = new List<StatusEffect>();
      for (int index = 0; index < this.StatusEffects.Count; ++index)
      {
        if (this.StatusEffects[index].ActionToInvokePerTurn != null)
          statusEffectList.Add(this.StatusEffects[index]);
      }
      for (int index = 0; index < statusEffectList.Count; ++index)
        statusEffectList[index].ActionToInvokePerTurn(this, statusEffectList[index]);
      if (!this._skipTickingStartTurnDebuffs && !this._turnStartDebuffsTicked)
        this.TickHpMpDebuffs();
      if (this.IsDead)
      {
        this.FinishTakingTurn();
      }
      else
      {
        if (!this.CanAct)
        {
          this.ShowFloatingText(this.DamageNumberX, this.DamageNumberY, "Stunned", SystemColor.ColorDefault, FloatingTextAnimation.Bounce, (Sprite) null, false, false, GameFontType.BattleText);
          this.FinishTakingTurn();
        }
        else
          this._takeTurnNextUpdate = true;
      }
    }

    protected virtual void BeginTakingTurn()
    {
    }

    protected virtual void UpdateTakingTurn()
    {
    }

    /// <summary>
    /// Ends the turn after a 0.15-second pause, counted down in UpdateTurn, so the last texts and
    /// animations are briefly visible.
    /// </summary>
    protected void FinishTakingTurn()
    {
      this._postTurnDelayTimeRemaining = 0.15f;
      this._endTurnNextUpdate = true;
    }

    /// <summary>
    /// Runs end-of-turn effect ticking for living battlers unless it was skipped or already done.
    /// It slides the battler off the turn display unless it is waiting (already re-queued) or dead
    /// (Die queued its own removal), then marks the turn done.
    /// </summary>
    private void EndTurn()
    {
      this._endTurnNextUpdate = false;
      if (!this.IsDead && !this._skipTickingEndTurnDebuffs && !this._turnEndDebuffsTicked)
        this.TickNonDamagingDebuffs();
      if (!this.Waiting && !this.IsDead)
        BattleScene.Instance.TurnQueue.QueueAnimation(TurnAnimationType.SlideLeftAndRemove, this);
      this.IsDone = true;
    }

    /// <summary>
    /// Runs alongside UpdateTurn. Once the active skill stops casting, it clears the skill,
    /// restores the default pose and undoes the screen darkening from UseSkill.
    /// </summary>
    public void UpdateTurnParallel()
    {
      if (this._skillInUse == null)
        return;
      this._skillInUse.Update();
      if (this._skillInUse.IsCasting)
        return;
      this._skillInUse = null;
      this.SetAnimation(this.DefaultAnimation);
      BattleScene.Instance.LightenScreenAfterSkill();
    }

    /// <summary>
    /// Per-frame turn state machine. It does nothing while a skill is casting. Otherwise it calls
    /// BeginTakingTurn once, then UpdateTakingTurn each frame until FinishTakingTurn; after that it
    /// counts down the post-turn delay and calls EndTurn.
    /// </summary>
    public void UpdateTurn()
    {
      if (this._skillInUse != null)
        return;
      if (this._takeTurnNextUpdate)
      {
        this._takeTurnNextUpdate = false;
        this.BeginTakingTurn();
      }
      else
      {
        if (this._endTurnNextUpdate)
        {
          if ((double) this._postTurnDelayTimeRemaining > 0.0)
            this._postTurnDelayTimeRemaining -= GameTime.DeltaTime;
          else
            this.EndTurn();
        }
        else
          this.UpdateTakingTurn();
      }
    }

    /// <summary>
    /// Destroys the battler's GameObject and disposes every floating text, status display and
    /// cached animation; effect overlays still in _effectAnimations are not disposed here.
    /// </summary>
    public virtual void Dispose()
    {
      UnityEngine.Object.Destroy((UnityEngine.Object) this.GameObject);
      this.FloatingNumbers.ForEach(x => x.Dispose());
      this.FloatingTexts.ForEach(x => x.Dispose());
      foreach (StatusEffectDisplay statusEffectDisplay in this.StatusEffectDisplays)
        statusEffectDisplay.Dispose();
      foreach (BattlerAnimationType key in this.CachedAnimations.Keys)
        this.CachedAnimations[key].Dispose();
    }
  }
}
