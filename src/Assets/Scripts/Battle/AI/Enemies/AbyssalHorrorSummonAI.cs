/*
 * Turns this enemy into a one-off summoner: every turn it uses a single channel skill whose
 * callback, Summon, kills the owner and adds enemy 299 to the battle near where the owner stood.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.AI.Enemies
{
    public class AbyssalHorrorSummonAI : EnemyAI
    {
        private CustomSkill _summon;

        public AbyssalHorrorSummonAI(EnemyBattler owner)
            : base(owner)
        {
            _summon = new CustomChannelSkill(Owner, "Summon", 1, 0, 0, new Skill { Name = "Summon", PerTargetAnimationId = 206, PerTargetAnimationPayloadFrame = 11, Scope = SkillScope.Self }, null, Summon, false);
        }

        private void Summon(List<Battler> targets)
        {
            Owner.Die();
            // The new enemy is placed half the owner's sprite width lower in X and half its sprite
            // height higher in Y, at the same Z.
            Battle.AddEnemy(299, true, Owner.X - (Owner.SpriteWidth / 2), Owner.Y + (Owner.SpriteHeight / 2), Owner.Z);
        }

        protected override void FindAndUseSkill()
        {
            Owner.UseSkill(Battle, _summon);
        }
    }
}
