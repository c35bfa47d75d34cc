/*
 * DorenAttack is a magic PlayerAttack that, after the base finish logic, restores half the
 * caster's MaxMp, truncated; for example, 75 MaxMp restores 37.
 */
using Assets.Scripts.Battle.AI;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Doren
{
    public class DorenAttack : PlayerAttack
    {
        public DorenAttack(PlayerBattler player) : base(102, 98, 47, player, DamageType.Magic)
        {
            
        }
        protected override void SkillUseFinished()
        {
            base.SkillUseFinished();
            ((Battler)Caster).RestoreMp((int)(Caster.BattlerStats.MaxMp * 0.50));
        }
    }
}
