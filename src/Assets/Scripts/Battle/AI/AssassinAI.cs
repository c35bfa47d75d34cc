/*
 * Enemy AI that favours damaging skills and aims at whichever target it expects to leave with the
 * least HP. ShouldUseSkill rolls a chance that depends on what kinds of skills are usable.
 * SelectEnemyTarget estimates each target's HP after the hit, using the skill's potency or, with
 * no skill, the owner's attack stat. That damage is reduced by how far the target's defense
 * exceeds the owner's offense.
 */
using Assets.Scripts.Battle;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Battle.AI
{
    public class AssassinAI : EnemyAI
    {
        public AssassinAI(EnemyBattler owner) : base(owner)
        {
        }

        protected override bool ShouldUseSkill(System.Collections.Generic.IList<BattleSkill> usableSkills, System.Collections.Generic.IList<Battler> viableEnemyTargets, System.Collections.Generic.IList<Battler> viableAllyTargets)
        {
            // The roll succeeds 80% of the time when any usable skill is neither a buff nor a
            // heal, and 20% otherwise, including when no skill is usable.
            var chance = usableSkills.Any(x => !x.IsBuff && !x.IsHeal) ? 80 : 20;

            return UnityEngine.Random.Range(0, 100) < chance;
        }

        protected override Battler SelectEnemyTarget(BattleSkill skill, System.Collections.Generic.IList<Battler> viableTargets)
        {
            var damageType = DamageType.Physical;
            var potency = 0;
            
            if (skill != null)
            {
                damageType = skill.DamageType;
                potency = skill.Potency;

                // For debuffs, targets already carrying the effect type are removed from
                // viableTargets itself, but only if someone would remain; if every target has the
                // effect, the list stays whole.
                if (skill.IsPrimarilyDebuff)
                {
                    var targetsWithEffect = new System.Collections.Generic.List<Battler>();

                    for (int i = 0; i < viableTargets.Count; i++)
                    {
                        if (viableTargets[i].StatusEffects.Any(x => x.StatusEffectType == skill.EffectType))
                        {
                            targetsWithEffect.Add(viableTargets[i]);
                        }
                    }

                    if (targetsWithEffect.Count < viableTargets.Count)
                    {
                        for (int i = 0; i < targetsWithEffect.Count; i++)
                        {
                            viableTargets.Remove(targetsWithEffect[i]);
                        }
                    }
                }
            }
            else
            {
                // With no skill, damageType stays Physical, so potency here is always the owner's
                // PhysicalDamage.
                potency = damageType == DamageType.Physical ? (int)Owner.BattlerStats.PhysicalDamage : (int)Owner.BattlerStats.MagicalDamage;
            }

            var offense = damageType == DamageType.Physical ? Owner.BattlerStats.PhysicalDamage : Owner.BattlerStats.MagicalDamage;

            Battler selection = null;
            var lowestRawHp = 9999;
            for (int i = 0; i < viableTargets.Count; i++)
            {
                var defense = damageType == DamageType.Physical ? viableTargets[i].BattlerStats.Defense : viableTargets[i].BattlerStats.MagicalDefense;

                // Each point of defense above offense cuts damage by 1%, capped at 100%, and
                // offense at or above defense gives full damage. Example: defense 50 and offense
                // 20 give 0.7, so potency 40 deals 28 and a 100 HP target scores 72.
                var damageMultiplier = 1 - (Mathf.Clamp((int)defense - (int)offense, 0, 100) / 100f);

                var effectiveRemainingHp = viableTargets[i].BattlerStats.Hp - (int)(potency * damageMultiplier);

                // Strict less-than keeps the first target on ties. A target scoring 9999 or more
                // is never chosen, so an empty list returns null.
                if (effectiveRemainingHp < lowestRawHp)
                {
                    selection = viableTargets[i];
                    lowestRawHp = effectiveRemainingHp;
                }
            }

            return selection;
        }
    }
}
