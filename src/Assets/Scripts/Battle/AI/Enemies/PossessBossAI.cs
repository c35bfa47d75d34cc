/*
 * Runs an enemy whose only action is a channelled Possess skill, which damages a single enemy
 * target by that target's full maximum HP.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;

namespace Assets.Scripts.Battle.AI.Enemies
{
    public class OrlianPhantomAI : EnemyAI
    {
        private CustomSkill _possess;

        public OrlianPhantomAI(EnemyBattler owner) : base(owner)
        {
            _possess = new CustomChannelSkill(Owner, "Possess", 1, 0, 0, new Data.Classes.Skill()
            {
                Name = "Possess",
                PerTargetAnimationId = 604,
                PerTargetAnimationPayloadFrame = 20,
                Scope = SkillScope.SingleEnemy,
                CanBeReflected = true
            }, null, Possess);
        }

        private void Possess(List<Battler> targets)
        {
            // Does nothing when no target was passed in; when there are several targets, only the
            // first one is hit.
            if (targets.Count == 0)
                return;

            targets[0].Damage(targets[0].BattlerStats.MaxHp);
        }

        protected override void FindAndUseSkill()
        {
            Owner.UseSkill(this.Battle, _possess);
        }
    }
}
