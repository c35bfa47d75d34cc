/*
 * Orlian ghost skills that put stacking two-turn debuffs on every target in the per-target frame.
 * One is a magic damage-over-time whose tick uses the skill's Potency property; the other is a
 * defense reduction.
 */
using Assets.Scripts.Battle.StatusEffects;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class OrlianGhostDot : EnemySkill
    {
        public OrlianGhostDot(EnemyBattler owner)
            : base(owner, SkillIds.OrlianGhostDot)
        {

        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // DamagePerTurn is computed against each target separately at the moment of
                // application, so targets with different stats can receive different ticks.
                Targets[i].ApplyStatusEffect(new StatusEffect("Soul Drain", "Deals damage each turn", StatusIcons.StatusEffectIcon_OrlianGhostDot, 2, false)
                {   DamagePerTurn = DamageCalculator.CalculateDamage(Caster, Targets[i], DamageType.Magic, Potency),
                    IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn,
                }, true);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class OrlianGhostHaunt : EnemySkill
    {
        public OrlianGhostHaunt(EnemyBattler owner)
            : base(owner, SkillIds.OrlianGhostHaunt)
        {

        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Both defenses are multiplied by 0.85 and the effect is typed DefenseDown; it is
                // marked stackable, and it expires at end of turn.
                Targets[i].ApplyStatusEffect(new StatusEffect("Haunted", "Defense is reduced", StatusIcons.StatusEffectIcon_OrlianHauntDefenseDown, 2, false)
                {
                    ActualPhysicalDefenseMultiplier = 0.85f, ActualMagicalDefenseMultiplier = 0.85f, StatusEffectType = StatusEffectType.DefenseDown, IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
                }, true);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }
}
