/*
 * Enemy skill that buffs every target with a stackable, beneficial five-turn status. The status
 * raises physical defense, magical defense and power, and expires at end of turn.
 */
using Assets.Scripts.Battle;

using UnityEngine;

namespace Assets.Scripts.Battle.Skills.WaterCaveGang
{
    public class WaterCaveGangEmpower : EnemySkill
    {
        public WaterCaveGangEmpower(EnemyBattler owner)
            : base(owner, SkillIds.WaterCaveGangEmpower)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Multipliers of 1.05 match the 5% in the description: a PWR of 200 would read as
                // 210. IsBeneficial marks this status as a buff.
                Targets[i].ApplyStatusEffect(new StatusEffect("Empower", "PWR and defense increased by 5%", StatusIcons.StatusEffectIcon_WaterCaveGangStatsUp, 5, false, null)
                {
                    ActualPhysicalDefenseMultiplier = 1.05f,
                    ActualMagicalDefenseMultiplier = 1.05f,
                    ActualPowerMultiplier = 1.05f,
                    IsStackable = true,
                    IsBeneficial = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, true);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
