/*
 * Enemy AI that prefers debuff skills while some enemy is still open to them. ShouldUseSkill and
 * PickSkillToUse both count a debuff skill as useful only if GetTargetsWithoutEffect returns at
 * least one enemy for its effect type. SelectEnemyTarget draws at random from that same filtered
 * set and defers to the base class otherwise.
 */
using Assets.Scripts.Battle;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Battle.AI
{
    public class DisablerAI : EnemyAI
    {
        public DisablerAI(EnemyBattler owner) : base(owner)
        {
        }

        protected override bool ShouldUseSkill(System.Collections.Generic.IList<BattleSkill> usableSkills, System.Collections.Generic.IList<Battler> viableEnemyTargets, System.Collections.Generic.IList<Battler> viableAllyTargets)
        {
            // The chance is 90% with a useful debuff, else 70% if any non-debuff skill is usable,
            // else 0%, which makes the result always false.
            bool useSkill = usableSkills.Where(x => x.IsPrimarilyDebuff && GetTargetsWithoutEffect(viableEnemyTargets, x.EffectType).Count > 0).Count() > 0;

            int chance = 0;
            if (useSkill)
                chance = 90;
            else if (usableSkills.Any(x => !x.IsPrimarilyDebuff))
                chance = 70;

            return UnityEngine.Random.Range(0, 100) < chance;
        }

        protected override BattleSkill PickSkillToUse(System.Collections.Generic.IList<BattleSkill> usableSkills, System.Collections.Generic.IList<Battler> viableEnemyTargets, System.Collections.Generic.IList<Battler> viableAllyTargets)
        {
            var usableDebuffSkills = usableSkills.Where(x => x.IsPrimarilyDebuff && GetTargetsWithoutEffect(viableEnemyTargets, x.EffectType).Count > 0).ToList();
            // With no useful debuff, a non-debuff skill is picked uniformly. Random.Range excludes
            // its upper bound, so every index is reachable.
            if (!usableDebuffSkills.Any())
            {
                var usableNonDebuffSkills = usableSkills.Where(x => !x.IsPrimarilyDebuff).ToList();
                return usableNonDebuffSkills[UnityEngine.Random.Range(0, usableNonDebuffSkills.Count)];
            }

            return usableDebuffSkills[UnityEngine.Random.Range(0, usableDebuffSkills.Count)];
        }

        protected override Battler SelectEnemyTarget(BattleSkill skill, System.Collections.Generic.IList<Battler> viableTargets)
        {
            // Plain attacks, and debuffs that no target lacks, both use the base selection.
            if (skill == null)
            {
                return base.SelectEnemyTarget(skill, viableTargets);
            }

            var viableEnemybattlers = GetTargetsWithoutEffect(viableTargets, skill.EffectType).ToList();
            if (viableEnemybattlers.Count == 0)
            {
                return base.SelectEnemyTarget(skill, viableTargets);
            }

            var target = viableEnemybattlers[UnityEngine.Random.Range(0, viableEnemybattlers.Count)];

            return target;
        }
    }
}
