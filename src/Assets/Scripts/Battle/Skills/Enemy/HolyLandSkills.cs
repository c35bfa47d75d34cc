/*
 * Holy Land enemy skills, each overriding a payload hook to act on Targets and then calling the
 * base hook. Effects include slow and defense buffs, direct damage, and a cleanse of
 * non-persistent harmful effects. Two spirit moves kill the caster after either cursing or fully
 * healing the other targets. The sun sprite tank buster is split in two: the channel skill only
 * queues a fresh HolyLandSunSpriteTankBuster on the caster's AI, and that queued skill later deals
 * the damage.
 */
using Assets.Scripts.Battle.StatusEffects;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class HolyLandEarthSpriteAoeSlow : EnemySkill
    {
        public HolyLandEarthSpriteAoeSlow(EnemyBattler owner)
            : base(owner, SkillIds.HolyLandEarthSpriteAoeSlow)
        {
            
        }
        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                // Speed is multiplied by 0.5 for three turns. The effect is typed Slow and is not
                // marked stackable.
                target.ApplyStatusEffect(new StatusEffect("Slow", "Speed is reduced", StatusIcons.StatusEffectIcon_HolyLandEarthSpriteSlow, 3, false)
                {   ActualSpeedMultiplier = 0.5f,
                    StatusEffectType = StatusEffectType.Slow,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, true);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }

    public class HolyLandEarthSpriteDefenseBuff : EnemySkill
    {
        public HolyLandEarthSpriteDefenseBuff(EnemyBattler owner)
            : base(owner, SkillIds.HolyLandEarthSpriteDefenseBuff)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                // Both physical and magical defense are multiplied by 1.5 for three turns; the
                // effect is marked beneficial and typed Strengthen.
                target.ApplyStatusEffect(new StatusEffect("Defense Up", "Defense is increased", StatusIcons.StatusEffectIcon_HolyLandEarthSpriteDefenseUp, 3, false)
                {   ActualPhysicalDefenseMultiplier = 1.5f,
                    ActualMagicalDefenseMultiplier = 1.5f,
                    IsBeneficial = true,
                    StatusEffectType = StatusEffectType.Strengthen,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, true);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }

    public class HolyLandSpiritCurse : EnemySkill
    {
        public HolyLandSpiritCurse(EnemyBattler owner)
            : base(owner, SkillIds.HolyLandSpiritCurse)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                // The caster is excluded here because it takes MaxHp damage below. Every other
                // target is dealt its current HP minus one; for example, a target at 120 HP is
                // dealt 119.
                if (target != Caster)
                    target.Damage(target.BattlerStats.Hp - 1, false, false, true, false, false);
            }

            // This runs after the loop, so every other target is hit before the caster takes
            // damage equal to its full MaxHp.
            Caster.Damage(Caster.BattlerStats.MaxHp, false, false, true, false, false);
            base.HandlePerTargetPayloadFrame();
        }
    }

    public class HolyLandSpiritSacrifice : EnemySkill
    {
        public HolyLandSpiritSacrifice(EnemyBattler owner)
            : base(owner, SkillIds.HolyLandSpiritSacrifice)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                // Heals are all issued before the caster's own damage. The caster is left out of
                // the heal because it is dealt MaxHp right after.
                if (target != Caster)
                    target.Heal(target.BattlerStats.MaxHp, false, false); //heal any ally that wasn't the caster to full
            }

            Caster.Damage(Caster.BattlerStats.MaxHp, false, false, true, false, false); //Caster dies
            base.HandlePerTargetPayloadFrame();
        }
    }

    public class HolyLandSunSpiteAoeCleanse : EnemySkill
    {
        public HolyLandSunSpiteAoeCleanse(EnemyBattler owner)
            : base(owner, SkillIds.HolyLandSunSpiteAoeCleanse)
        {

        }
        protected override void HandleMainPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                List<StatusEffect> statusesToRemove = new List<StatusEffect>(); //copies because you can't modify the collection while iterating it
                for (int i = 0; i < target.StatusEffects.Count; i++) //remove the negative status effects
                {
                    StatusEffect statusEffect = target.StatusEffects[i];

                    // Effects that persist beyond battle are kept even if harmful, and beneficial
                    // effects are always kept.
                    if (!statusEffect.PersistsBeyondBattle && !statusEffect.IsBeneficial)
                    {
                        statusesToRemove.Add(statusEffect);
                    }
                }
                for (int i = 0; i < statusesToRemove.Count; i++)
                {
                    target.RemoveStatusEffect(statusesToRemove[i], false, false);
                }
            }
            base.HandleMainPayloadFrame();
        }
    }

    public class HolyLandSunSpriteTankBuster : EnemySkill
    {
        public HolyLandSunSpriteTankBuster(EnemyBattler owner)
            : base(owner, SkillIds.HolyLandSunSpriteTankBuster)
        {

        }
        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (Battler target in Targets)
            {
                // Each target is hit through DamageTarget. When started from the channel skill,
                // this class is the one that lands the damage.
                DamageTarget(target);
            }

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class HolyLandSunSpriteTankBusterChannel : EnemySkill
    {
        public HolyLandSunSpriteTankBusterChannel(EnemyBattler owner)
            : base(owner, SkillIds.HolyLandSunSpriteTankBusterChannel)
        {

        }
        /// <summary>
        /// This skill deals nothing itself. It casts Caster to EnemyBattler to reach its AI and
        /// calls BeginChanneling with 1, false, and a new HolyLandSunSpriteTankBuster built for the
        /// same caster.
        /// </summary>
        protected override void HandlePerTargetPayloadFrame()
        {
            ((EnemyBattler)Caster).AI.BeginChanneling(1, false, new HolyLandSunSpriteTankBuster((EnemyBattler)Caster));

            base.HandlePerTargetPayloadFrame();
        }
    }

    public class HolyLandWaterSpriteAoe : EnemySkill
    {
        public HolyLandWaterSpriteAoe(EnemyBattler owner)
            : base(owner, SkillIds.HolyLandWaterSpriteAoe)
        {

        }
        protected override void HandleMainPayloadFrame()
        {
            // Unlike most damage skills in this file, these hits happen in the main payload frame
            // rather than the per-target frame.
            for (int i = 0; i < Targets.Count; i++)
            {
                DamageTarget(Targets[i]);
            }

            base.HandleMainPayloadFrame();
        }
    }
}
