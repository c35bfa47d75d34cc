/*
 * Cave of Life enemy skills. Each class passes its enemy owner and its SkillIds entry to
 * EnemySkill. Each overrides one payload hook, either HandleMainPayloadFrame or
 * HandlePerTargetPayloadFrame, acts on the current Targets list, and then calls the base hook. The
 * fire sprite skills attach status effects: a stacking burn on living targets and a one-turn power
 * buff. The lizard and goblin attacks run DamageTarget over every target. The goblin buff grants a
 * ten-turn physical damage bonus.
 */
using Assets.Scripts.Battle.StatusEffects;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Enemy.CaveOfLife
{
    public class LifeCaveFireSpriteAoeFireDot : EnemySkill
    {
        public LifeCaveFireSpriteAoeFireDot(EnemyBattler owner)
            : base(owner, SkillIds.LifeCaveFireSpriteAoeFireDot)
        {

        }
        protected override void HandleMainPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Dead targets are skipped, so a defeated battler never receives a burn.
                if (!Targets[i].IsDead)
                {
                    // The tick damage is computed once here and stored as DamagePerTurn. It is a
                    // magic calculation at potency 3, using the caster's current stats against
                    // this particular target.
                    int damage = DamageCalculator.CalculateDamage(Caster, Targets[i], DamageType.Magic, 3, true, false, true);
                    // A result of zero or less is raised to 1. For example, a calculation that
                    // returns 0 still yields a burn of 1 per turn.
                    if (damage <= 0)
                        damage = 1;
                    // Marked stackable, so repeated casts can place more than one burn on a
                    // target. The duration is 2 and it ticks at the start of turn.
                    Targets[i].ApplyStatusEffect(new StatusEffect("Burning", "Deals damage each turn", StatusIcons.StatusEffectIcon_FireSpriteBurningDot, 2, false)
                    {   DamagePerTurn = damage,
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn,
                    }, true);
                }
            }

            base.HandleMainPayloadFrame();
        }
    }

    public class LifeCaveFireSpriteEnfire : EnemySkill
    {
        public LifeCaveFireSpriteEnfire(EnemyBattler owner)
            : base(owner, SkillIds.LifeCaveFireSpriteEnfire)
        {

        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Applied to every target with no dead check: a 1.5 power multiplier for one turn,
                // expiring at end of turn and not marked stackable.
                Targets[i].ApplyStatusEffect(new StatusEffect("Enfire", "Damage is drastically increased for 1 turn", StatusIcons.StatusEffectIcon_FireSpriteEnfireBuff, 1, false)
                {   ActualPowerMultiplier = 1.5f,
                    IsBeneficial = true,
                    StatusEffectType = StatusEffectType.AttackUp,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
                }, true);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class LifeCaveFlameLizardFireAoe : EnemySkill
    {
        public LifeCaveFlameLizardFireAoe(EnemyBattler owner)
            : base(owner, SkillIds.LifeCaveFlameLizardFireAoe)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // The damage amount and type come from the base DamageTarget; this class only
                // chooses to hit every target in the per-target frame.
                DamageTarget(Targets[i]);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class LifeCaveGoblinAoeBuff : EnemySkill
    {
        public LifeCaveGoblinAoeBuff(EnemyBattler owner)
            : base(owner, SkillIds.LifeCaveGoblinAoeBuff)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Only ActualPhysicalDamageMultiplier is set, at 1.25 for ten turns, unlike the
                // buffs elsewhere that raise both physical and magical damage.
                Targets[i].ApplyStatusEffect(new StatusEffect("Gobbie Power", "Physical damage is increased", StatusIcons.StatusEffectIcon_GoblinAoeDamageBuff, 10, false)
                {   ActualPhysicalDamageMultiplier = 1.25f,
                    IsBeneficial = true,
                    StatusEffectType = StatusEffectType.AttackUp,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
                }, true);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class LifeCaveGoblinCleave : EnemySkill
    {
        public LifeCaveGoblinCleave(EnemyBattler owner)
            : base(owner, SkillIds.LifeCaveGoblinCleave)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                DamageTarget(Targets[i]);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class LifeCaveGoblinSkewer : EnemySkill
    {
        public LifeCaveGoblinSkewer(EnemyBattler owner)
            : base(owner, SkillIds.LifeCaveGoblinSkewer)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                DamageTarget(Targets[i]);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }
}
