/*
 * Builds and runs the battle version of a party member from a GameActor. The constructor picks an
 * attack skill, a turn icon, the command list, animations and unlocked skills, turns lingering
 * stat modifiers into status effects, fills HP and MP, and sets the offsets for on-screen
 * indicators. Status effect changes refresh the HUD once SetHud has supplied it, and clamp HP and
 * MP to their possibly changed maximums. Taking damage and dying switch animations, apply injuries
 * and handle reraise. Turns are handed to PlayerTurnHandler and end on the update after it reports
 * that input is complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.Skills.Adrian;
using Assets.Scripts.Battle.Skills.Doren;
using Assets.Scripts.Battle.Skills.Lita;
using Assets.Scripts.Battle.Skills.Seri;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Game;
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.UI.Windows.Battle;
using UnityEngine;

namespace Assets.Scripts.Battle
{
    public class PlayerBattler : Battler
    {
        /// <summary>
        /// Null until SetHud is called, so status changes made during construction skip the HUD
        /// refresh.
        /// </summary>
        private PlayerHudWindow _hud;

        /// <summary>
        /// Chosen in the constructor from base class and specialization rather than taken from
        /// Skills; it stays null for a base class the switch does not list.
        /// </summary>
        private BattleSkill _attackSkill;
        /// <summary>
        /// Set when a turn begins and cleared once PlayerTurnHandler reports that the turn's input
        /// is finished; the following update then ends the turn.
        /// </summary>
        private bool _waitingForInput;

        public override int Id
        {
            get { return Actor.ActorId; }
        }

        public GameActor Actor { get; private set; }

        public override int Level
        {
            get { return Actor.Level; }
        }

        /// <summary>
        /// Width and height feed the indicator offsets computed at the end of the constructor.
        /// </summary>
        public override int SpriteWidth
        {
            get { return 10; }
        }

        public override int SpriteHeight
        {
            get { return 32; }
        }

        public string FaceGraphicName { get; set; }
        public int FaceIndex { get; set; }

        public List<BattleSkill> Skills { get; private set; }
        public List<BattlerCommandOption> BattleOptions { get; private set; }

        /// <summary>
        /// The setter pushes the tint to the defending, damage and idle cached animations as well
        /// as the base sprite, skipping any that were never created.
        /// </summary>
        public override Color Color
        {
            get { return base.Color; }
            set
            {
                base.Color = value;

                IAnimation defendingAnimation = GetCachedAnimation(BattlerAnimationType.Defending);
                if (defendingAnimation != null)
                    defendingAnimation.Color = value;

                IAnimation damageAnimation = GetCachedAnimation(BattlerAnimationType.Damage);
                if (damageAnimation != null)
                    damageAnimation.Color = value;

                IAnimation idleAnimation = GetCachedAnimation(BattlerAnimationType.IdleStance);
                if (idleAnimation != null)
                    idleAnimation.Color = value;
            }
        }

        /// <summary>
        /// Order matters here: every AssignAnimation call runs before
        /// SetAnimation(DefaultAnimation), and the stat modifiers are rebuilt as status effects
        /// before HP and MP are filled.
        /// </summary>
        public PlayerBattler(GameActor actor, int x, int y, int z)
            : base(actor, actor.Name, x, y + 16, z)
        {
            Actor = actor;

            // Any of the four enchantment slots holding FirstStrike is enough.
            if (actor.Enchantment == Enchantment.FirstStrike || actor.EnchantmentTier2 == Enchantment.FirstStrike || actor.EnchantmentTier3 == Enchantment.FirstStrike || actor.EnchantmentTier4 == Enchantment.FirstStrike)
                FirstStrike = true;

            // Initialize the actor's attack skill based on their profession
            // This is set manually since actors can forget skills.
            switch (actor.BaseClass)
            {
                case CharacterBaseClass.Archer:
                    _attackSkill = new LitaAttack(this);
                    break;
                case CharacterBaseClass.Warrior:
                    // Warriors get a separate attack when specialized as Berserker, and mages get
                    // one when specialized as BattleMage.
                    _attackSkill = actor.SpecializationClass != CharacterSpecializationClass.Berserker
                        ? (BattleSkill) new AdrianAttack(this)
                        : new BerserkerAttack(this);
                    break;
                case CharacterBaseClass.Mage:
                    _attackSkill = actor.SpecializationClass != CharacterSpecializationClass.BattleMage
                        ? (BattleSkill) new SeriAttack(this)
                        : new BattleMageAttack(this);
                    break;
                case CharacterBaseClass.Bard:
                    _attackSkill = new DorenAttack(this);
                    break;
            }

            // Picks the horizontal tile on the turn icon sheet: Archer 17, Warrior 19, Bard 18,
            // and any other class 16.
            int spriteRowIndex = actor.BaseClass == CharacterBaseClass.Archer
                ? 17
                : actor.BaseClass == CharacterBaseClass.Warrior
                    ? 19
                    : actor.BaseClass == CharacterBaseClass.Bard ? 18 : 16;
            int spriteColumnIndex = 19;

            TurnIcon = ResourceUtility.LoadTexture("Icons", "Turn Icons");
            // Tiles are 18 pixels square and the y offset is counted down from the top of the
            // texture; for an Archer this gives x = 17*18 = 306 and y = height - 20*18 = height -
            // 360.
            TurnIconRect = new Rect(spriteRowIndex*18, TurnIcon.height - (spriteColumnIndex + 1)*18, 18, 18);
            TurnIconColor = new Color(0.3058824f, 0.4431373f, 0.09411765f);
            // Throws for any actor name PlayerIconFactory does not recognise.
            PlayerTurnWindowIcon = PlayerIconFactory.GetTurnWindowIcon(actor.Name);

            // Every player gets these seven commands in this order; Story difficulty appends an
            // eighth.
            BattleOptions = new List<BattlerCommandOption>(new[]
            {
                new BattlerCommandOption {CommandType = BattleCommandType.Attack, Text = "Attack"},
                new BattlerCommandOption {CommandType = BattleCommandType.Skills, Text = "Skills"},
                new BattlerCommandOption {CommandType = BattleCommandType.Item, Text = "Items"},
                new BattlerCommandOption {CommandType = BattleCommandType.Defend, Text = "Defend"},
                new BattlerCommandOption {CommandType = BattleCommandType.Escape, Text = "Escape"},
                new BattlerCommandOption {CommandType = BattleCommandType.Wait, Text = "Wait"},
                new BattlerCommandOption {CommandType = BattleCommandType.Status, Text = "Status"}
            });

            if (MainData.PlayerData.DifficultyMode == DifficultyMode.Story)
                BattleOptions.Add(new BattlerCommandOption() { CommandType = BattleCommandType.StoryMode, Text = "Story Mode" });

            Name = actor.Name;
            FaceGraphicName = actor.FaceTextureName;
            FaceIndex = actor.FaceIndex;
            AttackAnimationId = actor.AttackAnimationId;
            GameObject = new GameObject {name = actor.Name};
            // AnimationSet is null when no battler animation matches the actor's id.
            AnimationSet = Database.BattlerAnimations.FirstOrDefault(a => a.ID == actor.BattlerAnimationId);

            // MAGE SPEC ANIMATIONS
            if (actor.SpecializationClass == CharacterSpecializationClass.BattleMage)
            {
                // Each AssignAnimation call disposes any animation already cached for that type
                // before replacing it.
                AssignAnimation(BattlerAnimationType.SkillUse, 543);
                AssignAnimation(BattlerAnimationType.Item, 544);
                AssignAnimation(BattlerAnimationType.Victory, 545);
                AssignAnimation(BattlerAnimationType.LeftHand, 546);
                AssignAnimation(BattlerAnimationType.RightHand, 546);
                AssignAnimation(BattlerAnimationType.IdleStance, 547);
                AssignAnimation(BattlerAnimationType.Dead, 548);
                AssignAnimation(BattlerAnimationType.Damage, 551);
                AssignAnimation(BattlerAnimationType.Defending, 552);
                // This PhaseIn is replaced below when the class-based phase-in animation is
                // assigned.
                AssignAnimation(BattlerAnimationType.PhaseIn, 552);
            }
            // WARRIOR SPEC ANIMATIONS
            else if (actor.SpecializationClass == CharacterSpecializationClass.Berserker)
            {
                AssignAnimation(BattlerAnimationType.SkillUse, 537);
                AssignAnimation(BattlerAnimationType.Item, 510);
                AssignAnimation(BattlerAnimationType.Victory, 511);
                AssignAnimation(BattlerAnimationType.LeftHand, 513);
                AssignAnimation(BattlerAnimationType.RightHand, 513);
                AssignAnimation(BattlerAnimationType.IdleStance, 514);
                AssignAnimation(BattlerAnimationType.Dead, 509);
                AssignAnimation(BattlerAnimationType.Damage, 535);
                AssignAnimation(BattlerAnimationType.Defending, 534);
            }

            // The checks run in order, so Archer and Bard win before any specialization test,
            // BattleMage is tested before plain Mage, and Berserker before plain Warrior; a class
            // matching none falls through to id 0.
            var phaseInId = actor.BaseClass == CharacterBaseClass.Archer
                ? 159
                : actor.BaseClass == CharacterBaseClass.Bard
                    ? 109
                    : actor.SpecializationClass == CharacterSpecializationClass.BattleMage
                        ? 553
                        : actor.BaseClass == CharacterBaseClass.Mage ? 74 : actor.SpecializationClass == CharacterSpecializationClass.Berserker
                            ? 538
                            : actor.BaseClass == CharacterBaseClass.Warrior ? 59 : 0;
            AssignAnimation(BattlerAnimationType.PhaseIn, phaseInId);

            // Uses the same order as the phase-in chain; a plain Mage uses the same id for
            // entering and leaving.
            var phaseOutId = actor.BaseClass == CharacterBaseClass.Archer
                ? 21
                : actor.BaseClass == CharacterBaseClass.Bard
                    ? 102
                    : actor.SpecializationClass == CharacterSpecializationClass.BattleMage
                        ? 546
                        : actor.BaseClass == CharacterBaseClass.Mage ? 74 : actor.SpecializationClass == CharacterSpecializationClass.Berserker
                            ? 513
                            : actor.BaseClass == CharacterBaseClass.Warrior ? 51 : 0;
            AssignAnimation(BattlerAnimationType.PhaseOut, phaseOutId);

            // Defending and Damage start hidden, whatever their source.
            var defendingAnimation = GetCachedAnimation(BattlerAnimationType.Defending);

            if (defendingAnimation != null)
                defendingAnimation.Visible = false;

            var damageAnimation = GetCachedAnimation(BattlerAnimationType.Damage);

            if (damageAnimation != null)
                damageAnimation.Visible = false;

            Skills = new List<BattleSkill>();
            // Sorting by LevelUnlockedAt keeps the battle skill list in unlock order; skills with
            // any status other than Unlocked are left out.
            var skills = actor.Skills.OrderBy(s => s.LevelUnlockedAt).ToList();

            for (int i = 0; i < skills.Count; i++)
            {
                if (skills[i].SkillStatus == SkillStatus.Unlocked)
                    Skills.Add(BattleSkillFactory.GetSkill(this, skills[i]));
            }

            // The modifiers are copied before the list is cleared so the loop can still read them.
            // Each one returns as a stackable StatusEffect carrying its name, description, icon,
            // parameters and both multipliers, applied without floating text.
            var statModifiers = BattlerStats.StatModifiers.ToList();
            BattlerStats.StatModifiers.Clear();

            for (int i = 0; i < statModifiers.Count; i++)
            {
                ApplyStatusEffect(new StatusEffect(statModifiers[i].Name, statModifiers[i].Description, statModifiers[i].IconRect,
                                                   999, true, statModifiers[i].DescriptionParameters)
                {
                    ActualAgilityMultiplier = statModifiers[i].ActualAgilityMultiplier,
                    ActualPowerMultiplier = statModifiers[i].ActualPowerMultiplier,
                    IsStackable = true
                }, false);
            }

            // Set the animation
            SetAnimation(DefaultAnimation);

            // Set default the hp and mp to full
            BattlerStats.Hp = BattlerStats.MaxHp;
            // Berserkers start with empty MP and skip the next regeneration; everyone else starts
            // at full MP.
            BattlerStats.Mp = BattlerStats.SpecializationClass == CharacterSpecializationClass.Berserker ? 0 : BattlerStats.MaxMp;
            SkipNextRegen = BattlerStats.SpecializationClass == CharacterSpecializationClass.Berserker;

            // SETUP STATIC INDICATOR POSITIONS
            // X/Y are set to the bottom of the player sprite, 
            // some things (like target cursors) need to be above the character
            // and the battler position is set 16 pixels lower than that.
            DamageNumbersAlignment = TextAlignment.Center;
            SkillUseTextAlignment = TextAlignment.Center;
            StatusEffectTextAlignment = TextAlignment.Center;
            SkillUseTextX = X;
            SkillUseTextY = Y - 16;
            AddStatusEffectTextX = X + SpriteWidth;
            AddStatusEffectTextY = Y;
            RemoveStatusEffectTextX = X;
            RemoveStatusEffectTextY = Y + 16;
            FeetAnimationX = X;
            // With SpriteHeight 32, feet and damage numbers sit 16 pixels below Y, the head 16
            // above, and the target cursor 32 above, which is 16 above the y the caller passed.
            FeetAnimationY = Y + SpriteHeight / 2;
            CenterAnimationX = X;
            CenterAnimationY = Y;
            HeadAnimationX = X;
            HeadAnimationY = Y - SpriteHeight / 2;
            ScoutedTextX = X;
            ScoutedTextY = Y;
            DamageNumberX = X;
            DamageNumberY = Y + SpriteHeight / 2;
            ChargeBarX = X;
            ChargeBarY = Y;
            TargetCursorX = X;
            TargetCursorY = Y - SpriteHeight;
        }

        /// <summary>
        /// Refreshes the icons right away because effects applied in the constructor ran while _hud
        /// was still null.
        /// </summary>
        public void SetHud(PlayerHudWindow hud)
        {
            _hud = hud;
            _hud.UpdateStatusEffectIcons();
        }

        /// <summary>
        ///   Assigns an animation to the requested type.
        /// </summary>
        /// <param name="animationType">Type of animation to set</param>
        /// <param name="animationId">Animtion data id number</param>
        private void AssignAnimation(BattlerAnimationType animationType, int animationId)
        {
            // Any previous animation for this type is disposed before the slot is overwritten.
            if (CachedAnimations.ContainsKey(animationType) && CachedAnimations[animationType] != null)
                CachedAnimations[animationType].Dispose();

            var animation = Database.Animations.FirstOrDefault(x => x.Id == animationId);

            // An unknown id leaves the method early without creating a replacement.
            if (animation == null)
                return;

            // The fast-animation setting applies only to types that CanAnimationBeSpedUp allows,
            // and the new animation is created hidden.
            var battleAnimation = new BattleAnimation(GameScreen.BattleScreen, animation, X, Y, Z, GameObject, 0, 0, null, 0,
                                                      false, CanAnimationBeSpedUp(animationType) ? Assets.Scripts.Config.CustomSettings.FastBattleAnimations : false);
            CachedAnimations[animationType] = battleAnimation;
            battleAnimation.Visible = false;
        }

        /// <summary>
        ///   Determines if the player can use the specified skill.
        /// </summary>
        /// <returns><c>true</c> if player can use the skill; otherwise, <c>false</c>.</returns>
        /// <param name="skill">Skill to check if can be used</param>
        public bool CanUseSkill(BattleSkill skill)
        {
            // All three conditions must hold, and the charge check applies only to ultimates; for
            // example, an ultimate with UltCost 100 is refused at 80 percent charge even with
            // enough MP.
            return skill.CanUse && BattlerStats.Mp >= skill.MpCost && (!skill.IsUltimate || skill.UltCost <= BattleScene.Instance.UltManager.CurrentChargePercentage);
        }

        /// <summary>
        ///   Uses the attack skill of the player on the given target.
        /// </summary>
        /// <param name="battle">BattleScene</param>
        /// <param name="target">Target of the attack</param>
        public void DoAttack(BattleScene battle, Battler target)
        {
            // Wraps the single target in an array and sends the class-based attack skill through
            // the same UseSkill path as other skills.
            UseSkill(battle, _attackSkill, new[] { target }, false);
        }

        /// <summary>
        ///   Applies a status effect to the battler
        /// </summary>
        /// <param name="effect">Effect to add</param>
        /// <param name="showFloatingText">Show floating text of the effect being added</param>
        public override void ApplyStatusEffect(StatusEffect effect, bool showFloatingText = true)
        {
            base.ApplyStatusEffect(effect, showFloatingText);

            if (_hud != null)
                _hud.UpdateStatusEffectIcons();

            // Applying an effect can change the maximums, so HP and MP are clamped afterwards; for
            // example, MaxHp falling to 150 with 180 HP leaves 150 HP.
            if (BattlerStats.MaxHp < BattlerStats.Hp)
                BattlerStats.Hp = BattlerStats.MaxHp;

            if (BattlerStats.MaxMp < BattlerStats.Mp)
                BattlerStats.Mp = BattlerStats.MaxMp;

            var beneficialEffects = 0;

            // Every application recounts the beneficial effects, and eight or more unlocks the
            // achievement.
            for (int i = 0; i < StatusEffects.Count; i++)
            {
                if (StatusEffects[i].IsBeneficial)
                    beneficialEffects++;
            }

            if (beneficialEffects >= 8)
                AchievementHandler.UnlockAchievement(Achievements.HaveManyBuffsActive);
        }

        /// <summary>
        ///   Removes the given status effect from the battler
        /// </summary>
        /// <param name="effect">Effect to remove</param>
        /// <param name="removeAllStacks">Remove all stacks of the given effect</param>
        /// <param name="dontShowFloatingText">Don't show the status effect removed floating text</param>
        public override void RemoveStatusEffect(StatusEffect effect, bool removeAllStacks = false, bool dontShowFloatingText = false)
        {
            base.RemoveStatusEffect(effect, removeAllStacks, dontShowFloatingText);

            if (_hud != null)
                _hud.UpdateStatusEffectIcons();

            // Removal can lower the maximums too, so the same clamp follows.
            if (BattlerStats.MaxHp < BattlerStats.Hp)
                BattlerStats.Hp = BattlerStats.MaxHp;

            if (BattlerStats.MaxMp < BattlerStats.Mp)
                BattlerStats.Mp = BattlerStats.MaxMp;
        }

        /// <summary>
        ///   Take the given amount of damage
        /// </summary>
        /// <param name="amount">Amount to damage</param>
        /// <param name="isCritical">Whether the hit is critical</param>
        /// <param name="isBlocked">Used to trigger damage or block animations</param>
        /// <param name="canRemoveDebuffs">Can the add-on effect remove debuffs</param>
        /// <param name="ignoreInvulnerability">Ignore invulnerability setting</param>
        /// <param name="isUltimate">Whether or not the player's ultimate skill is what damaged the player.</param>
        public override void Damage(int amount, bool isCritical = false, bool isBlocked = false, bool canRemoveDebuffs = true, bool ignoreInvulnerability = false, bool isUltimate = false)
        {
            // Invulnerability reduces a hit to 1 damage rather than 0 unless the caller asks to
            // ignore it.
            if (PlayerSettings.InvulnerabilityEnabled && !ignoreInvulnerability)
                amount = 1;

            // The base damage runs before the Berserker MP gain below, so the gain happens even on
            // a killing hit.
            base.Damage(amount, isCritical, isBlocked, canRemoveDebuffs, ignoreInvulnerability, isUltimate);

            // Berserkers gain two energy charges after taking a hit.
            if (BattlerStats.SpecializationClass == CharacterSpecializationClass.Berserker)
                BattlerStats.Mp += 2;

            // A block shows the defending pose only while the battler is alive; a blocked hit that
            // kills still plays the damage animation.
            SetAnimation(isBlocked && !IsDead
                             ? BattlerAnimationType.Defending
                             : BattlerAnimationType.Damage);
        }

        /// <summary>
        ///   Kills the battler, applies an injury and either revives it
        ///   through reraise or plays the death animation.
        /// </summary>
        public override void Die()
        {
            // After the base death logic and the reraise branch, effects that persist neither
            // beyond battle nor beyond death are removed silently. The loop works from a snapshot
            // because each removal changes StatusEffects.
            base.Die();
            // This first injury is used only for its name: injuries of that name stack up to five,
            // and a fresh one is applied while fewer than five exist.
            var injury = InjuryFactory.GetInjury(Actor);

            if (StatusEffects.Count(x => x.Name == injury.Name) < 5)
                ApplyStatusEffect(InjuryFactory.GetInjury(Actor));

            // Without reraise, the death animation plays at a fixed screen position; with it, the
            // battler is healed by a quarter of MaxHp, truncated, so MaxHp 301 gives 75 HP.
            if (!HasReraise)
            {
                var deathAnimationData = Database.Animations.FirstOrDefault(x => x.Id == 670);
                BattleScene.Instance.RunAnimation(new BattleAnimation(GameScreen.BattleScreen, deathAnimationData, 160, 120, 27700, null, 0, 0, null, 0,
                                                                      false, Assets.Scripts.Config.CustomSettings.FastBattleAnimations));
            }
            else
            {
                Heal((int) (BattlerStats.MaxHp*0.25f), false, true);
            }

            // Remove certain effects even if they don't wear off on battlers.
            foreach (var effect in StatusEffects.Where(x => !x.PersistsBeyondBattle && !x.PersistsBeyondDeath).ToList())
                RemoveStatusEffect(effect, dontShowFloatingText: true);
        }

        /// <summary>
        ///   Set the battler current state as Defending.
        /// </summary>
        public override void Defend()
        {
            base.Defend();
            // Defend resets to the default animation after the base state change.
            SetAnimation(DefaultAnimation);
        }

        /// <summary>
        ///   Run logic for when the battler begins to take their turn.
        /// </summary>
        protected override void BeginTakingTurn()
        {
            base.BeginTakingTurn();

            // PlayerTurnHandler takes over input for this battler from here.
            PlayerTurnHandler.Instance.BeginTurn(this);
            _waitingForInput = true;
        }

        /// <summary>
        ///   Run logic for when the battler is updating their turn.
        /// </summary>
        protected override void UpdateTakingTurn()
        {
            base.UpdateTakingTurn();

            // UpdateTurn returning true clears the flag, and FinishTakingTurn runs on the next
            // update rather than the same one.
            if (_waitingForInput)
                _waitingForInput = !PlayerTurnHandler.Instance.UpdateTurn(this);
            else
                FinishTakingTurn();
        }

        /// <summary>
        ///   Disposes the battler.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
