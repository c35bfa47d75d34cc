/*
 * Runs a boss that loops a twelve-skill pattern of lava attacks, an armor-breaking Lava Ball, a
 * one-turn Lava Beam channel and Submerge. Submerge strips the boss's status effects and summons
 * three enemies with Id ADD_ENEMY_ID. It also hides the boss and makes it untargetable. While
 * submerged, TakeTurn only counts down. When the timer runs out or no adds remain, it casts the
 * emerge attack, which restores visibility and applies a lava damage-over-time. If adds are alive
 * at emergence, a bonus turn is queued and Devours them to heal the boss.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class WurmAI : BossAI
    {
        /// <summary>
        /// Enemy Id of the summoned add. The constructor marks it as scouted, and TakeTurn uses it
        /// to find live adds.
        /// </summary>
        private const int ADD_ENEMY_ID = 922;
        //If it dives, it will summon 3 lava bugs and become untargetable for up to 2 turns.

        private const int MeltArmorPotency = 3;
        private const int LavaBeamPotency = 30;
        private const int LavaSprayPotency = 7;
        private const int EmergeLavaSprayPotency = 2;
        private const int EmergeLavaSprayDotPotency = 2;

        private CustomSkill _lavaBeam;
        private CustomSkill _lavaSpray;
        private CustomSkill _dive;
        private CustomSkill _emerge;
        private CustomSkill _meltArmor;
        private CustomSkill _devour;
        private int _patternIndex;
        private CustomSkill[] _pattern;
        private bool _submerged;
        /// <summary>
        /// Set to 2 by Dive and decremented once per regular turn while submerged.
        /// </summary>
        private int _submergeTurnsRemaining;

        public WurmAI(EnemyBattler owner) : base(owner)
        {
            _lavaSpray = new CustomSkill(Owner, "Lava Spray", false, 281, 12, SkillScope.AllEnemies, DamageType.Physical, LavaSpray);
            _dive = new CustomSkill(Owner, "Submerge", false, 628, 1, SkillScope.Self, DamageType.Physical, Dive);
            // Emerge has an empty name and is cast only from TakeTurn, never from the pattern.
            _emerge = new CustomSkill(Owner, string.Empty, true, 629, 40, SkillScope.AllEnemies, DamageType.Physical, Emerge);
            _meltArmor = new CustomSkill(Owner, "Lava Ball", false, 630, 12, SkillScope.SingleEnemy, DamageType.Physical, MeltArmor);
            // AllAllies skill cast directly from the bonus turn, with the live adds as targets.
            _devour = new CustomSkill(Owner, "Devour", false, 141, 4, SkillScope.AllAllies, DamageType.Physical, Devour);
            _lavaBeam = new CustomChannelSkill(Owner, "Lava Beam", 1, 0, 0, new Skill
            {
                PerTargetAnimationId = 225,
                PerTargetAnimationPayloadFrame = 13,
                Scope = SkillScope.SingleEnemy
            }, null, LavaBeam, true, true);

            // Twelve steps with two dives. Each dive is followed by submerged regular turns, and
            // those turns don't advance the pattern.
            _pattern = new CustomSkill[]
            {
                _lavaSpray,
                _meltArmor,
                _lavaSpray,
                _dive,
                _lavaBeam,
                _lavaSpray,
                _meltArmor,
                _lavaSpray,
                _lavaBeam,
                _dive,
                _lavaSpray,
                _lavaSpray,
            };

            MainData.PlayerData.AddScoutedEnemy(ADD_ENEMY_ID);
        }

        private void Dive(List<Battler> targets)
        {
            _submerged = true;
            _submergeTurnsRemaining = 2;

            // Removes the first effect until the list is empty, so every status effect on the boss
            // is cleared before it submerges.
            while (Owner.StatusEffects.Count > 0)
            {
                Owner.RemoveStatusEffect(Owner.StatusEffects[0], true, true);
            }

            const bool highlight = true;
            //Add 3 bugs
            Battle.AddEnemy(ADD_ENEMY_ID, highlight);
            Battle.AddEnemy(ADD_ENEMY_ID, highlight);
            Battle.AddEnemy(ADD_ENEMY_ID, highlight);

            // Sets saturation 0.8 on every valid enemy's animation. Each CurrentAnimation must be
            // an EnemyAnimation, or the cast throws.
            Battle.ValidEnemies.ForEach(x => ((EnemyAnimation)x.CurrentAnimation).Saturation = 0.8f);

            Owner.Visible = false;
            Owner.Targetable = false;
        }

        private void Emerge(List<Battler> targets)
        {
            _submerged = false;
            _submergeTurnsRemaining = 0;

            foreach (var combatant in Battle.ValidPlayers)
            {
                var damage = DamageCalculator.CalculateDamage(Owner, combatant, DamageType.Physical, EmergeLavaSprayPotency);
                combatant.Damage(damage, false, false, true, false);

                // The damage-over-time is applied only to survivors that took positive damage, so
                // a zero-damage hit leaves no Lava effect.
                if (combatant.IsDead == false && damage > 0)
                {
                    const bool showNotification = true;
                    combatant.ApplyStatusEffect(new StatusEffect("Lava", "Deals damage each turn", StatusIcons.StatusEffectIcon_CaveOfLifeWurmLavaDot, 2, false)
                    {
                        DamagePerTurn = DamageCalculator.CalculateDamage(Owner, combatant, DamageType.Physical, EmergeLavaSprayDotPotency, true, true, true),
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    }, showNotification);
                }
            }

            Owner.Visible = true;
            Owner.Targetable = true;
        }

        private void LavaBeam(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, LavaBeamPotency), false, false, true, false);
            }
        }

        private void LavaSpray(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, LavaSprayPotency), false, false, true, false);
            }
        }

        private void MeltArmor(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, MeltArmorPotency), false, false, true, false);

                if (target.IsDead == false)
                {
                    const bool showNotification = true;
                    // Survivors get both defense multipliers at 0.2 for 3 turns, expiring at end
                    // of turn.
                    target.ApplyStatusEffect(new StatusEffect("Defense Down", "Defense is significantly reduced", StatusIcons.StatusEffectIcon_CaveOfLifeWurmMeltArmor, 3, false)
                    {
                        ActualPhysicalDefenseMultiplier = 0.2f,
                        ActualMagicalDefenseMultiplier = 0.2f,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    }, showNotification);
                }
            }
        }

        private void Devour(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Die();
            }

            // The 10% share is truncated to int before multiplying: with MaxHp 995 and three adds,
            // the heal is 3 * 99 = 297.
            Owner.Heal(targets.Count * (int)(Owner.BattlerStats.MaxHp * 0.1f));
        }

        #region Turn Taking

        public override void TakeTurn(bool isBonusTurn = false)
        {
            // Live adds are collected before either branch, so both the Devour targets and the
            // emerge decision use the count at the start of the turn.
            var adds = Battle.ValidEnemies.Where(x => x.Id == ADD_ENEMY_ID).ToList();

            //  Bonus turn uses Devour on all live adds
            if (isBonusTurn)
            {
                // With no adds alive, the bonus turn does nothing.
                if (adds.Count > 0)
                {
                    Owner.UseSkill(Battle, _devour, adds.ToArray());
                }
                return;
            }

            if (_submerged)
            {
                // Trace after Dive: the first submerged turn drops the timer to 1 and stays under
                // if adds live, and the second drops it to 0 and emerges. If every add has died,
                // the next turn emerges regardless of the timer.
                _submergeTurnsRemaining--;
                //  If time to emerge or there are no more adds, emerge.
                //  If emerging from having adds, queue a bonus turn.
                if (_submergeTurnsRemaining <= 0 || adds.Count == 0)
                {
                    if (adds.Count > 0)
                    {
                        // Queued before emerging, so the bonus turn can Devour the adds that
                        // outlived the submersion.
                        Owner.QueueBonusTurn();
                    }
                    Owner.UseSkill(Battle, _emerge, Battle.ValidPlayers.ToArray());
                }
                // Submerged turns return without reaching the base turn, so no pattern skill is
                // used while under.
                return;
            }

            base.TakeTurn(isBonusTurn);
        }

        public override void Update()
        {
            base.Update();

            // Reapplied after base.Update on every call while submerged, which keeps the boss
            // hidden until Emerge sets Visible back.
            if (_submerged)
            {
                Owner.Visible = false;
            }
        }

        protected override void FindAndUseSkill()
        {
            var skill = _pattern[_patternIndex];
            var targets = skill.Scope switch
            {
                SkillScope.SingleEnemy => new Battler[] { GetSingleTarget() },
                SkillScope.Self => new Battler[] { Owner },
                SkillScope.AllEnemies or _ => Battle.ValidPlayers.ToArray(),
            };

            Owner.UseSkill(Battle, skill, targets, true);

            _patternIndex++;
            if (_patternIndex >= _pattern.Length)
            {
                _patternIndex = 0;
            }
        }

        #endregion
    }
}
