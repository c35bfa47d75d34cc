/*
 * Wasp enemy that each turn picks uniformly among three skills, all aimed at the one target from
 * GetSingleTarget. It can use a basic attack, a Sting when _stungLastTurn is false, and a one-turn
 * charged Final Sting once its HP is low or its third turn arrives. After the Final Sting the wasp
 * dies if any players remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using UnityEngine;

namespace Assets.Scripts.Battle.AI.Enemies
{
    public class IlariaWaspAI : EnemyAI
    {   
        /// <summary>
        /// These potencies go to DamageCalculator as physical damage: 7 for Sting and 25 for Final
        /// Sting.
        /// </summary>
        private const int StingPotency = 7;
        private const int FinalStingPotency = 25;

        private CustomSkill _sting;
        private CustomSkill _finalSting;

        private int _turnNumber;

        private bool _stungLastTurn;

        public IlariaWaspAI(EnemyBattler owner) : base(owner)
        {
            _sting = new CustomSkill(Owner, "Sting", false, 633, 3, SkillScope.SingleEnemy,
                DamageType.Physical, Sting);

            _finalSting = new CustomChannelSkill(Owner, "Charge Up", 1, 0, 0,
                new Data.Classes.Skill
                {
                    Name = "Final Sting", PerTargetAnimationId = 634, PerTargetAnimationPayloadFrame = 15,
                    Scope = SkillScope.SingleEnemy, CanBeReflected = true
                }, null, FinalSting);
        }

        private void Sting(List<Battler> targets)
        {
            _stungLastTurn = true;
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, StingPotency));
            }
        }

        private void FinalSting(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, FinalStingPotency));
            }

            // The wasp dies only when at least one valid player remains after the hit; if the
            // final sting clears the player side, it stays alive.
            if (Battle.ValidPlayers.Count > 0)
            {
                Owner.Die();
            }
        }

        protected override void FindAndUseSkill()
        {
            // Counts only turns that reach this method; base TakeTurn skips FindAndUseSkill while
            // IsChanneling is set.
            _turnNumber++;

            var skills = new List<BattleSkill>();
            skills.Add(Owner.AttackSkill);
            if (!_stungLastTurn)
            {
                skills.Add(_sting);
            }
            // With MaxHp 200, an HP of 80 or less qualifies (200 × 0.4); from the third counted
            // turn onward it qualifies at any HP.
            if (Owner.BattlerStats.Hp <= Owner.BattlerStats.MaxHp * 0.4 || _turnNumber >= 3)
            {
                skills.Add(_finalSting);
            }

            var skill = skills[UnityEngine.Random.Range(0, skills.Count)];
            Owner.UseSkill(Battle, skill, new []{ GetSingleTarget() }, skill != Owner.AttackSkill);
            // Cleared after every turn's UseSkill call, whichever skill was chosen.
            _stungLastTurn = false;
        }
    }
}
