/*
 * Drives a pirate add that heals the enemy with Id 605, whose AI it treats as a PirateCaptainAI.
 * It runs event 1 at the start of its first turn. While that enemy is still among the valid
 * enemies, every turn goes to Rum on it. Once that enemy is gone, the add falls back to a plain
 * attack on one player. When the add dies, it calls Enrage on that enemy's AI.
 */
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class PirateAddRumAI : BossAI
    {
        const int RumHealPotency = 6;

        readonly CustomSkill _skill;
        /// <summary>
        /// Starts true and is cleared in BeginTurn, so event 1 runs once per add instance.
        /// </summary>
        bool _firstTurn;

        public PirateAddRumAI(EnemyBattler owner) : base(owner)
        {
            _skill = new CustomSkill(owner, new Skill
            {
                Name = "Rum",
                PerTargetAnimationId = 623,
                PerTargetAnimationPayloadFrame = 1
            }, true);

            _skill.PerTargetPayloadAction = Rum;

            Owner.Skills.Add(_skill);
            _firstTurn = true;
        }

        public override void BeginTurn()
        {
            if (_firstTurn)
            {
                RunEvent(1);
                _firstTurn = false;
            }

            base.BeginTurn();
        }

        public override void OnDie()
        {
            base.OnDie();

            // Only valid enemies are searched. The cast assumes the Id 605 enemy's AI is a
            // PirateCaptainAI; any other AI type there throws an InvalidCastException.
            var pirateCaptainAi = Battle.ValidEnemies
                .FirstOrDefault(x => x.Id == 605) as EnemyBattler;

            if (pirateCaptainAi == null)
            {
                return;
            }

            ((PirateCaptainAI)pirateCaptainAi.AI).Enrage();
        }

        void Rum(System.Collections.Generic.List<Battler> targets)
        {
            foreach (Battler rumTarget in targets)
            {
                // The heal is computed from this add and the target at potency 6.
                rumTarget.Heal(DamageCalculator.CalculateHeal(Owner, rumTarget, RumHealPotency));
            }
        }

        protected override void FindAndUseSkill()
        {
            var captain = Battle.ValidEnemies.FirstOrDefault(x => x.Id == 605);

            if (captain == null)
            {
                // Captain is dead, so just use a basic skill so that it's easier to kill
                Owner.UseSkill(Battle, Owner.AttackSkill, new[] { GetSingleTarget() }, false);
                return;
            }

            // Rum only ever targets the captain, never players or other adds.
            Owner.UseSkill(Battle, _skill, new[] { captain }, true);
        }
    }
}
