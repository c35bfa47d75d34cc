/*
 * North Starway enemy skills: crab area damage and a defense buff, bear heals, bear damage, and a
 * damage-over-time debuff. The green bear super heal works in two steps. First, the channel skill
 * hands a new NorthStarwayGreenBearSuperHeal to the caster's AI through BeginChanneling. When that
 * skill later runs, it ignores Targets and passes 9999 to Heal for each battler in ValidEnemies.
 * Each override does its work first and then calls the base payload hook.
 */
using Assets.Scripts.Battle.StatusEffects;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class NorthStarwayCrystalCrabAoe : EnemySkill
    {
        public NorthStarwayCrystalCrabAoe(EnemyBattler owner)
            : base(owner, SkillIds.NorthStarwayCrystalCrabAoe)
        {

        }

        protected override void HandleMainPayloadFrame()
        {
            // This area attack hits in the main payload frame, while the other damage skills in
            // this file hit in the per-target frame.
            foreach (Battler target in Targets)
            {
                DamageTarget(target);
            }
            base.HandleMainPayloadFrame();
        }
    }

    public class NorthStarwayCrystalCrabDefenseUp : EnemySkill
    {
        public NorthStarwayCrystalCrabDefenseUp(EnemyBattler owner)
            : base(owner, SkillIds.NorthStarwayCrystalCrabDefenseUp)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                // Physical and magical defense are multiplied by 1.5 for three turns, marked
                // beneficial. Unlike the Holy Land earth sprite buff, no StatusEffectType is set
                // here.
                target.ApplyStatusEffect(new StatusEffect("Defense Up", "Defense is increased", StatusIcons.StatusEffectIcon_NorthStarwayCrabDefenseUp, 3, false)
                {   ActualPhysicalDefenseMultiplier = 1.5f,
                    ActualMagicalDefenseMultiplier = 1.5f,
                    IsBeneficial = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, true);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }

    public class NorthStarwayGreenBearAoeHeal : EnemySkill
    {
        public NorthStarwayGreenBearAoeHeal(EnemyBattler owner)
            : base(owner, SkillIds.NorthStarwayGreenBearAoeHeal)
        {

        }
        protected override void HandleMainPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                // The amount comes from the base HealTarget; every target is healed in the main
                // frame.
                HealTarget(target);
            }
            base.HandleMainPayloadFrame();
        }
    }

    public class NorthStarwayGreenBearSuperHeal : EnemySkill
    {
        public NorthStarwayGreenBearSuperHeal(EnemyBattler owner)
            : base(owner, SkillIds.NorthStarwayGreenBearSuperHeal)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            // Targets is not used here. ToList takes a snapshot of ValidEnemies, so a change to
            // that collection while healing cannot disturb the loop. Each enemy is passed 9999 as
            // the heal amount.
            foreach (Battler target in BattleScene.Instance.ValidEnemies.ToList())
            {
                target.Heal(9999, false, false);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class NorthStarwayGreenBearSuperHealChannel : EnemySkill
    {
        public NorthStarwayGreenBearSuperHealChannel(EnemyBattler owner)
            : base(owner, SkillIds.NorthStarwayGreenBearSuperHealChannel)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            EnemyBattler caster = (EnemyBattler)Caster;
            // The heal is queued with 2 and true as BeginChanneling's first arguments. The queued
            // skill is built for this same caster.
            caster.AI.BeginChanneling(2, true, new NorthStarwayGreenBearSuperHeal(caster));

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class NorthStarwayLightGreenBearAoe : EnemySkill
    {
        public NorthStarwayLightGreenBearAoe(EnemyBattler owner)
            : base(owner, SkillIds.NorthStarwayLightGreenBearAoe)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                DamageTarget(target);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }

    public class NorthStarwayMultiBearAoeDot : EnemySkill
    {
        public NorthStarwayMultiBearAoeDot(EnemyBattler owner)
            : base(owner, SkillIds.NorthStarwayMultiBearAoeDot)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                // Tick damage is worked out per target when the effect is applied, using this
                // skill's own DamageType property at potency 2. Unlike the other damage-over-time
                // effects, IsStackable is not set.
                target.ApplyStatusEffect(new StatusEffect("Degen", "Deals damage each turn", StatusIcons.StatusEffectIcon_NorthStarwayDisentegrateDot, 3, false)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Caster, target, DamageType, 2),
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn,
                }, true);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }

    public class NorthStarwayRedBearPound : EnemySkill
    {
        public NorthStarwayRedBearPound(EnemyBattler owner)
            : base(owner, SkillIds.NorthStarwayRedBearPound)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                DamageTarget(target);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
