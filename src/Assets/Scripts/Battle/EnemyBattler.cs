/*
 * Enemy-side battler built from an enemy's database stats and info. The constructor scales max HP
 * by difficulty, fills HP, and builds the attack and skill list. It also sets up the turn icon,
 * idle animation, screen anchors, channeling bar and AI. Each round counts down limited turns and
 * skill cooldowns, and each turn is handed to the AI, which may queue a bonus turn through
 * QueueBonusTurn. On death the AI can refuse to die. Otherwise a boss effect and common event
 * play, or the sprite fades out; once that finishes, BattleScene.EnemyDied is called from
 * UpdateAnimations.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Battle.AI;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Data.Enemies;
using Assets.Scripts.Graphics;
using Assets.Scripts.UI.Controls.Battle;
using UnityEngine;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Game;
using Assets.Scripts.Models;

namespace Assets.Scripts.Battle
{
    public class EnemyBattler : Battler
    {
        /// <summary>
        /// Set by QueueBonusTurn and cleared at the start of each UpdateTakingTurn pass; if it is
        /// set again during TakeTurn, the turn is not finished and the next pass runs another turn.
        /// </summary>
        private bool _doBonusTurn;
        private EnemyAI _ai;
        private int _level;
        private readonly int _width;
        private readonly int _height;
        /// <summary>
        /// Set by Die for boss deaths and cleared in UpdateAnimations once no event commands or
        /// effect animations remain, which is when EnemyDied is reported.
        /// </summary>
        private bool _isBossFadingOut;
        private bool _isFadingOut;
        /// <summary>
        /// Alpha of the idle animation during a fade, falling from 1 to 0 by DeltaTime /
        /// FADE_OUT_TIME per frame; with FADE_OUT_TIME 1, it is 0.5 after half a second.
        /// </summary>
        private float _opacity;
        private const float FADE_OUT_TIME = 1f;

        public EnemyAI AI
        {
            get { return _ai; }
        }

        public override int Id
        {
            get { return EnemyId; }
        }

        /// <summary>
        /// The ID of the enemy this represents in the database
        /// </summary>
        public int EnemyId { get; private set; }

        public override int Level
        {
            get { return _level; }
        }

        /// <summary>
        /// Null means no limit; otherwise BeginRound lowers it by one each round, so it can go
        /// below zero.
        /// </summary>
        public int? LimitedTurns;

        // Returns true if the limited turns are not null and are used up. Otherwise returns the same as the base class.
        public override bool ExcludeTurnNextRound
        {
            get 
            {
                // With one turn left, the battler is excluded when
                // TurnQueue.CurrentRoundContainsBattler reports it in the current round; with zero
                // or fewer turns left it is always excluded.
                if (LimitedTurns != null && (LimitedTurns <= 0 || (LimitedTurns == 1 
                    && BattleScene.Instance.TurnQueue.CurrentRoundContainsBattler(this))))
                {
                    return true;
                }

                return base.ExcludeTurnNextRound;
            }
            set
            {
                base.ExcludeTurnNextRound = value;
            }
        }

        public override int SpriteWidth
        {
            get { return _width; }
        }

        public override int SpriteHeight
        {
            get { return _height; }
        }

        public bool GivesExperience { get; private set; }

        public AIType AIType { get; set; }
        
        /// <summary>
        /// True only while the battler is not done and not waiting on an animation.
        /// </summary>
        public bool CanBeRemoved
        {
            get { return !IsDone && !WaitingOnAnimation; }
        }

        public bool WaitingOnAnimation { get; private set; }

        public BattleSkill AttackSkill { get; private set; }

        public List<BattleSkill> Skills { get; private set; }

        private EnemyAnimation _idleAnimation;

        private EnemyBattlerChannelingDisplay _channelingProgressDisplay;

        public EnemyAnimation IdleAnimation => _idleAnimation;

        public bool UseBossDeathAnimation { get; private set; }

        /// <summary>
        /// The base constructor receives the raw x and y; the 8-pixel shift below is applied
        /// afterwards, so every anchor here is computed from the shifted position.
        /// </summary>
        public EnemyBattler(EnemyStats enemyStats, EnemyInfo enemyInfo, int x, int y, int z, bool isSummon)
            : base(enemyStats, enemyInfo.Name, x, y, z)
        {
            EnemyId = enemyInfo.Id;

            GivesExperience = !isSummon;

            _level = enemyStats.Level;
            Name = enemyInfo.Name;
            Experience = enemyStats.Experience;
            MinGold = enemyInfo.GoldMin;
            MaxGold = enemyInfo.GoldMax;

            UseBossDeathAnimation = enemyInfo.UseBossDeathAnimation;

            // Truncating multiplier on the HP offset for enemies: an offset of 1000 becomes 800 on
            // Hard and 700 on Normal or Story, and Expert leaves it unchanged.
            switch (MainData.PlayerData.DifficultyMode)
            {
                case DifficultyMode.Expert:
                    BattlerStats.BaseMaxHpOffset = (int)(BattlerStats.BaseMaxHpOffset * 1f);
                    break;
                case DifficultyMode.Hard:
                    BattlerStats.BaseMaxHpOffset = (int)(BattlerStats.BaseMaxHpOffset * 0.8f);
                    break;
                case DifficultyMode.Normal:
                    BattlerStats.BaseMaxHpOffset = (int)(BattlerStats.BaseMaxHpOffset * 0.7f);
                    break;
                case DifficultyMode.Story:
                    BattlerStats.BaseMaxHpOffset = (int)(BattlerStats.BaseMaxHpOffset * 0.7f);
                    break;
            }

            // If scaling leaves MaxHp below 1, the offset is forced to 1 so the enemy still starts
            // with hit points.
            if (BattlerStats.MaxHp < 1)
            {
                BattlerStats.BaseMaxHpOffset = 1;
            }

            // HP is filled only after scaling, so it starts at the scaled maximum.
            BattlerStats.Hp = BattlerStats.MaxHp;

            // Basic attack built here with potency 5; the animation id and payload frame come from
            // the enemy info when positive, otherwise fixed fallbacks are used.
            this.AttackSkill = new EnemyAttack(this, new Skill { PerTargetAnimationId = (enemyInfo.AttackPerTargetAnimationId > 0) ? enemyInfo.AttackPerTargetAnimationId : 122, PerTargetAnimationPayloadFrame = (enemyInfo.AttackPerTargetPayloadFrame > 0) ? enemyInfo.AttackPerTargetPayloadFrame : 10, Potency = 5, FinishCastingAnimationBeforeStartingMainAnimation = true });

            this.Skills = new List<BattleSkill>();
            // EnemyAttack entries are skipped because the attack already exists as AttackSkill;
            // any other ids, including repeats, each add a skill.
            for (var i = 0; i < enemyInfo.Skills.Length; i++)
            {
                if (enemyInfo.Skills[i] != SkillIds.EnemyAttack)
                {
                    Skills.Add(BattleSkillFactory.GetSkill(this, enemyInfo.Skills[i], null));
                }
            }

            TurnIcon = ResourceUtility.LoadTexture("Icons", "Turn Icons");
            // Icons are 18-pixel cells, with the row counted from the top while Rect y counts from
            // the texture bottom: column 2, row 0 on a 72-pixel-high sheet gives x 36, y 54.
            TurnIconRect = new Rect(enemyInfo.TurnIconColumn * 18, TurnIcon.height - (enemyInfo.TurnIconRow + 1) * 18, 18, 18);
            TurnIconColor = new Color(171f / 255f, 0f / 255f, 44f / 255f, 1f);

            _width = enemyInfo.AnimationCellWidth;
            _height = enemyInfo.AnimationCellHeight;

            X += 8;
            Y += 8;

            // The animation's top-left corner is the centre minus half the cell size: X 108 with
            // width 64 puts it at 76.
            _idleAnimation = new EnemyAnimation(X - _width / 2, Y - _height / 2, Z, enemyInfo.AnimationTextureName,
                enemyInfo.AnimationFirstCellX, enemyInfo.AnimationFirstCellY, _width, _height,
                enemyInfo.AnimationNumberOfCells, enemyInfo.AnimationMillisecondsBetweenCells) { TintHueDegrees = enemyInfo.TintHueDegrees };

            GameObject = new GameObject { name = enemyInfo.Name };
            SetAnimation(DefaultAnimation);
            
            // Set offsets last, because SetAnimation calculates default values for these
            DamageNumbersAlignment = enemyInfo.DamageNumbersAlignment;
            SkillUseTextAlignment = enemyInfo.SkillUseTextAlignment;
            StatusEffectTextAlignment = enemyInfo.StatusEffectTextAlignment;

            SkillUseTextX = X + enemyInfo.SkillUseTextX;
            SkillUseTextY = Y + enemyInfo.SkillUseTextY;
            AddStatusEffectTextX = X + enemyInfo.AddStatusEffectTextX;
            AddStatusEffectTextY = Y + enemyInfo.AddStatusEffectTextY;
            RemoveStatusEffectTextX = X + enemyInfo.RemoveStatusEffectTextX;
            RemoveStatusEffectTextY = Y + enemyInfo.RemoveStatusEffectTextY;
            FeetAnimationX = X + enemyInfo.FeetAnimationX;
            FeetAnimationY = Y + enemyInfo.FeetAnimationY;
            CenterAnimationX = X + enemyInfo.CenterAnimationX;
            CenterAnimationY = Y + enemyInfo.CenterAnimationY;
            HeadAnimationX = X + enemyInfo.HeadAnimationX;
            HeadAnimationY = Y + enemyInfo.HeadAnimationY;
            ScoutedTextX = X + enemyInfo.ScoutedTextX;
            ScoutedTextY = Y + enemyInfo.ScoutedTextY;
            DamageNumberX = X + enemyInfo.DamageNumberX;
            DamageNumberY = Y + enemyInfo.DamageNumberY;
            ChargeBarX = X + enemyInfo.ChargeBarX;
            ChargeBarY = Y + enemyInfo.ChargeBarY;
            TargetCursorX = X + enemyInfo.TargetCursorX;
            TargetCursorY = Y + enemyInfo.TargetCursorY;

            // The bar is as wide as the sprite but at most 100 and centred on ChargeBarX; a
            // 160-wide sprite gives width 100 starting at ChargeBarX - 50.
            int chargeProgressDisplayWidth = Mathf.Min(100, this.SpriteWidth);
            _channelingProgressDisplay = new EnemyBattlerChannelingDisplay(ChargeBarX - chargeProgressDisplayWidth / 2, ChargeBarY, Z + 1, chargeProgressDisplayWidth);

            this.AIType = enemyInfo.AIType;
            // AIType is assigned before the factory is given this battler, and the AI is created
            // last, after all other state is set.
            _ai = AIFactory.CreateAI(this);
        }

        /// <summary>
        /// After the base round start, consumes one limited turn when a limit exists and lowers
        /// each positive skill cooldown by one, stopping at zero.
        /// </summary>
        public override void BeginRound()
        {
            base.BeginRound();

            if (this.LimitedTurns != null)
            {
                this.LimitedTurns -= 1;
            }

            for (int i = 0; i < this.Skills.Count; i++)
            {
                if (this.Skills[i].CooldownRemaining > 0)
                {
                    this.Skills[i].CooldownRemaining -= 1;
                }
            }
        }

        /// <summary>
        /// Starts the bar over the battler with the given action-point goal.
        /// </summary>
        public void DisplayChanneling(int channelingActionPointsGoal)
        {
            _channelingProgressDisplay.BeginChanneling(channelingActionPointsGoal);
        }

        public void UpdateChanneling(int turnsElapsed)
        {
            _channelingProgressDisplay.UpdateChannelingProgress(turnsElapsed);
        }

        public void StopChanneling()
        {
            _channelingProgressDisplay.StopChanneling();
        }

        /// <summary>
        /// The base class applies the damage first, then the achievement check runs for a single
        /// hit of 5000 or more outside story mode, and the AI is told of the hit last.
        /// </summary>
        public override void Damage(int amount, bool isCritical = false, bool isBlocked = false, bool canRemoveDebuffs = true, bool ignoreInvulnerability = false, bool isUltimate = false)
        {
            base.Damage(amount, isCritical, isBlocked, canRemoveDebuffs, ignoreInvulnerability, isUltimate);

            if (amount >= 5000 && (!BattleScene.Instance.StoryModeActive))
            {
                AchievementHandler.UnlockAchievement(Achievements.DealHighDamageWithSingleAttack);
            }

            _ai.OnDamaged(amount, isCritical);
        }

        /// <summary>
        /// Starts the ordinary fade without going through Die; reaching zero opacity still reports
        /// EnemyDied unless the boss death animation is in use.
        /// </summary>
        public void FadeOut()
        {
            _opacity = 1;
            _isFadingOut = true;
        }

        /// <summary>
        /// The AI is notified first and can block death through CanDie, in which case nothing else
        /// happens. Otherwise the channeling bar and status displays are hidden before the death
        /// effect starts.
        /// </summary>
        public override void Die()
        {
            _ai.OnDie();

            if (!_ai.CanDie)
                return;
            
            base.Die();

            _channelingProgressDisplay.StopChanneling();

            StatusEffectDisplays.ForEach(x => x.Visible = false);
            
            if (UseBossDeathAnimation)
            {
                _isBossFadingOut = true;

                ApplyEffectAnimation(764);
				
				int commonEventId = 1472;
				// Need to find the event this way for gallery mode, and to check if this is a boss for battle tests
				GameCommonEvent commonEvent = (GameMap.Instance == null) ? new GameCommonEvent(Database.CommonEvents[commonEventId - 1]) : GameMap.Instance.CommonEvents.FirstOrDefault(x => x.Id == commonEventId);

                BattleScene.Instance.RunCommonEvent(commonEvent);
            }
            else
            {
                _opacity = 1;
                _isFadingOut = true;
                SoundEffects.PlayEnemyDeath();
            }
            
        }

        /// <summary>
        /// After the base class adds the effect, counts the non-beneficial effects present; eight
        /// or more unlock the achievement.
        /// </summary>
        public override void ApplyStatusEffect(StatusEffect effect, bool showFloatingText = true)
        {
            base.ApplyStatusEffect(effect, showFloatingText);

            // check numbers of debuffs for achievement
            int numberOfDebuffs = 0;

            for (int i = 0; i < StatusEffects.Count; i++)
            {
                if (!StatusEffects[i].IsBeneficial)
                {
                    numberOfDebuffs++;
                }
            }

            if (numberOfDebuffs >= 8)
            {
                AchievementHandler.UnlockAchievement(Achievements.HaveManyDebuffsActive);
            }

        }

        /// <summary>
        /// Replaces the idle animation and shows it at once.
        /// </summary>
        public void SetIdleAnimation(EnemyAnimation animation)
        {
            _idleAnimation = animation;
            CurrentAnimation = _idleAnimation;
        }

        /// <summary>
        /// Every animation type resolves to the idle animation, so enemies show a single animation
        /// regardless of the type requested.
        /// </summary>
        protected override IAnimation GetCachedAnimation(BattlerAnimationType animType)
        {
            return _idleAnimation;
        }

        /// <summary>
        /// AI.BeginTurn runs after the base turn start.
        /// </summary>
        protected override void BeginTakingTurn()
        {
            base.BeginTakingTurn();
            _ai.BeginTurn();
        }

        protected override void UpdateTakingTurn()
        {
            base.UpdateTakingTurn();

            // Do not update AI while an event is running
            if (_ai.RunningEventCommands)
                return;

            bool doBonusTurnNow = _doBonusTurn;
            _doBonusTurn = false;

            // Take turn
            _ai.TakeTurn(doBonusTurnNow);

            // Take bonus turn if needed, otherwise finish turn
            if (!_doBonusTurn || BattleScene.Instance.ValidPlayers.Count <= 0)
            {
                FinishTakingTurn();
            }
        }
        
        public void QueueBonusTurn()
        {
            _doBonusTurn = true;
        }

        /// <summary>
        /// The AI and channeling bar update every frame. The boss branch waits until events and
        /// effect animations finish before hiding the battler and reporting its death.
        /// </summary>
        public override void UpdateAnimations()
        {
            base.UpdateAnimations();

            _ai.Update();
            _channelingProgressDisplay.Update();

            if (_isBossFadingOut && !BattleScene.Instance.RunningEventCommands && !HasActiveEffectAnimations)
            {
                Visible = false;
                _isBossFadingOut = false;
                BattleScene.Instance.EnemyDied(this);
            }

            if (_isFadingOut)
            {
                _opacity -= GameTime.DeltaTime / FADE_OUT_TIME;
                if (_opacity <= 0)
                {
                    _opacity = 0;
                    _isFadingOut = false;
                    // With the boss death animation, EnemyDied comes from the boss branch above
                    // instead, so it is not reported twice.
                    if (!UseBossDeathAnimation)
                    {
                        BattleScene.Instance.EnemyDied(this);
                    }
                    
                }

                // Only the alpha changes; the idle animation keeps its RGB tint.
                if (GameObject != null)
                {
                    _idleAnimation.Color = new Color(_idleAnimation.Color.r, _idleAnimation.Color.g, _idleAnimation.Color.b,
                        (_opacity));
                }
                return;
            }
        }

        /// <summary>
        /// Releases the idle animation, AI and channeling bar after the base resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _idleAnimation.Dispose();
            _ai.Dispose();
            _channelingProgressDisplay.Dispose();
        }
    }
}
