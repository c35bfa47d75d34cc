/*
 * Niro enemy skills built on EnemySkill: a stacking poison with randomised tick damage, a stacking
 * defense buff the caster places on itself, and a stacking slow on every target. Each override
 * applies its effect first and then calls the base payload hook.
 */
using Assets.Scripts.Battle.StatusEffects;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class NiroPlantPoisonSpray : EnemySkill
    {
        public NiroPlantPoisonSpray(EnemyBattler owner)
            : base(owner, SkillIds.NiroPlantPoisonSpray)
        {

        }

        protected override void HandleMainPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Random.Range with int arguments excludes the upper bound, so each target rolls
                // its own tick damage from 12 to 17. That value is stored in DamagePerTurn when
                // the effect is applied.
                Targets[i].ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_YanharaPlantPoisonSpray, 3, false)
                {
                    DamagePerTurn = Random.Range(12, 18), IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn,
                }, true);
            }

            base.HandleMainPayloadFrame();
        }
    }

    public class NiroSkunkDefenseUp : EnemySkill
    {
        public NiroSkunkDefenseUp(EnemyBattler owner)
            : base(owner, SkillIds.NiroSkunkDefenseUp)
        {

        }

        protected override void HandleMainPayloadFrame()
        {
            // Targets is ignored. Only the caster receives 1.4 physical and magical defense
            // multipliers for two turns, and the effect is marked stackable.
            Caster.ApplyStatusEffect(new StatusEffect("Defense Up", "Defense is increased", StatusIcons.StatusEffectIcon_NiroSkunkDefenseUp, 2, false)
            {
                ActualPhysicalDefenseMultiplier = 1.4f, ActualMagicalDefenseMultiplier = 1.4f, IsStackable = true,
                IsBeneficial = true,
                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
            }, true);

            base.HandleMainPayloadFrame();
        }
    }

    public class NiroSkunkSpray : EnemySkill
    {
        public NiroSkunkSpray(EnemyBattler owner)
            : base(owner, SkillIds.NiroSkunkSpray)
        {

        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Every target gets a 0.75 speed multiplier for three turns, marked stackable,
                // with no dead check.
                Targets[i].ApplyStatusEffect(new StatusEffect("Slow", "Speed is reduced", StatusIcons.StatusEffectIcon_NiroSkunkAoeSpeedDown, 3, false)
                {
                    ActualSpeedMultiplier = 0.75f, IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
                }, true);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }
}
