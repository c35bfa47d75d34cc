/*
 * Support enemy that favours healing and buffing its side. ShouldUseSkill sets the skill chance by
 * which kinds of skill have a useful target, and PickSkillToUse draws from heals and buffs before
 * other skills. SelectAllyTarget narrows single-ally targets to those the skill would help.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Battle.AI
{
    // A support unit will buff allies and heal
    public class SupportAI : EnemyAI
    {
        public SupportAI(EnemyBattler owner) : base(owner)
        {
        }

        protected override bool ShouldUseSkill(IList<BattleSkill> usableSkills, IList<Battler> viableEnemyTargets, IList<Battler> viableAllyTargets)
        {
            var hasHealSkill = usableSkills.Any(x => x.IsHeal && viableAllyTargets.Any(e => e.BattlerStats.Hp < e.BattlerStats.MaxHp));
            var hasBuffSkill = usableSkills.Any(x => x.IsBuff && viableAllyTargets.Any(e => e.StatusEffects.All(se => se.StatusEffectType != x.EffectType)));

            // The chance is 90 when both a heal and a buff are useful, 80 for buffs only, 70 for
            // heals only, and 30 when only other skills exist. Otherwise it stays 0, and the roll
            // always fails.
            var chance = 0;
            if (hasHealSkill && hasBuffSkill)
            {
                chance = 90;
            }
            else if (hasBuffSkill)
            {
                chance = 80;
            }
            else if (hasHealSkill)
            {
                chance = 70;
            }
            else if (usableSkills.Any(x => !x.IsHeal && !x.IsBuff))
            {
                chance = 30;
            }

            return UnityEngine.Random.Range(0, 100) < chance;
        }

        protected override BattleSkill PickSkillToUse(IList<BattleSkill> usableSkills, IList<Battler> viableEnemyTargets, IList<Battler> viableAllyTargets)
        {
            var skillsToChoose = usableSkills.Where(x => x.IsHeal && viableAllyTargets.Any(e => e.BattlerStats.Hp < e.BattlerStats.MaxHp)).ToList();
            var remainingSkills = usableSkills.Where(x => x.IsBuff && viableAllyTargets.Any(e => e.StatusEffects.All(se => se.StatusEffectType != x.EffectType))).ToList();

            // This fallback draws from skills that are neither heals nor buffs. When called from
            // FindAndUseSkill after this class's ShouldUseSkill passed, the same checks leave this
            // list with at least one entry.
            if (!skillsToChoose.Any() && !remainingSkills.Any())
            {
                var list = usableSkills.Where(x => !x.IsBuff && !x.IsHeal).ToList();
                return list[UnityEngine.Random.Range(0, list.Count)];
            }

            // Useful heals and buffs share one pool, so each is equally likely: one heal and three
            // buffs give the heal a 1 in 4 chance.
            var bag = new List<BattleSkill>();
            if (skillsToChoose.Any())
                bag.AddRange(skillsToChoose);
            if (remainingSkills.Any())
                bag.AddRange(remainingSkills);
            return bag[UnityEngine.Random.Range(0, bag.Count)];
        }

        protected override Battler SelectAllyTarget(BattleSkill skill, IList<Battler> viableTargets)
        {
            // Unlike the base version, there is no fallback to the full list, so the filtered list
            // must not be empty for the pick below.
            var targets = skill.IsHeal
                ? viableTargets.Where(x => x.BattlerStats.Hp < x.BattlerStats.MaxHp).ToList()
                : viableTargets.Where(x => x.StatusEffects.All(se => se.StatusEffectType != skill.EffectType)).ToList();
            return targets[UnityEngine.Random.Range(0, targets.Count)];
        }
    }
}
