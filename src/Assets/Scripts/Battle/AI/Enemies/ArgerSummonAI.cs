/*
 * Lets this enemy give its life to another enemy. While it carries a status named "Ritual" it
 * channels Sacrifice on itself; otherwise it takes the default EnemyAI turn.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.AI.Bosses;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.AI.Enemies
{
    public class ArgerSummonAI : EnemyAI
    {
        private CustomSkill _sacrifice;

        public ArgerSummonAI(EnemyBattler owner)
            : base(owner)
        {
            _sacrifice = new CustomChannelSkill(Owner, "Sacrifice", 2, 0, 0, new Skill { Name = "Sacrifice", PerTargetAnimationId = 206, PerTargetAnimationPayloadFrame = 11, Scope = SkillScope.Self }, null, Sacrifice);
        }

        private void Sacrifice(List<Battler> targets)
        {
            // Only the first living enemy with id 101 receives the sacrifice; if there is none,
            // the skill does nothing and the owner survives.
            var survivingArger = this.Battle.ValidEnemies.FirstOrDefault(x => x.Id == 101) as EnemyBattler;
            if (survivingArger == null)
                return;

            var amount = Owner.BattlerStats.Hp;
            // The owner loses all its current HP and the recipient is healed by the same amount,
            // so 120 HP left means 120 healed. The cast below requires the recipient's AI to be an
            // ArgerAI.
            Owner.Damage(amount);
            survivingArger.Heal(amount, false, false);
            ((ArgerAI) survivingArger.AI).AddSacrificeStack();
        }

        protected override void FindAndUseSkill()
        {
            if (Owner.StatusEffects.Any(x => x.Name == "Ritual"))
            {
                Owner.UseSkill(Battle, _sacrifice, new []{ Owner });
            }
            else
            {
                base.FindAndUseSkill();
            }
        }
    }
}
