/*
 * Gives a pirate add one Bomb skill, which it throws at every valid player on each of its turns
 * for magic damage at potency 4 per target.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class PirateAddBombAI : BossAI
    {
        const int BombPotency = 4;

        readonly CustomSkill _skill;

        public PirateAddBombAI(EnemyBattler owner) : base(owner)
        {
            _skill = new CustomSkill(owner, new Skill
            {
                Name = "Bomb",
                MainAnimationId = 624,
                MainAnimationPayloadFrame = 5,
                CanBeReflected = true
            }, true);

            _skill.PerTargetPayloadAction = Bomb;

            // The skill goes on the owner's skill list, unlike the captain's attack, which is held
            // only in a field.
            Owner.Skills.Add(_skill);
        }

        void Bomb(List<Battler> targets)
        {
            foreach (Battler target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(
                    Owner, target, DamageType.Magic, BombPotency, true), false, false);
            }
        }

        protected override void FindAndUseSkill()
        {
            // Every valid player is targeted at once. If none are valid, UseSkill gets an empty
            // array.
            Owner.UseSkill(Battle, _skill, Battle.ValidPlayers.ToArray(), true);
        }
    }
}
