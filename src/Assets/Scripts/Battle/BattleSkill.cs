/*
 * Runs one use of a battle skill frame by frame and provides the damage, heal, MP and status
 * helpers its subclasses apply. The constructor resolves which casting, main and per-target
 * animations the skill plays and on which frames their payloads fire. Use records the targets and
 * either starts right away or waits a number of frames. Update then advances an optional delay,
 * the casting animation, the main animation and the per-target animations, calling the overridable
 * payload hooks on their frames. The shared Targets list is changed along the way by spell
 * reflection, sorting and multi-strike chaining, and SkillUseFinished resets the per-use state so
 * the object can be used again.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Config;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using UnityEngine;
using DamageType = Assets.Scripts.Battle.DamageType;

namespace Assets.Scripts.Battle
{
    /// <summary>
    /// Base for concrete skills, which override the payload hooks and other virtual members.
    /// Callers call Use once per cast and then Update every frame until IsCasting turns false.
    /// </summary>
    public abstract class BattleSkill
    {
        #region Fields

        /// <summary>
        /// Frames still to wait before BeginUse runs. Use sets it and Update counts it down by one
        /// per call.
        /// </summary>
        private int _startDelayInFrames;
        /// <summary>
        /// Per-target animations whose payload frame has already fired, so an animation that stays
        /// on that frame for several updates does not fire it again. Cleared in SkillUseFinished.
        /// </summary>
        private List<IAnimation> _perTargetSpentPayloads;
        
        /// <summary>
        /// Consulted by CastingAnimationId only when the active augmentation gives no casting
        /// override of its own.
        /// </summary>
        protected readonly int CastingOverrideId;

        #region Animations

        private readonly Assets.Scripts.Data.Animation _castingAnimation;
        /// <summary>
        /// Seconds, converted from milliseconds in the constructor, that Update waits after
        /// starting the casting animation before it starts the main animation. GameTime.DeltaTime
        /// is subtracted from it each update.
        /// </summary>
        private float _delayBeforeMainOrTargetAnimationsRemaining;
        
        private readonly Assets.Scripts.Data.Animation _mainAnimation;
        /// <summary>
        /// The constructor fills at most one of _mainAnimation and _mainBattleAnimation.
        /// BattleAnimations.None means the Unity-driven form is not used.
        /// </summary>
        private readonly BattleAnimations _mainBattleAnimation;
        /// <summary>
        /// Zero means no frame-timed main payload. Update fires it only when the frame matches and
        /// the value is above zero, otherwise the hook runs once all animations are gone.
        /// </summary>
        private readonly int _mainAnimationPayloadFrame;

        private readonly Assets.Scripts.Data.Animation _perTargetAnimation;
        private readonly BattleAnimations _perTargetBattleAnimation;
        private readonly int _perTargetAnimationPayloadFrame;

        /// <summary>
        /// The two deployed flags make each payload hook run once per use, apart from the
        /// multi-strike reset. SkillUseFinished clears both.
        /// </summary>
        private bool _mainPayloadDeployed;
        private bool _perTargetPayloadDeployed;
        private IAnimation _activeMainAnimation;
        private IAnimation _activeCastingAnimation;
        /// <summary>
        /// Per-target animations are appended here and disposed together once every one of them is
        /// done.
        /// </summary>
        private List<IAnimation> _activePerTargetAnimations;

        #endregion

        #endregion

        #region Public Props

        public SkillIds Id
        {
            get { return Skill.SkillId; }
        }

        protected CharacterSkill Skill { get; private set; }
        public string Name
        {
            get { return Skill.Name; }
        }

        /// <summary>
        /// Base skills are always usable. Subclasses can override this to add conditions.
        /// </summary>
        public virtual bool CanUse
        {
            get { return true; }
        }

        #region UI props

        /// <summary>
        /// When true, the base HandlePerTargetPayloadFrame chains a further strike at a target
        /// picked by SelectTargetForMultipleStrike.
        /// </summary>
        public virtual bool StrikesMultipleTimes
        {
            get { return false; }
        }

        public string[] DescriptionParagraph1
        {
            get { return Skill.ShortDescriptionParagraph1Lines; }
        }

        public string[] DescriptionParagraph2
        {
            get { return Skill.ShortDescriptionParagraph2Lines; }
        }

        public string[] DescriptionParagraph3
        {
            get { return Skill.ShortDescriptionParagraph3Lines; }
        }

        /// <summary>
        /// OR'ed with the argument of HealTarget when computing a heal.
        /// </summary>
        public virtual bool UseHighestDamageStat
        {
            get { return false; }
        }

        public virtual int MpCost
        {
            get { return Skill.MpCost; }
        }

        public virtual int Potency
        {
            get { return Skill.Potency; }
        }

        /// <summary>
        /// Seeded by the constructor as one more than the skill's initial cooldown.
        /// </summary>
        public int CooldownRemaining { get; set; }

        public int Level
        {
            // Returns the level at which the skill unlocks.
            get { return Skill.LevelUnlockedAt; } 
        }
        
        public Rect SmallIconRect
        {
            get { return Skill.SmallIconSpriteRect; }
        }

        #endregion

        public virtual SkillScope Scope
        {
            get { return Skill.SkillScope; }
        }

        public virtual DamageType DamageType
        {
            get { return Skill.DamageType; }
        }

        public StatusEffectType EffectType
        {
            get { return Skill.PrimaryStatusEffect; }
        }

        public bool IsUltimate
        {
            get { return Skill.IsUltimate; }
        }

        public int UltCost
        {
            get { return Skill.UltCost; }
        }

        public bool IsBuff
        {
            get { return Skill.IsBuff; }
        }

        public bool IsHeal
        {
            get { return Skill.IsHeal; }
        }

        public bool IsPrimarilyDebuff
        {
            get { return Skill.IsPrimarilyDebuff; }
        }

        protected bool IgnoreDefense
        {
            get { return Skill.IgnoreDefense; }
        }
        protected virtual bool CannotCrit
        {
            get { return Skill.CannotCrit; }
        }

        protected bool CannotBeBlocked
        {
            get { return Skill.CannotBeBlocked; }
        }

        protected bool CannotBeDodged
        {
            get { return Skill.CannotBeDodged; }
        }

        protected bool CanBeReflected
        {
            get { return Skill.CanBeReflected; }
        }

        public int Cooldown
        {
            get { return Skill.Cooldown; }
        }

        /// <summary>
        /// Virtual so a subclass can place the casting animation somewhere other than the caster's
        /// position.
        /// </summary>
        protected virtual int CasterX
        {
            get { return Caster.X; }
        }

        protected virtual int CasterY
        {
            get { return Caster.Y; }
        }

        protected virtual int CasterZ
        {
            get { return Caster.Z; }
        }
        
        public CharacterSpecializationClass SpecializationClass
        {
            get { return Skill.SpecializationClass; }
        }

        public bool HasLeftAugmentation
        {
            get { return Skill.LeftAugmentationStatus == SkillAugmentationStatus.Unlocked; }
        }

        public bool HasRightAugmentation
        {
            get { return Skill.RightAugmentationStatus == SkillAugmentationStatus.Unlocked; }
        }

        public bool IsUpgraded
        {
            get { return Skill.Upgraded; }
        }

        /// <summary>
        /// True only when CastingAnimationId was non-zero at construction and matched an entry in
        /// Database.Animations.
        /// </summary>
        public bool HasCastingAnimation
        {
            get { return _castingAnimation != null; }
        }
        /// <summary>
        /// Precedence is the active augmentation's override (when above zero), then the
        /// constructor's castingOverrideId (when non-zero), then the skill's own id (when above
        /// zero), else 0 for none. Because the base constructor reads this virtual property, a
        /// subclass override runs before the subclass constructor body.
        /// </summary>
        public virtual int CastingAnimationId
        {
            get
            {
                if (Skill.ActiveAugmentation != null && Skill.ActiveAugmentation.CastingAnimationIdOverride > 0)
                {
                    return Skill.ActiveAugmentation.CastingAnimationIdOverride;
                }
                if (CastingOverrideId != 0)
                {
                    return CastingOverrideId;
                }
                if (Skill.CastingAnimationId > 0)
                {
                    return Skill.CastingAnimationId;
                }

                return 0;
            }
        }

        /// <summary>
        /// Virtual so subclasses can substitute the database animation used per target. Its
        /// null-ness also decides which pre-animation step handles spell reflection.
        /// </summary>
        protected virtual Assets.Scripts.Data.Animation PerTargetAnimation
        {
            get { return _perTargetAnimation; }
        }

        protected virtual int PerTargetAnimationPayloadFrame
        {
            get { return _perTargetAnimationPayloadFrame; }
        }

        public bool HideCasterDuringCastingAnimation
        {
            get { return Skill.HideCasterDuringCastingAnimation; }
        }

        public bool HideCasterAfterCastingAnimation
        {
            get { return Skill.HideCasterAfterCastingAnimation; }
        }

        protected bool FinishCastingAnimationBeforeStartingMainAnimation
        {
            get { return Skill.FinishCastingAnimationBeforeStartingMainAnimation; }
        }

        /// <summary>
        /// Set by Use and cleared by SkillUseFinished. Update does nothing while it is false.
        /// </summary>
        public bool IsCasting { get; private set; }

        #endregion

        #region Protected Variables

        /// <summary>
        /// Can be null, for example when a status effect casts the skill. Casting animation,
        /// visibility and caster healing are all guarded against that.
        /// </summary>
        protected Battler Caster { get; private set; }
        /// <summary>
        /// Replaced or rebuilt during a use by reflection, null filtering and sorting, and
        /// multi-strike. It is cleared at the end of each use.
        /// </summary>
        protected List<Battler> Targets { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Override ids above zero replace the skill's default main and per-target animation ids.
        /// An active augmentation's overrides still take precedence over them.
        /// </summary>
        protected BattleSkill(Battler caster, CharacterSkill skill, int castingOverrideId = 0, int mainOverrideId = 0, int perTargetOverrideId = 0)
        {
            Caster = caster;
            Skill = skill;
            // For example, an InitialCooldown of 2 gives CooldownRemaining 3.
            CooldownRemaining = skill.InitialCooldown + 1;
            CastingOverrideId = castingOverrideId;

            // Milliseconds become seconds, so 500 gives 0.5, matching the units of
            // GameTime.DeltaTime.
            _delayBeforeMainOrTargetAnimationsRemaining = skill.MillisecondsToWaitAfterStartingCastingBeforeStartingOtherAnimations / 1000f;

            Targets = new List<Battler>();
            _activePerTargetAnimations = new List<IAnimation>();
            _perTargetSpentPayloads = new List<IAnimation>();

            // A non-zero id with no matching database entry leaves _castingAnimation null, so no
            // casting animation plays.
            if (CastingAnimationId != 0)
            {
                _castingAnimation = Database.Animations.FirstOrDefault(x => x.Id == CastingAnimationId);
            }

            #region Main and PerTarget Animations

            // Use the data from the augmentation animation override if it's there //
            if (Skill.ActiveAugmentation != null && Skill.ActiveAugmentation.MainAnimationIdOverride > 0)
            {
                // In this augmentation branch the augmentation's own flag chooses between the
                // Unity enum and a database lookup. The mainOverrideId and default branches below
                // use the skill's flag instead.
                if (Skill.ActiveAugmentation.IsUnityMainAnimationAnimationOverride)
                {
                    _mainBattleAnimation = (BattleAnimations)Skill.ActiveAugmentation.MainAnimationIdOverride;
                }
                else
                {
                    _mainAnimation = Database.Animations.FirstOrDefault(x => x.Id == Skill.ActiveAugmentation.MainAnimationIdOverride);
                }
            }
            // Use the data from a main override if it's there //
            else if (mainOverrideId > 0)
            {
                if (Skill.IsUnityMainAnimationAnimation)
                {
                    _mainBattleAnimation = (BattleAnimations)mainOverrideId;
                }
                else
                {
                    _mainAnimation = Database.Animations.FirstOrDefault(x => x.Id == mainOverrideId);
                }
            }
            // Otherwise use the default data //
            else if (Skill.MainAnimationId > 0)
            {
                if (Skill.IsUnityMainAnimationAnimation)
                {
                    _mainBattleAnimation = (BattleAnimations)Skill.MainAnimationId;
                }
                else
                {
                    _mainAnimation = Database.Animations.FirstOrDefault(x => x.Id == Skill.MainAnimationId);
                }
            }

            // Use the data from the augmentation animation override if it's there //
            if (Skill.ActiveAugmentation != null && Skill.ActiveAugmentation.PerTargetAnimationIdOverride > 0)
            {
                // Same three-level precedence as the main animation: augmentation override, then
                // perTargetOverrideId, then the skill's default. Only the augmentation branch uses
                // the augmentation's own Unity flag.
                if (Skill.ActiveAugmentation.IsUnityPerTargetAnimationOverride)
                {
                    _perTargetBattleAnimation = (BattleAnimations)Skill.ActiveAugmentation.PerTargetAnimationIdOverride;
                }
                else
                {
                    _perTargetAnimation = Database.Animations.FirstOrDefault(x => x.Id == Skill.ActiveAugmentation.PerTargetAnimationIdOverride);
                }
            }
            // Use the data from a per target override if it's there //
            else if (perTargetOverrideId > 0)
            {
                if (Skill.IsUnityPerTargetAnimation)
                {
                    _perTargetBattleAnimation = (BattleAnimations)perTargetOverrideId;
                }
                else
                {
                    _perTargetAnimation = Database.Animations.FirstOrDefault(x => x.Id == perTargetOverrideId);
                }
            }
            // Otherwise use the default data //
            else if (Skill.PerTargetAnimationId > 0)
            {
                if (Skill.IsUnityPerTargetAnimation)
                {
                    _perTargetBattleAnimation = (BattleAnimations)Skill.PerTargetAnimationId;
                }
                else
                {
                    _perTargetAnimation = Database.Animations.FirstOrDefault(x => x.Id == Skill.PerTargetAnimationId);
                }
            }

            #endregion

            #region Main and PerTarget Payload Animation Frames

            // Payload frames follow the augmentation override when above zero, else the skill's
            // value when above zero. Otherwise they stay 0, which disables frame-timed payloads.
            if (Skill.ActiveAugmentation != null && Skill.ActiveAugmentation.MainAnimationPayloadFrameOverride > 0)
            {
                _mainAnimationPayloadFrame = Skill.ActiveAugmentation.MainAnimationPayloadFrameOverride;
            }
            else if (Skill.MainAnimationPayloadFrame > 0)
            {
                _mainAnimationPayloadFrame = Skill.MainAnimationPayloadFrame;
            }

            if (Skill.ActiveAugmentation != null && Skill.ActiveAugmentation.PerTargetAnimationPayloadFrameOverride > 0)
            {
                _perTargetAnimationPayloadFrame = Skill.ActiveAugmentation.PerTargetAnimationPayloadFrameOverride;
            }
            else if (Skill.PerTargetAnimationPayloadFrame > 0)
            {
                _perTargetAnimationPayloadFrame = Skill.PerTargetAnimationPayloadFrame;
            }

            #endregion
        }

        #endregion

        #region Main Methods

        /// <summary>
        /// Only acts when the skill can be reflected. Each reflecting target runs its optional
        /// callback with the caster, plays its reflect, and is dropped from Targets.
        /// </summary>
        private void HandleSpellReflection()
        {
            if (Targets == null)
            {
                return;
            }

            var reflectedAtSelf = false;
            // Handle Spell Reflection //
            var targetsToReflect = new List<Battler>();
            // Removal happens in the second loop so the indices walked here stay valid.
            for (var i = 0; i < Targets.Count; i++)
            {
                if (CanBeReflected && Targets[i].ReflectMagic)
                {
                    // The flag is reassigned for each reflecting target, so its final value comes
                    // from the last reflecting target in list order.
                    reflectedAtSelf = !Targets[i].DontReflectSpellsAtCaster;
                    if (Targets[i].ActionToPerformOnReflection != null)
                    {
                        Targets[i].ActionToPerformOnReflection(Caster);
                    }
                    Targets[i].ReflectSpell();
                    targetsToReflect.Add(Targets[i]);
                }
            }
            for (var i = 0; i < targetsToReflect.Count; i++)
            {
                Targets.Remove(targetsToReflect[i]);
            }
            // The caster is added once, however many targets reflected. For example, [A
            // reflecting, B] becomes [B, Caster] when A does not set DontReflectSpellsAtCaster.
            if (reflectedAtSelf)
            {
                if (Caster != null)
                {
                    Targets.Add(Caster);
                }
            }
        }

        #endregion
        
        #region Life Cycle

        /// <summary>
        /// Non-null targets are appended to whatever Targets already holds. SkillUseFinished is
        /// what empties it between uses.
        /// </summary>
        public virtual void Use(Battler[] targets, int startDelayInFrames)
        {
            IsCasting = true;
            if (Targets == null)
            {
                Targets = new List<Battler>();
            }

            if (targets != null && targets.Length > 0)
            {
                for (var i = 0; i < targets.Length; i++)
                {
                    if (targets[i] == null)
                    {
                        continue;
                    }

                    Targets.Add(targets[i]);
                }
            }

            _startDelayInFrames = startDelayInFrames;
            // With a delay, Update counts it down. For example, a value of 3 makes the third
            // Update call run BeginUse.
            if (_startDelayInFrames > 0)
            {
                return;
            }

            BeginUse();
        }

        /// <summary>
        /// Starts the casting animation and, when neither the finish-casting rule nor the
        /// millisecond delay holds it back, the main animation. Otherwise Update starts the main
        /// animation later.
        /// </summary>
        private void BeginUse()
        {
            // Only do animations if we have a caster - sometimes status effect will cast skill - and this looks silly
            if (Caster != null)
            {
                BeginCastingAnimation();

                // With this flag set, the main animation is started by Update once the casting
                // animation is done.
                if (FinishCastingAnimationBeforeStartingMainAnimation)
                {
                    return;
                }
            }

            if (_delayBeforeMainOrTargetAnimationsRemaining <= 0)
            {
                DoMainAnimation();
            }
        }

        /// <summary>
        /// When there is no main animation, per-target animations start at once. Otherwise Update
        /// starts them on the main payload frame or when the main animation ends.
        /// </summary>
        private void DoMainAnimation()
        {
            PreMainAnimation();
            CreateMainAnimation();

            if (_activeMainAnimation == null)
            {
                DoPerTargetAnimations();
            }
        }

        private void DoPerTargetAnimations()
        {
            PrePerTargetAnimation();
            CreatePerTargetAnimations();
        }

        /// <summary>
        /// Falls back to the battler's SkillUse pose when no casting animation is created and the
        /// caster is still visible. A caster hidden for the cast gets neither.
        /// </summary>
        protected virtual void BeginCastingAnimation()
        {
            if (HideCasterDuringCastingAnimation)
            {
                Caster.Visible = false;
            }
            _activeCastingAnimation = CreateCastingAnimation();
            if (_activeCastingAnimation == null && Caster.Visible)
            {
                Caster.SetAnimation(BattlerAnimationType.SkillUse);
            }
        }

        protected virtual IAnimation CreateCastingAnimation()
        {
            if (_castingAnimation == null)
            {
                return null;
            }

            // Placed at the caster's coordinates with the caster as the only colored battler.
            return new BattleAnimation(GameScreen.BattleScreen, _castingAnimation, CasterX, CasterY, CasterZ, null, 0, 0, new[] { Caster }, 0, false, CustomSettings.FastBattleAnimations);
        }

        /// <summary>
        /// Hiding the caster after the cast takes priority; otherwise a caster hidden only during
        /// the cast is shown again. Disposal is skipped when the skill has no casting animation.
        /// </summary>
        protected virtual void PostCastingAnimation()
        {
            if (Caster == null)
            {
                return;
            }

            if (HideCasterAfterCastingAnimation)
            {
                Caster.Visible = false;
            }
            else if (HideCasterDuringCastingAnimation)
            {
                Caster.Visible = true;
            }
            if (_castingAnimation == null)
            {
                return;
            }
            
            if (_activeCastingAnimation != null)
            {
                _activeCastingAnimation.Dispose();
            }
            _activeCastingAnimation = null;
        }

        /// <summary>
        /// Reflection happens here only when the per-target effect is a Unity animation rather than
        /// a database one, so the main animation is built with the already reflected Targets list.
        /// PrePerTargetAnimation covers exactly the other cases, so each path reflects once.
        /// </summary>
        protected virtual void PreMainAnimation()
        {
            // Spell Reflection //
            if (PerTargetAnimation == null)
            {
                if (_perTargetBattleAnimation != BattleAnimations.None)
                {
                    HandleSpellReflection();
                }
            }
        }

        /// <summary>
        /// A Unity main animation wins over a database one. Database animations with Screen scope
        /// are placed at (160, 120), others at the origin, with all Targets passed in.
        /// </summary>
        protected virtual void CreateMainAnimation()
        {
            if (_mainAnimation == null && _mainBattleAnimation == BattleAnimations.None)
            {
                return;
            }

            if (_mainBattleAnimation != BattleAnimations.None)
            {
                _activeMainAnimation = new UnityBattleAnimation(_mainBattleAnimation, Vector2.zero, 320, 240, 0);
                return;
            }

            _activeMainAnimation = new BattleAnimation(
                GameScreen.BattleScreen,
                _mainAnimation,
                _mainAnimation.Scope == AnimationScope.Screen ? 160 : 0,
                _mainAnimation.Scope == AnimationScope.Screen ? 120 : 0,
                27700,
                null, 0, 0, Targets, 0, false, CustomSettings.FastBattleAnimations);
        }

        /// <summary>
        /// Hook for the main payload. Update calls it once per use: on the main payload frame when
        /// one is set and reached, otherwise once all animations have ended.
        /// </summary>
        protected virtual void HandleMainPayloadFrame()
        {
            
        }
        
        protected virtual void PostMainAnimation()
        {
            if (_activeMainAnimation == null)
            {
                return;
            }

            _activeMainAnimation.Dispose();
            _activeMainAnimation = null;
        }

        /// <summary>
        /// Skips reflection in the case PreMainAnimation already handled.
        /// </summary>
        protected virtual void PrePerTargetAnimation()
        {
            // Spell Reflection //
            if (PerTargetAnimation == null && _perTargetBattleAnimation != BattleAnimations.None)
            {
                return;
            }
            HandleSpellReflection();
        }

        /// <summary>
        /// Targets are filtered for nulls and sorted by ascending Y before animations are created,
        /// and new animations are appended to any still active. Unity animations get layer 67 times
        /// the index, so the third target (i = 2) gets 134.
        /// </summary>
        protected virtual void CreatePerTargetAnimations()
        {
            var layerSets = 67;

            Targets = Targets.Where(x => x != null).OrderBy(x => x.Y).ToList();
            for (var i = 0; i < Targets.Count; i++)
            {
                if (_perTargetBattleAnimation != BattleAnimations.None)
                {
                    _activePerTargetAnimations.Add(new UnityBattleAnimation(_perTargetBattleAnimation, new Vector2(Targets[i].X, Targets[i].Y), Targets[i].SpriteWidth, Targets[i].SpriteHeight, layerSets * i));
                }
                else if (PerTargetAnimation != null)
                {
                    // Position follows the animation's PerTargetPosition: feet, head, or otherwise
                    // the target's centre point.
                    var xPos = PerTargetAnimation.PerTargetPosition == AnimationPosition.Feet ? Targets[i].FeetAnimationX : PerTargetAnimation.PerTargetPosition == AnimationPosition.Head ? Targets[i].HeadAnimationX : Targets[i].CenterAnimationX;
                    var yPos = PerTargetAnimation.PerTargetPosition == AnimationPosition.Feet ? Targets[i].FeetAnimationY : PerTargetAnimation.PerTargetPosition == AnimationPosition.Head ? Targets[i].HeadAnimationY : Targets[i].CenterAnimationY;
                    // True for every target after the first in the sorted list.
                    var useDoubleStrike = Targets.Count > 1 && i > 0;
                    // When the target is the caster, for instance after a reflection, and a
                    // casting animation object is still held, that animation is colored instead of
                    // the battler.
                    var battlerView = Targets[i] == Caster && _activeCastingAnimation != null ? (IColorable)_activeCastingAnimation : (IColorable)Targets[i];
                    var perTargetAnimation = new BattleAnimation(GameScreen.BattleScreen, PerTargetAnimation, xPos, yPos, 27700, null, 0, 0, new[] { battlerView }, i, useDoubleStrike, CustomSettings.FastBattleAnimations);

                    _activePerTargetAnimations.Add(perTargetAnimation);
                }
            }
        }
        
        /// <summary>
        /// The base version only chains multi-strikes. It picks the next target, makes it the only
        /// entry in Targets, clears the deployed flag so the new animation's payload can fire, and
        /// starts another per-target animation. A null pick ends the chain with Targets empty.
        /// </summary>
        protected virtual void HandlePerTargetPayloadFrame()
        {
            // Hit multiple targets on Frame payload //
            if (StrikesMultipleTimes)
            {
                var target = SelectTargetForMultipleStrike();
                if (target == null)
                {
                    Targets = new List<Battler>();
                    return;
                }
                
                _perTargetPayloadDeployed = false;
                
                Targets = new List<Battler>();
                Targets.Add(target);

                CreatePerTargetAnimations();
            }
        }

        protected virtual Battler SelectTargetForMultipleStrike()
        {
            // Returning null makes the base skill strike only once.
            return null;
        }

        /// <summary>
        /// Update calls this only once every per-target animation is done, so all are disposed and
        /// the list is emptied together.
        /// </summary>
        protected virtual void PostPerTargetAnimation()
        {
            if (_activePerTargetAnimations.Count == 0)
            {
                return;
            }

            for (var i = 0; i < _activePerTargetAnimations.Count; i++)
            {
                _activePerTargetAnimations[i].Dispose();
            }
            _activePerTargetAnimations.Clear();
        }

        #region Updates

        /// <summary>
        /// Phases run in this order each frame: start delay, millisecond delay, casting animation,
        /// the deferred main start for the finish-casting rule, main animation, per-target
        /// animations, then the final payloads and cleanup.
        /// </summary>
        public virtual void Update()
        {
            if (!IsCasting)
            {
                return;
            }

            #region Handle Start Delays

            if (_startDelayInFrames > 0)
            {
                _startDelayInFrames--;
                if (_startDelayInFrames > 0)
                {
                    return;
                }

                // BeginUse runs on the frame the count reaches zero, and the rest of the phases
                // start on the next Update.
                BeginUse();

                return;
            }

            if (_delayBeforeMainOrTargetAnimationsRemaining > 0)
            {
                #region If there's a casting animation, run out the casting animation while waiting

                // Keeps the casting animation moving while the delay runs, since the casting phase
                // below is not reached until the delay has expired.
                if (_activeCastingAnimation != null)
                {
                    if (!_activeCastingAnimation.IsDone)
                    {
                        _activeCastingAnimation.Update();
                    }
                }

                #endregion

                // For example, 0.5 seconds at 0.016 seconds per frame expires after about 32
                // updates.
                _delayBeforeMainOrTargetAnimationsRemaining -= GameTime.DeltaTime;
                if (_delayBeforeMainOrTargetAnimationsRemaining <= 0)
                {
                    #region If we have to finish casting, make sure casting animation is done before starting next phase

                    if (FinishCastingAnimationBeforeStartingMainAnimation)
                    {
                        if (_activeCastingAnimation == null || _activeCastingAnimation.IsDone)
                        {
                            DoMainAnimation();
                        }
                        else
                        {
                            // Waiting for the casting animation. The delay is now spent, so later
                            // updates skip this block and the casting phase below starts the main
                            // animation when casting ends.
                            return;
                        }
                    }

                    #endregion
                    else
                    {
                        DoMainAnimation();
                    }
                }
                else
                {
                    return;
                }
            }

            #endregion

            #region Handle casting animation and main animation

            #region Casting Animation

            // Without the finish-casting rule, casting and main animations run side by side and
            // the casting animation is only cleaned up here when it ends. With the rule, the
            // update returns here, so a main animation started this frame first advances on the
            // next one.
            if (_activeCastingAnimation != null && !_activeCastingAnimation.IsDone)
            {
                _activeCastingAnimation.Update();

                if (_activeCastingAnimation.IsDone)
                {
                    PostCastingAnimation();

                    if (FinishCastingAnimationBeforeStartingMainAnimation)
                    {
                        DoMainAnimation();
                    }
                }

                if (FinishCastingAnimationBeforeStartingMainAnimation)
                {
                    return;
                }
            }

            #endregion

            #region Handle Animation Order

            // Covers the finish-casting rule when there is no casting animation to wait for, or it
            // has ended, and nothing else has started yet.
            if (FinishCastingAnimationBeforeStartingMainAnimation)
            {
                if (_activeCastingAnimation == null || _activeCastingAnimation.IsDone)
                {
                    if (_activeMainAnimation == null && _activePerTargetAnimations.Count == 0)
                    {
                        PostCastingAnimation();
                        DoMainAnimation();
                    }
                }
            }

            #endregion

            #region Main Animation

            if (_activeMainAnimation != null)
            {
                _activeMainAnimation.Update();

                if (!_mainPayloadDeployed)
                {
                    // Reaching the payload frame fires the main payload and starts the per-target
                    // animations right away, so they overlap the rest of the main animation.
                    if (_activeMainAnimation.Frame == _mainAnimationPayloadFrame)
                    {
                        if (_mainAnimationPayloadFrame > 0)
                        {
                            HandleMainPayloadFrame();

                            _mainPayloadDeployed = true;

                            // Start per target animation just after main animations payload dropped //
                            DoPerTargetAnimations();
                        }
                    }
                }

                if (_activeMainAnimation.IsDone)
                {
                    PostMainAnimation();

                    // A main animation that ended without a frame-timed payload starts the
                    // per-target animations at its end instead. The main hook then runs in the
                    // final block.
                    if (!_mainPayloadDeployed)
                    {
                        DoPerTargetAnimations();                  
                    }
                }
            }

            #endregion

            #region Per Target Animation

            if (_activePerTargetAnimations.Count > 0)
            {
                // Index of the animation with the smallest current frame, with ties kept at the
                // earliest index. For example, frames [5, 3] give index 1, and only that animation
                // is checked against the payload frame.
                var lowestFrame = 0;
                var lowestFrameNumber = int.MaxValue;

                var animationListIsDone = true;
                for (var i = 0; i < _activePerTargetAnimations.Count; i++)
                {
                    _activePerTargetAnimations[i].Update();

                    if (_activePerTargetAnimations[i].Frame < lowestFrameNumber)
                    {
                        lowestFrameNumber = _activePerTargetAnimations[i].Frame;
                        lowestFrame = i;
                    }

                    if (_activePerTargetAnimations[i].IsDone)
                    {
                        // Finished animations are hidden but kept until the whole set is done.
                        _activePerTargetAnimations[i].Visible = false;
                    }
                }

                var payloadFrame = PerTargetAnimationPayloadFrame;
                var perTargetFrameIsPayloadFrame = _activePerTargetAnimations[lowestFrame].Frame == payloadFrame && !_perTargetSpentPayloads.Contains(_activePerTargetAnimations[lowestFrame]);
                // The deployed flag stays set after firing unless multi-strike clears it, so a
                // skill without multi-strike fires this payload once per use, not once per target.
                if (!_perTargetPayloadDeployed && perTargetFrameIsPayloadFrame)
                {
                    if (payloadFrame > 0)
                    {
                        _perTargetSpentPayloads.Add(_activePerTargetAnimations[lowestFrame]);
                        _perTargetPayloadDeployed = true;
                        HandlePerTargetPayloadFrame();
                    }
                }
                // Need all per target animations to run out before calling post per target animation //
                for (var i = 0; i < _activePerTargetAnimations.Count; i++)
                {
                    if (!_activePerTargetAnimations[i].IsDone)
                    {
                        animationListIsDone = false;
                        break;
                    }
                }
                if (animationListIsDone)
                {
                    PostPerTargetAnimation();
                }
            }

            #endregion

            #region If Animations Are Done, Or There Never Were Any

            // Runs each hook that has not fired yet, main before per-target, so skills without
            // animations or payload frames still apply their effects. It then ends the use.
            if (_activeMainAnimation == null && _activePerTargetAnimations.Count == 0)
            {
                if (!_mainPayloadDeployed)
                {
                    HandleMainPayloadFrame();
                    _mainPayloadDeployed = true;
                }

                if (!_perTargetPayloadDeployed)
                {
                    _perTargetPayloadDeployed = true;
                    HandlePerTargetPayloadFrame();
                }

                SkillUseFinished();
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// An unfinished casting animation is hidden rather than disposed. The caster is made
        /// visible again whatever the hide-after-casting setting, and targets, spent payloads and
        /// deployed flags are reset for the next use.
        /// </summary>
        protected virtual void SkillUseFinished()
        {
            if (_activeCastingAnimation != null)
            {
                if (!_activeCastingAnimation.IsDone)
                {
                    _activeCastingAnimation.Visible = false;
                }
            }

            if (Caster != null)
            {
                Caster.Visible = true;
            }
            IsCasting = false;
            Targets.Clear();
            _perTargetSpentPayloads.Clear();
            _mainPayloadDeployed = false;
            _perTargetPayloadDeployed = false;
        }

        protected Battler GetRandomEnemy()
        {
            var validEnemies = BattleScene.Instance.ValidEnemies;
            if (validEnemies.Count == 0)
            {
                return null;
            }

            // Unity's integer Random.Range excludes its upper bound, so the index is between 0 and
            // Count - 1.
            return validEnemies[Random.Range(0, validEnemies.Count)];
        }

        #region Helper Methods For Common Skill Use Patterns

        /// <summary>
        /// Applies the same StatusEffect instance once per stack and forces it stackable. Only the
        /// first call passes true, so 3 stacks make calls with true, false, false, and 0 stacks
        /// apply nothing.
        /// </summary>
        private void ApplyStatusEffect(Battler target, int stacks, StatusEffect statusEffect)
        {
            statusEffect.IsStackable = true;
            for (var i = 0; i < stacks; i++)
            {
                target.ApplyStatusEffect(statusEffect, i == 0);
            }
        }

        /// <summary>
        /// Convenience overload for callers that do not need the final damage figure.
        /// </summary>
        public bool DamageTarget(Battler target, int? overridePotency = null, int? specificDamageAmount = null, bool canApplyEnchantmentDebuffs = false, bool forceCrit = false)
        {
            var damage = 0;
            return DamageTarget(target, out damage, overridePotency, specificDamageAmount, canApplyEnchantmentDebuffs, forceCrit);
        }

        /// <summary>
        /// Returns false only on a dodge, which skips every side effect. Otherwise the returned
        /// damage includes enchantment bonuses, and the result is true even when that damage is 0.
        /// </summary>
        public bool DamageTarget(Battler target, out int damage, int? overridePotency = null, int? specificDamageAmount = null, bool canApplyEnchantmentDebuffs = false, bool forceCrit = false)
        {
            var potency = overridePotency ?? Potency;

            var damageIsCrit = false;
            var damageIsPierce = false;
            var damageDodged = false;
            damage = DamageCalculator.CalculateDamage(Caster, target, DamageType, potency, out damageIsCrit, out damageIsPierce, out damageDodged, IgnoreDefense, CannotCrit, CannotBeBlocked, CannotBeDodged, true, forceCrit, specificDamageAmount);

            if (damageDodged)
            {
                target.DodgeAttack();
                return false;
            }
            
            var healBack = 0;
            var restoreMpBack = 0;
            if (Caster is PlayerBattler)
            {
                var playerCaster = (PlayerBattler) Caster;
                var caster = playerCaster.Actor;

                var countOfC = Caster.BattlerStats.GetCountOfEnchantment(caster, Enchantment.DamageI);
                if (countOfC > 0)
                {
                    // The three damage enchantments compound in sequence, each truncated to an
                    // int. For example, 100 with one DamageI and one DamageII gives 105 and then
                    // 120.
                    damage = (int)(damage * (1f + (0.05f * countOfC)));
                }
                countOfC = Caster.BattlerStats.GetCountOfEnchantment(caster, Enchantment.DamageII);
                if (countOfC > 0)
                {
                    damage = (int)(damage * (1f + (0.15f * countOfC)));
                }
                countOfC = Caster.BattlerStats.GetCountOfEnchantment(caster, Enchantment.Abyss);
                if (countOfC > 0)
                {
                    damage = (int)(damage * (1f + (0.3f * countOfC)));
                }

                // Life leech uses the damage after the bonuses. For example, two LifeLeechI on 120
                // damage heals 12.
                countOfC = Caster.BattlerStats.GetCountOfEnchantment(caster, Enchantment.LifeLeechI);
                if (countOfC > 0 && damage > 0)
                {
                    healBack += (int)(damage * 0.05f * countOfC);
                }
                countOfC = Caster.BattlerStats.GetCountOfEnchantment(caster, Enchantment.LifeLeechII);
                if (countOfC > 0 && damage > 0)
                {
                    healBack += (int)(damage * 0.15f * countOfC);
                }
            }

            // Only the first status effect with CounterAttack triggers, dealing a potency-5
            // physical hit to the caster. The break straight after the removal keeps the shifted
            // list indices from mattering.
            for (var i = 0; i < target.StatusEffects.Count; i++)
            {
                if (target.StatusEffects[i].CounterAttack && Caster != null)
                {
                    if (target.StatusEffects[i].ExpireOnCounterAttack)
                    {
                        target.RemoveStatusEffect(target.StatusEffects[i], false, false);
                    }

                    Caster.Damage(DamageCalculator.CalculateDamage(target, Caster, DamageType.Physical, 5, false, true, true), false, false, true, false, false);
                    break;
                }
            }

            // Tap percentages from all of the target's status effects are summed and multiplied by
            // the damage. For example, 0.1 and 0.2 on 120 damage gives 36, truncated to an int.
            healBack += (int)(target.StatusEffects.Sum(x => x.LifeTapPercentage) * damage);
            restoreMpBack += (int) (target.StatusEffects.Sum(x => x.ManaTapPercentage) * damage);

            if (healBack > 0 && Caster != null)
            {
                Caster.Heal(healBack);
            }

            if (restoreMpBack > 0 && Caster != null)
            {
                Caster.RestoreMp(restoreMpBack);
            }

            // The caster's heal and MP restore above are applied before the target takes this
            // damage.
            target.Damage(damage, damageIsCrit, damageIsPierce, true, false, IsUltimate);

            // Enchantment debuffs need a player caster, a target still alive after the hit, and
            // the caller's opt-in.
            if (Caster is PlayerBattler && !target.IsDead && canApplyEnchantmentDebuffs)
            {
                var playerCaster = (PlayerBattler)Caster;
                var caster = playerCaster.Actor;

                var countOfC = Caster.BattlerStats.GetCountOfEnchantment(caster, Enchantment.Poison);
                // Random.Range(0, 100) < 50 passes for 50 of the 100 possible values, so each roll
                // below is a 50% chance.
                if (countOfC > 0 && Random.Range(0, 100) < 50)
                {
                    var poison = new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_EnchantmentPoisonI, 3)
                    {
                        DamagePerTurn = 10,
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    };
                    ApplyStatusEffect(target, countOfC, poison);
                }
                countOfC = Caster.BattlerStats.GetCountOfEnchantment(caster, Enchantment.PoisonII);
                if (countOfC > 0 && Random.Range(0, 100) < 50)
                {
                    var poison = new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_EnchantmentPoisonII, 3)
                    {
                        DamagePerTurn = 70,
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    };
                    ApplyStatusEffect(target, countOfC, poison);
                }
                countOfC = Caster.BattlerStats.GetCountOfEnchantment(caster, Enchantment.Lightning);
                if (countOfC > 0 && Random.Range(0, 100) < 50)
                {
                    var shocked = new StatusEffect("Shocked", "Amplifies next damage taken", StatusIcons.StatusEffectIcon_EnchantmentShocked, 999)
                    {
                        StatusEffectType = StatusEffectType.Shocked,
                        IncomingDamageMultiplier = 1.15f,
                        ExpireOnHitCount = 1,
                        IsStackable = true
                    };
                    ApplyStatusEffect(target, countOfC, shocked);
                }
                countOfC = Caster.BattlerStats.GetCountOfEnchantment(caster, Enchantment.Ice);
                if (countOfC > 0 && Random.Range(0, 100) < 50)
                {
                    // Any existing Chilled effect is removed first, so the new one replaces it.
                    var chilledStatus = target.StatusEffects.FirstOrDefault(x => x.Name == "Chilled");
                    if (chilledStatus != null)
                    {
                        target.RemoveStatusEffect(chilledStatus, true, true);
                    }
                    var frozen = new StatusEffect("Chilled", "Damage is reduced", StatusIcons.StatusEffectIcon_EnchantmentFrozen, 2)
                    {
                        StatusEffectType = StatusEffectType.Frozen,
                        ActualPhysicalDamageMultiplier = 0.9f,
                        ActualMagicalDamageMultiplier = 0.9f,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    };
                    ApplyStatusEffect(target, countOfC, frozen);
                }
                countOfC = Caster.BattlerStats.GetCountOfEnchantment(caster, Enchantment.Fire);
                if (countOfC > 0)
                {
                    var isCritical = false;
                    var isReflected = false;
                    var isDodged = false;
                    // Burning damage per turn is computed once, when the effect is applied, from a
                    // magic hit of potency 10 that cannot crit, be blocked or be dodged.
                    var basePotency = 10;
                    if (Random.Range(0, 100) < 50)
                    {
                        ApplyStatusEffect(target, countOfC, new StatusEffect("Burning", "Deals damage each turn", StatusIcons.StatusEffectIcon_EnchantmentBurning, 2)
                        {
                            StatusEffectType = StatusEffectType.Burn,
                            IsStackable = true,
                            DamagePerTurn = DamageCalculator.CalculateDamage(Caster, target, DamageType.Magic, basePotency, out isReflected, out isCritical, out isDodged, false, true, true, true),
                            StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                        });
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the computed heal amount. canRevive is passed on to the target's Heal.
        /// </summary>
        public int HealTarget(Battler target, bool canRevive = false, int? overridePotency = null, bool useHighestDamageStat = false)
        {
            var potency = overridePotency ?? Potency;

            var healIsCrit = false;
            var healAmount = DamageCalculator.CalculateHeal(Caster, target, potency, out healIsCrit, CannotCrit, useHighestDamageStat || UseHighestDamageStat);
                
            target.Heal(healAmount, healIsCrit, canRevive);

            return healAmount;
        }

        public void RestoreMp(Battler target, float? overridePotency = null)
        {
            // The int Potency is promoted to float when no override is given.
            var potency = overridePotency ?? Potency;

            var restoreMpAmount = DamageCalculator.CalculateRestoreMp(Caster, target, potency);

            target.RestoreMp(restoreMpAmount);
        }

        public void DazeTarget(Battler target)
        {
            target.Daze();
        }

        /// <summary>
        /// Matches by Name only and removes just the first match before applying the new effect.
        /// </summary>
        public void ReplaceEffect(Battler target, StatusEffect newEffect)
        {
            var matchingEffect = target.StatusEffects.FirstOrDefault(x => x.Name == newEffect.Name);
            if (matchingEffect != null)
            {
                target.RemoveStatusEffect(matchingEffect, true, true);
            }

            target.ApplyStatusEffect(newEffect);
        }

        #endregion

        #endregion

        #endregion
    }
}
