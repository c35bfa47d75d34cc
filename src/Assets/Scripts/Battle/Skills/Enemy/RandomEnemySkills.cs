/*
 * Enemy skills used across areas: ally attack buffs, plain damage, a life-steal bite, acid and cry
 * debuffs, and a roll attack that dazes. Each class passes its owner and SkillIds entry to
 * EnemySkill and overrides one payload hook, doing its work before calling the base hook.
 * EnemyAllyAttackUp, EnemyVampireBite and YanharaRollAttack return early when Targets is empty,
 * and in that case the base hook is not called. Several skills use DamageTarget's bool result or
 * out value to decide their follow-up effects.
 */
using Assets.Scripts.Battle.StatusEffects;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EnemyAllyAttackUp : EnemySkill
    {
        public EnemyAllyAttackUp(EnemyBattler owner)
            : base(owner, SkillIds.EnemyAllyAttackUp)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            // Only Targets[0] is used below, so an empty list has to be caught first. Returning
            // here also skips base.HandlePerTargetPayloadFrame.
            if (Targets.Count == 0)
                return;

            // A single-target 1.7 physical and magical damage buff lasting ten turns; any targets
            // after the first are ignored.
            Targets[0].ApplyStatusEffect(new StatusEffect("Damage Up", "Damage is increased", StatusIcons.StatusEffectIcon_MoonCatAttackUp, 10, false)
            {
                ActualPhysicalDamageMultiplier = 1.7f,
                ActualMagicalDamageMultiplier = 1.7f,
                IsBeneficial = true,
                StatusEffectType = StatusEffectType.AttackUp,
                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
            }, true);

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class EnemyAoeAllyAttackUp : EnemySkill
    {
        public EnemyAoeAllyAttackUp(EnemyBattler owner)
            : base(owner, SkillIds.EnemyAoeAllyAttackUp)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                // The group version: every target gets a weaker 1.3 multiplier on both damage
                // kinds for ten turns.
                target.ApplyStatusEffect(new StatusEffect("Damage Up", "Damage is increased", StatusIcons.StatusEffectIcon_StarCatAttackUp, 10, false)
                {
                    ActualPhysicalDamageMultiplier = 1.3f,
                    ActualMagicalDamageMultiplier = 1.3f,
                    IsBeneficial = true,
                    StatusEffectType = StatusEffectType.AttackUp,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
                }, true);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class EnemyShadowStrike : EnemySkill
    {
        public EnemyShadowStrike(EnemyBattler owner)
            : base(owner, SkillIds.EnemyShadowStrike)
        {

        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Each target is hit once through DamageTarget.
                DamageTarget(Targets[i]);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class EnemyVampireBite : EnemySkill
    {
        public EnemyVampireBite(EnemyBattler owner)
            : base(owner, SkillIds.EnemyVampireBite)
        {

        }

        protected override void HandlePerTargetPayloadFrame()
        {
            // The heal check below reads Targets[0], so an empty list returns before any damage is
            // dealt and before the base call.
            if (Targets.Count == 0)
                return;

            int totalDamageDealt = 0;
            for (int i = 0; i < Targets.Count; i++)
            {
                int damageDealt;
                // The out value reports what each hit dealt, and these values are summed; for
                // example, hits of 30 and 20 give a total of 50.
                DamageTarget(Targets[i], out damageDealt);
                totalDamageDealt += damageDealt;
            }
            // Only the first target is compared with the caster. If it is the caster, no heal
            // happens; otherwise the caster heals by the full total.
            if (Targets[0] != Caster)
                Caster.Heal(totalDamageDealt, false, false);

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class WaterCavesLizardSplash : EnemySkill
    {
        public WaterCavesLizardSplash(EnemyBattler owner)
            : base(owner, SkillIds.WaterCavesLizardSplash)
        {

        }

        protected override void HandleMainPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // These hits land in the main payload frame rather than the per-target frame.
                DamageTarget(Targets[i]);
            }

            base.HandleMainPayloadFrame();
        }
    }

    public class WaterCavesSpiderBuff : EnemySkill
    {
        public WaterCavesSpiderBuff(EnemyBattler owner)
            : base(owner, SkillIds.WaterCavesSpiderBuff)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            // Targets is ignored. The caster alone gets a stacking 1.5 physical and magical damage
            // multiplier for three turns.
            Caster.ApplyStatusEffect(new StatusEffect("Damage Up", "Damage is increased", StatusIcons.StatusEffectIcon_WaterCaveSpiderAttackUp, 3, false)
            {   ActualPhysicalDamageMultiplier = 1.5f, ActualMagicalDamageMultiplier = 1.5f,
                IsStackable = true,
                IsBeneficial = true, StatusEffectType = StatusEffectType.AttackUp,
                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
            }, true);

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class WaterCavesSpiderPounce : EnemySkill
    {
        public WaterCavesSpiderPounce(EnemyBattler owner)
            : base(owner, SkillIds.WaterCavesSpiderPounce)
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

    public class YanharaAcidSpit : EnemySkill
    {
        public YanharaAcidSpit(EnemyBattler owner)
            : base(owner, SkillIds.YanharaAcidSpit)
        {

        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // The debuff lands only when DamageTarget returns true and the target is still
                // alive, so it never goes on a battler this hit killed.
                if (DamageTarget(Targets[i]) && !Targets[i].IsDead)
                {
                    // Both defenses are halved for three turns; the effect is typed Marked rather
                    // than DefenseDown.
                    Targets[i].ApplyStatusEffect(new StatusEffect("Defense Down", "Defense is reduced", StatusIcons.StatusEffectIcon_YanharaAcidSpitDefenseDown, 3, false)
                    {   StatusEffectType = StatusEffectType.Marked,
                        ActualPhysicalDefenseMultiplier = 0.5f, ActualMagicalDefenseMultiplier = 0.5f,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    }, true);
                }
            }

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class YanharaBirdCry : EnemySkill
    {
        public YanharaBirdCry(EnemyBattler owner)
            : base(owner, SkillIds.YanharaBirdCry)
        {

        }

        protected override void HandleMainPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                Battler target = Targets[i];
                // The existing effect is found by the exact name string, and only the first match
                // is taken. It is removed before the new one is applied, so the cry replaces an
                // existing Damage Down instead of adding another.
                StatusEffect existingStatus = target.StatusEffects.FirstOrDefault(x => x.Name == "Damage Down");
                if (existingStatus != null)
                    target.RemoveStatusEffect(existingStatus, true, true);
                // A fresh 0.85 multiplier on both damage kinds lasting two turns, typed Weaken.
                target.ApplyStatusEffect(new StatusEffect("Damage Down", "Damage and healing are reduced", StatusIcons.StatusEffectIcon_YanharaBirdCryDamageDown, 2, false)
                {   StatusEffectType = StatusEffectType.Weaken,
                    ActualMagicalDamageMultiplier = 0.85f, ActualPhysicalDamageMultiplier = 0.85f,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, true);
            }

            base.HandleMainPayloadFrame();
        }
    }

    public class YanharaGoatStampede : EnemySkill
    {
        public YanharaGoatStampede(EnemyBattler owner)
            : base(owner, SkillIds.YanharaGoatStampede)
        {

        }

        protected override void HandleMainPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Every target is hit once in the main payload frame.
                DamageTarget(Targets[i]);
            }

            base.HandleMainPayloadFrame();
        }
    }

    public class YanharaRollAttack : EnemySkill
    {
        public YanharaRollAttack(EnemyBattler owner)
            : base(owner, SkillIds.YanharaRollAttack)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            if (Targets.Count == 0)
                return;

            // Only the first target is attacked, and DazeTarget runs only when DamageTarget
            // returns true.
            if (DamageTarget(Targets[0]))
            {
                DazeTarget(Targets[0]);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
