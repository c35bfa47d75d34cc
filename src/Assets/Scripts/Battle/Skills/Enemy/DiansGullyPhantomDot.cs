/*
 * Enemy skill that places a three-turn damage-over-time status on each target. The per-turn damage
 * is worked out once, at cast time, from the caster, that target and the skill's Potency.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DiansGullyPhantomDot : EnemySkill
    {
        public DiansGullyPhantomDot(EnemyBattler owner)
            : base(owner, SkillIds.DiansGullyPhantomDot)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // DamageCalculator's magic-damage result is stored as a plain number in
                // DamagePerTurn. Each target can therefore tick for a different amount, set by the
                // stats at the moment of casting.
                Targets[i].ApplyStatusEffect(new StatusEffect("Soul Drain", "Deals damage each turn", StatusIcons.StatusEffectIcon_OrlianGhostDot, 3, false, null)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Caster, Targets[i], DamageType.Magic, Potency, true, false, true),
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                }, true);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
