/*
 * Runs a boss that repeats a fixed six-step skill cycle with no randomness. The constructor builds
 * five custom skills and lists them in the cycle, with Devour appearing twice. FindAndUseSkill
 * takes the next entry, picks targets from its scope, and hands both to Owner.UseSkill. The
 * callbacks passed to each skill hold its damage, drain or damage-over-time logic.
 */
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using System.Collections.Generic;
using CustomSkill = Assets.Scripts.Battle.Skills.CustomSkill;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class YanharaAbyssalBeastAI : BossAI
    {
        private const int DrainPotency = 4;
        private const int DevourPotency = 20;
        private const int AoeDotPotency = 3;
        private const int AoePotency = 4;
        private const int ShadowStrikePotency = 8;
        /// <summary>
        /// Grows by one on every skill use and is reduced modulo the cycle length when read, so it
        /// is never reset.
        /// </summary>
        private int _patternIndex;
        private readonly CustomSkill[] _pattern;

        private readonly CustomSkill _abyssalDrain;
        private readonly CustomSkill _devour;
        private readonly CustomSkill _aoeDot;
        private readonly CustomSkill _shadowStrike;
        private readonly CustomSkill _aoe;

        public YanharaAbyssalBeastAI(EnemyBattler owner) : base(owner)
        {
            _abyssalDrain = new CustomSkill(Owner, "Abyssal Drain", false, 216, 10, SkillScope.AllEnemies, DamageType.Magic, Drain);
            _devour = new CustomSkill(Owner, "Devour", false, 141, 4, SkillScope.SingleEnemy, DamageType.Physical, Devour);
            _aoeDot = new CustomSkill(Owner, "Abyssal Corruption", true, 233, 74, SkillScope.AllEnemies, DamageType.Magic, AoeDot);
            _shadowStrike = new CustomSkill(Owner, "Shadow Strike", false, 134, 36, SkillScope.SingleEnemy, DamageType.Magic, ShadowStrike);
            _aoe = new CustomSkill(Owner, "Shadow Blaze", true, 232, DevourPotency, SkillScope.AllEnemies, DamageType.Magic, Aoe);
            // Cycle order: Shadow Blaze, Devour, Abyssal Corruption, Shadow Strike, Abyssal Drain,
            // Devour, then back to Shadow Blaze on the seventh use.
            _pattern = new[]{_aoe, _devour, _aoeDot, _shadowStrike, _abyssalDrain, _devour};
        }

        private void Drain(List<Battler> targets)
        {
            // Guards the targets[0] read below; an empty list deals no damage and heals nothing.
            if (targets.Count == 0) return;
            var totalDamage = 0;

            foreach (var target in targets)
            {
                var damage = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, DrainPotency, true);
                totalDamage += damage;
                target.Damage(damage);
            }

            // There is no heal when the first target is the boss itself; otherwise it heals the
            // full sum, so hits of 7 and 5 on two players heal 12.
            if (targets[0] == Owner) return;
            Owner.Heal(totalDamage);
        }

        private void Devour(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, DevourPotency, true));
            }
        }

        private void AoeDot(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                // Each target gets a 2-turn Degen effect that expires at the start of a turn; its
                // per-turn damage is computed once, at cast time, against that target.
                target.ApplyStatusEffect(new StatusEffect("Degen", "Deals damage each turn", StatusIcons.StatusEffectIcon_EldrinorAbyssalDot, 2)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, AoeDotPotency, true, true, true),
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                });
            }
        }

        private void Aoe(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, AoePotency, true));
            }  
        }

        private void ShadowStrike(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, ShadowStrikePotency, true));
            }
        }

        protected override void FindAndUseSkill()
        {
            // Post-increment reads the current index before advancing it: index 7 gives 7 % 6 = 1,
            // which is Devour.
            var skillToUse = _pattern[_patternIndex++ % _pattern.Length];
            // From the boss's side the enemies are the players, so AllEnemies maps to ValidPlayers
            // and AllAllies to ValidEnemies; any other scope targets only the owner.
            var targets = skillToUse.Scope switch
            {
                SkillScope.SingleEnemy => new Battler[] { GetSingleTarget() },
                SkillScope.AllEnemies => Battle.ValidPlayers.ToArray(),
                SkillScope.AllAllies => Battle.ValidEnemies.ToArray(),
                _ => new Battler[] { Owner }
            };

            Owner.UseSkill(Battle, skillToUse, targets);
        }
    }
}
