/*
 * Alternates between a basic attack and a channeled bite, starting with the basic attack. The
 * first time the bite is started, event 5 runs, and it runs only that once.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.AI.Bosses
{
    /// <summary>
    /// Mini Boss for the intro arc
    /// </summary>
    public class IntroMiniBossAI : BossAI
    {
        /// <summary>
        /// Potency passed to DamageTarget for each bite target.
        /// </summary>
        private const int KNIFE_FLURRY_POTENCY = 18;

        private CustomSkill _knifeFlurry;

        /// <summary>
        /// False at first, so the opening turn uses the basic attack; each turn flips it.
        /// </summary>
        bool _tankBusterNextTurn;
        /// <summary>
        /// Guards RunEvent(5) so it fires only on the first bite.
        /// </summary>
        bool _firstTankBuster;

        /// <summary>
        /// Builds the channeled skill with a single-target, reflectable Bite payload and adds it to
        /// the owner's skill list.
        /// </summary>
        public IntroMiniBossAI(EnemyBattler owner) : base(owner)
        {
            // The attack is actually a bite... 
            _knifeFlurry = new CustomChannelSkill(owner,
                "Charge Up",
                1,
                1,
                1,
                new Skill
                {
                    Name = "Bite",
                    PerTargetAnimationId = 151,
                    PerTargetAnimationPayloadFrame = 10,
                    Scope = SkillScope.SingleEnemy,
                    CanBeReflected = true
                },
                KnifeFlurry, null, true, true);

            owner.Skills.Add(_knifeFlurry);
            _firstTankBuster = true;
        }

        protected override void FindAndUseSkill()
        {
            if (!_tankBusterNextTurn)
            {
                _tankBusterNextTurn = true;
                Owner.UseSkill(this.Battle, Owner.AttackSkill, new[] { GetSingleTarget() }, false);
            }
            else
            {
                _tankBusterNextTurn = false;
                // This overload gets no target array from this class.
                Owner.UseSkill(this.Battle, _knifeFlurry, true);

                if (_firstTankBuster)
                {
                    _firstTankBuster = false;
                    RunEvent(5);
                }
            }
        }

        /// <summary>
        /// Called when the channel pays out; damages each target through the skill's own
        /// DamageTarget.
        /// </summary>
        private void KnifeFlurry(List<Battler> targets)
        {
            foreach (var t in targets)
            {
                _knifeFlurry.DamageTarget(t, KNIFE_FLURRY_POTENCY);
            }
        }
    }
}
