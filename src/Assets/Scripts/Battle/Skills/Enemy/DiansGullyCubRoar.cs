/*
 * Enemy skill whose per-target payload frame ignores Targets and asks the BattleScene singleton to
 * add enemy 262. It does not call the base handler.
 */
using UnityEngine;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DiansGullyCubRoar : EnemySkill
    {
        public DiansGullyCubRoar(EnemyBattler owner)
            : base(owner, SkillIds.DiansGullyCubRoar)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            BattleScene.Instance.AddEnemy(262);
        }
    }
}
