/*
 * Base enemy behaviour that subclasses tune through virtual hooks. The constructor binds the owner
 * and the current BattleScene and applies scouting effects if the owner's id was already scouted.
 * Each TakeTurn either advances an active channel or calls FindAndUseSkill, which filters usable
 * skills, rolls ShouldUseSkill, picks a skill with PickSkillToUse, resolves targets in
 * GetTargetForSkill and calls Owner.UseSkill. If no skill is used, it falls back to a basic attack
 * on a random player. Channeling state is shared by the Begin, Update, Interrupt, Stop and Finish
 * channeling methods, and a finished channel fires the stored skill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using UnityEngine;

namespace Assets.Scripts.Battle.AI
{
    public abstract class EnemyAI
    {
        /// <summary>
        /// Turns counted since BeginChanneling; UpdateChanneling compares this with
        /// ChannelingTurnsGoal.
        /// </summary>
        private int _channelingTurnsElapsed;
        /// <summary>
        /// The skill fired by FinishChanneling; when it is null, finishing the channel only clears
        /// the bar.
        /// </summary>
        private BattleSkill _skillToUseWhenFinishedChanneling;
        /// <summary>
        /// Fixed target for the channeled skill. If it dies first, the channel stops without
        /// firing; if it is null, FinishChanneling picks targets from the skill's scope.
        /// </summary>
        private Battler _channelingTarget;
        protected virtual bool ShowChannelingBar => true;

        /// <summary>
        /// A percent chance compared with Random.Range(0, 100), whose upper bound is exclusive, so
        /// 50 passes on rolls 0 to 49, half the time.
        /// </summary>
        protected virtual int RegularUseSkillChance => 50;

        protected bool StoryModeActive => Battle.StoryModeActive;

        protected EnemyBattler Owner { get; private set; }

        protected BattleScene Battle { get; private set; }

        public virtual bool CanDie => true;

        public bool IsChanneling { get; private set; }

        public int ChannelingTurnsGoal { get; private set; }

        /// <summary>
        /// Set by each BeginChanneling call; OnStunned and InterruptChanneling both do nothing
        /// while it is false.
        /// </summary>
        protected virtual bool CanChannelingBeInterrupted { get; private set; }

        protected GameEvent RunningEvent { get; set; }

        public bool RunningEventCommands
        {
            // True only while an event started by RunEvent is both active and running its
            // interpreter.
            get { return RunningEvent != null && RunningEvent.InterpreterRunning && RunningEvent.Active; }
        }

        protected virtual Battler TauntSource
        {
            get
            {
                // Returns the source of the first taunt status whose source is alive and
                // targetable, or null, so a dead or untargetable taunter no longer forces
                // targeting.
                return Owner.StatusEffects.Where(x => x.IsTaunt && x.TauntSource != null && !x.TauntSource.IsDead && x.TauntSource.Targetable)
                    .Select(x => x.TauntSource)
                    .FirstOrDefault();
            }
        }

        protected EnemyAI(EnemyBattler owner)
        {
            Owner = owner;
            Battle = BattleScene.Instance;

            // The effects are applied here when this enemy's id is already in the scouted list;
            // OnScouted applies the same effects when it is called.
            if (MainData.PlayerData.ScoutedEnemies.Contains(owner.Id))
            {
                ApplyScoutingDebuffs();
            }
        }

        private void ApplyScoutingDebuffs()
        {
            // The effect comes from the first actor whose base class is Archer and who knows the
            // LitaScout skill; without either, nothing is applied.
            var lita = MainData.PlayerData.AllActors.FirstOrDefault(x => x.BaseClass == CharacterBaseClass.Archer);
            if (lita == null)
                return;

            var scoutSkill = lita.Skills.FirstOrDefault(x => x.SkillId == SkillIds.LitaScout);
            if (scoutSkill == null)
                return;

            var skill = scoutSkill;
            // At most one effect is applied: the specialization picks a pair, and the left
            // augmentation wins over the right. Each effect is hidden from the status list. In
            // this first branch, a physical defense of 100 multiplied by 0.95 becomes 95.
            if (lita.SpecializationClass == CharacterSpecializationClass.Ranger && skill.HasLeftAugmentation)
            {
                Owner.ApplyStatusEffect(new StatusEffect("Defense Down", "Physical defense is reduced", StatusIcons.StatusEffectIcon_LitaScoutReducedMagicDefense, 999)
                {
                    ActualPhysicalDefenseMultiplier = 0.95f,
                    DontShowInStatusEffectsList = true
                });
            }
            else if (lita.SpecializationClass == CharacterSpecializationClass.Ranger && skill.HasRightAugmentation)
            {
                Owner.ApplyStatusEffect(new StatusEffect("Vulnerability", "Increased chance of taking critical damage", StatusIcons.StatusEffectIcon_LitaScoutWeaknessToCrits, 999)
                {
                    IncomingCriticalHitRateBoost = 5,
                    DontShowInStatusEffectsList = true
                });
            }
            else if (lita.SpecializationClass == CharacterSpecializationClass.Valkyrie && skill.HasLeftAugmentation)
            {
                Owner.ApplyStatusEffect(new StatusEffect("Defense Down", "Magical defense is reduced", StatusIcons.StatusEffectIcon_LitaScoutReducedMagicDefense, 999)
                {
                    ActualMagicalDefenseMultiplier = 0.95f,
                    DontShowInStatusEffectsList = true
                });
            }
            else if (lita.SpecializationClass == CharacterSpecializationClass.Valkyrie && skill.HasRightAugmentation)
            {
                // Multiplies both experience and gold rewards by 1.05, so 200 EXP becomes 210.
                Owner.ApplyStatusEffect(new StatusEffect("Bonus EXP", "Grants bonus EXP when killed", StatusIcons.StatusEffectIcon_LitaScoutBonusExp, 999)
                {
                    ExperienceMultplier = 1.05f,
                    GoldMultiplier = 1.05f,
                    DontShowInStatusEffectsList = true
                });
            }
        }

        public virtual void OnStunned()
        {
            // A stun breaks the channel only if the channel was started as interruptible.
            if (IsChanneling && CanChannelingBeInterrupted)
            {
                InterruptChanneling();
            }
        }

        public virtual void OnDamaged(int amount, bool isCritical)
        {
        }

        public virtual void OnDie()
        {
        }

        public virtual void OnScouted()
        {
            ApplyScoutingDebuffs();
        }

        public virtual void OnStoryMode()
        {
            // Deals damage equal to the owner's current HP.
            Owner.Damage(Owner.BattlerStats.Hp, false, false, true, false, false);
        }

        public virtual void BeginTurn()
        {
        }

        public virtual void TakeTurn(bool isBonusTurn = false)
        {
            // While channeling, the turn is spent advancing the channel, and no other skill or
            // attack is chosen.
            if (IsChanneling)
            {
                UpdateChanneling();
                return;
            }

            FindAndUseSkill();
        }

        public void BeginChanneling(int channelingTurnsGoal, bool canBeInterrupted, BattleSkill skillToUseWhenFinished = null, Battler target = null)
        {
            // Starting a new channel discards any previous count, and the stored skill and target
            // are replaced as well.
            _channelingTurnsElapsed = 0;
            IsChanneling = true;
            ChannelingTurnsGoal = channelingTurnsGoal;
            CanChannelingBeInterrupted = canBeInterrupted;
            // ShowChannelingBar gates every channeling-bar call on Owner, so a subclass that hides
            // the bar skips display, update and stop alike.
            if (ShowChannelingBar)
            {
                Owner.DisplayChanneling(ChannelingTurnsGoal);
            }
            _skillToUseWhenFinishedChanneling = skillToUseWhenFinished;
            _channelingTarget = target;
        }

        protected virtual void UpdateChanneling()
        {
            if (!IsChanneling)
            {
                return;
            }
            // A dead fixed target ends the channel even when it cannot be interrupted.
            // InterruptChanneling stops only interruptible channels, StopChanneling then forces
            // the rest, and the stored skill never fires.
            if (_channelingTarget != null && _channelingTarget.IsDead)
            {
                InterruptChanneling();
                if (IsChanneling)
                {
                    StopChanneling();
                }
                return;
            }
            // With a goal of 2, the first channeling turn shows 1, and the second reaches 2 and
            // fires the skill on that same turn.
            _channelingTurnsElapsed++;
            if (ShowChannelingBar)
            {
                Owner.UpdateChanneling(_channelingTurnsElapsed);
            }
            if (_channelingTurnsElapsed >= ChannelingTurnsGoal)
            {
                FinishChanneling();
            }
        }

        public virtual void InterruptChanneling()
        {
            if (!CanChannelingBeInterrupted)
            {
                return;
            }

            // The "Interrupted" text appears only if a channel was active, but the state is reset
            // either way.
            if (IsChanneling)
            {
                Owner.ShowFloatingText("Interrupted", SystemColor.Red, FloatingTextAnimation.StaticWithFade);
            }
            StopChanneling();
        }

        public virtual void StopChanneling()
        {
            IsChanneling = false;
            _channelingTurnsElapsed = 0;
            _skillToUseWhenFinishedChanneling = null;
            _channelingTarget = null;
            ChannelingTurnsGoal = 0;

            if (ShowChannelingBar)
            {
                Owner.StopChanneling();
            }
        }

        public virtual void FinishChanneling()
        {
            // IsChanneling and the goal are cleared before the skill is used.
            // _channelingTurnsElapsed is left as it is here; BeginChanneling resets it.
            IsChanneling = false;
            ChannelingTurnsGoal = 0;

            if (_skillToUseWhenFinishedChanneling != null)
            {
                // The stored target takes priority; otherwise targets come from the skill's scope,
                // as in a normal turn.
                Owner.UseSkill(Battle, _skillToUseWhenFinishedChanneling, _channelingTarget != null ? new Battler[] { _channelingTarget } : GetTargetForSkill(_skillToUseWhenFinishedChanneling).ToArray(), true);
            }
            if (ShowChannelingBar)
            {
                Owner.StopChanneling();
            }
            _channelingTarget = null;
            _skillToUseWhenFinishedChanneling = null;
        }

        protected virtual void FindAndUseSkill()
        {
            var usableSkills = GetUsableSkills();
            var viablePlayerTargets = Battle.ValidPlayers;
            var viableEnemyTargets = Battle.ValidEnemies;

            // Confusion swaps the two lists, so a confused enemy aims its offensive choices at its
            // own side and its support choices at the players.
            if (Owner.StatusEffects.Any(x => x.StatusEffectType == StatusEffectType.Confused))
            {
                var tempList = viablePlayerTargets;
                viablePlayerTargets = viableEnemyTargets;
                viableEnemyTargets = tempList;
            }

            var tauntSource = TauntSource;
            // A live taunt replaces the offensive list with just the taunter.
            if (tauntSource != null)
            {
                viablePlayerTargets.Clear();
                viablePlayerTargets.Add(tauntSource);
            }

            // The skill path is tried only when some skill is usable and ShouldUseSkill agrees;
            // otherwise the turn falls to the basic attack below.
            if (usableSkills.Count > 0 && ShouldUseSkill(usableSkills, viablePlayerTargets, viableEnemyTargets))
            {
                // select skill
                var skill = PickSkillToUse(usableSkills, viablePlayerTargets, viableEnemyTargets);
                
                // decide targets
                var targets = GetTargetForSkill(skill).ToArray();
                // Targets are recomputed in GetTargetForSkill, which repeats the confusion and
                // taunt handling instead of reusing the lists above.
                Owner.UseSkill(Battle, skill, targets.ToArray());
            }
            else
            {
                // Pick random target
                if (viablePlayerTargets.Count > 0)
                {
                    var skillTarget = SelectEnemyTarget(null, viablePlayerTargets);

                    if (skillTarget != null)
                    {
                        Owner.UseSkill(Battle, Owner.AttackSkill, new Battler[] { skillTarget }, false);
                    }
                }
            }
        }

        protected List<Battler> GetTargetsWithoutEffect(IList<Battler> viableTargets, StatusEffectType effectType)
        {
            // Keeps the targets that lack the given effect type; StatusEffectType.None keeps every
            // target.
            return viableTargets.Where(x => effectType == StatusEffectType.None || x.StatusEffects.All(se => se.StatusEffectType != effectType)).ToList();
        }

        private List<Battler> GetTargetForSkill(BattleSkill skill)
        {
            var viablePlayerTargets = Battle.ValidPlayers;
            var viableEnemyTargets = Battle.ValidEnemies;

            if (Owner.StatusEffects.Any(x => x.StatusEffectType == StatusEffectType.Confused))
            {
                var tempList = viablePlayerTargets;
                viablePlayerTargets = viableEnemyTargets;
                viableEnemyTargets = tempList;
            }

            var tauntSource = TauntSource;
            if (tauntSource != null)
            {
                viablePlayerTargets.Clear();
                viablePlayerTargets.Add(tauntSource);
            }

            // decide targets
            var targets = new List<Battler>();
            // Scopes map to targets as follows: Self is the owner, SingleAlly is one chosen ally,
            // AllAllies is every ally, and Everyone is both sides. AllEnemies is every valid
            // player, and any other scope gets one chosen offensive target.
            if (skill.Scope == SkillScope.Self)
            {
                targets.Add(Owner);
            }
            else if (skill.Scope == SkillScope.SingleAlly)
            {
                targets.Add(SelectAllyTarget(skill, viableEnemyTargets));
            }
            else if (skill.Scope == SkillScope.AllAllies)
            {
                targets.AddRange(viableEnemyTargets);
            }
            else if (skill.Scope == SkillScope.Everyone)
            {
                targets.AddRange(viableEnemyTargets);
                targets.AddRange(viablePlayerTargets);
            }
            else if (skill.Scope == SkillScope.AllEnemies)
            {
                // Reads Battle.ValidPlayers afresh, so the confusion swap above does not apply to
                // this scope.
                viablePlayerTargets = Battle.ValidPlayers;
                
                targets.AddRange(viablePlayerTargets);
            }
            else
            {
                targets.Add(SelectEnemyTarget(skill, viablePlayerTargets));
            }
            return targets;
        }

        protected virtual List<BattleSkill> GetUsableSkills()
        {
            // Non-boss enemies with any CannotUseSkills status get no skills; bosses ignore that
            // status here.
            if (Owner.AIType != AIType.Boss)
            {
                if (Owner.StatusEffects.Any(x => x.CannotUseSkills))
                {
                    return new List<BattleSkill>();
                }
            }

            return Owner.Skills.Where(x =>
            {
                // A skill on cooldown is never usable. Past that, heals need a living enemy below
                // max HP, and buffs need a living enemy without the buff's effect type. Debuffs
                // need a valid player without their effect type, and all other skills pass.
                if (x.CooldownRemaining > 0)
                {
                    return false;
                }
                if (x.IsHeal)
                {
                    return Battle.Enemies.Where(e => !e.IsDead).Any(e => e.BattlerStats.Hp < e.BattlerStats.MaxHp);
                }
                if (x.IsBuff)
                {
                    return Battle.Enemies.Where(e => !e.IsDead).Any(e => e.StatusEffects.All(s => s.StatusEffectType != x.EffectType));
                }

                return !x.IsPrimarilyDebuff || Battle.ValidPlayers.Any(e => e.StatusEffects.All(s => s.StatusEffectType != x.EffectType));
            }).ToList();
        }

        protected virtual bool ShouldUseSkill(IList<BattleSkill> usableSkills, IList<Battler> viableEnemyTargets, IList<Battler> viableAllyTargets)
        {
            // Silence forces the basic attack, whatever the chance.
            if (Owner.IsSilenced)
            {
                return false;
            }

            return UnityEngine.Random.Range(0, 100) < RegularUseSkillChance;
        }

        protected virtual BattleSkill PickSkillToUse(IList<BattleSkill> usableSkills, IList<Battler> viableEnemyTargets, IList<Battler> viableAllyTargets)
        {
            // Uniform pick; the list is not empty, because FindAndUseSkill checks the count first.
            return usableSkills[UnityEngine.Random.Range(0, usableSkills.Count)];
        }

        protected virtual Battler SelectEnemyTarget(BattleSkill skill, IList<Battler> viableTargets)
        {
            // Debuffs prefer targets that lack the effect, and fall back to the whole list when
            // every target already has it.
            if (skill != null && skill.IsPrimarilyDebuff)
            {
                var targetsWithoutEffect = GetTargetsWithoutEffect(viableTargets, skill.EffectType).ToList();
                if (targetsWithoutEffect.Count > 0)
                {
                    viableTargets = targetsWithoutEffect;
                }
            }

            // Expects a non-empty list: with zero entries, Random.Range(0, 0) returns 0 and the
            // indexing fails.
            return viableTargets[UnityEngine.Random.Range(0, viableTargets.Count)];
        }

        protected virtual Battler SelectAllyTarget(BattleSkill skill, IList<Battler> viableTargets)
        {
            // A heal goes to a random damaged ally when one exists and skips the buff filter;
            // otherwise selection continues as for buffs or plain picks.
            if (skill != null && skill.IsHeal)
            {
                var targetsNeedingHealing = viableTargets.Where(x => x.BattlerStats.Hp < x.BattlerStats.MaxHp).ToList();
                if (targetsNeedingHealing.Count > 0)
                {
                    return targetsNeedingHealing[UnityEngine.Random.Range(0, targetsNeedingHealing.Count)];
                }
            }
            if (skill != null && skill.IsBuff)
            {
                var targetsWithoutEffect = GetTargetsWithoutEffect(viableTargets, skill.EffectType).ToList();
                if (targetsWithoutEffect.Count > 0)
                {
                    viableTargets = targetsWithoutEffect;
                }
            }

            return viableTargets[UnityEngine.Random.Range(0, viableTargets.Count)];
        }

        protected virtual void RunEvent(int eventId)
        {
            // An id with no matching map event leaves RunningEvent unchanged and runs nothing.
            var gameEvent = Battle.BattleMap.GetEvent(eventId);
            if (gameEvent != null)
            {
                RunningEvent = gameEvent;
                gameEvent.ForceRunInterpreter();
            }
        }

        protected Battler GetSingleTarget()
        {
            var tauntSource = TauntSource;
            var viablePlayerTargets = Battle.ValidPlayers;
            // Returns null when no valid player remains; otherwise it returns the taunter if there
            // is one, or else a random player.
            if (Battle.ValidPlayers.Count == 0)
            {
                return null;
            }
            if (tauntSource == null)
            {
                return SelectEnemyTarget(null, viablePlayerTargets);
            }
            return tauntSource;
        }

        protected void UseRandomSkill()
        {
            // Unlike FindAndUseSkill, this checks only cooldown: no silence, status, chance, or
            // heal, buff or debuff condition applies.
            var usableSkills = Owner.Skills.Where(x => x.CooldownRemaining <= 0).ToArray();
            var skill = usableSkills.Length > 0 ? usableSkills[UnityEngine.Random.Range(0, usableSkills.Length)] : null;
            if (skill == null)
            {
                // With no skill off cooldown, it falls back to a basic attack on GetSingleTarget,
                // which can be null when no players remain.
                Owner.UseSkill(Battle, Owner.AttackSkill, new Battler[]
                {
                    GetSingleTarget()
                }, false);
            }
            else
            {
                // decide targets
                Battler[] targets;
                // Scopes outside these five, such as Everyone, pass null targets to UseSkill.
                switch (skill.Scope)
                {
                    case SkillScope.SingleEnemy:
                        targets = new Battler[] { GetSingleTarget() };
                        break;
                    case SkillScope.AllEnemies:
                        targets = Battle.ValidPlayers.ToArray();
                        break;
                    case SkillScope.Self:
                        targets = new Battler[]
                        {
                            Owner
                        };
                        break;
                    case SkillScope.AllAllies:
                        targets = Battle.ValidEnemies.ToArray();
                        break;
                    case SkillScope.SingleAlly:
                        targets = new Battler[]
                        {
                            Battle.ValidEnemies[UnityEngine.Random.Range(0, Battle.ValidEnemies.Count)]
                        };
                        break;
                    default:
                        targets = null;
                        break;
                }
                Owner.UseSkill(Battle, skill, targets);
            }
        }

        public virtual void Update()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
