/*
 * Runs a troll enemy that always uses one fixed skill chosen by its Id, with targets picked from
 * that skill's scope. Cleave, Skewer and Bash only deal physical damage scaled by their potency,
 * while Whip also slows each target it actually damages. No state is kept between turns.
 */
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.AI.Enemies
{
    public class TrollAI : EnemyAI
    {
        /// <summary>
        /// These are the potencies passed to DamageCalculator. Skewer hits hardest, and Cleave, the
        /// only area skill, spreads a low potency over every living player.
        /// </summary>
        private const int BashPotency = 8;
        private const int SkewerPotency = 15;
        private const int WhipPotency = 4;
        private const int CleavePotency = 4;

        private CustomSkill _cleave;
        private CustomSkill _skewer;
        private CustomSkill _bash;
        private CustomSkill _whip;

        public TrollAI(EnemyBattler owner) : base(owner)
        {
            _cleave = new CustomSkill(Owner, "Cleave", false, 668, 3, SkillScope.AllEnemies, DamageType.Physical, Cleave);
            _bash = new CustomSkill(Owner, "Bash", false, 667, 3, SkillScope.SingleEnemy, DamageType.Physical, Bash);
            _skewer = new CustomSkill(Owner, "Skewer", false, 665, 3, SkillScope.SingleEnemy, DamageType.Physical, Skewer);
            _whip = new CustomSkill(Owner, "Whip", false, 666, 4, SkillScope.SingleEnemy, DamageType.Physical, Whip);
        }

        private void Whip(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                var dmg = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, WhipPotency);
                // A zero-damage hit is skipped entirely, so it neither calls Damage nor applies
                // the slow.
                if (dmg == 0)
                    continue;

                target.Damage(dmg);

                // A target killed by the hit gets no slow.
                if (target.IsDead)
                    continue;

                // Each slow multiplies speed by 0.7, is marked stackable and ends at the end of a
                // turn.
                target.ApplyStatusEffect(new StatusEffect("Slow", "Speed is reduced", StatusIcons.StatusEffectIcon_DorenSlow, 3, false)
                {
                    ActualSpeedMultiplier = 0.7f,
                    IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                });
            }
        }

        private void Skewer(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, SkewerPotency));
            }
        }

        private void Cleave(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, CleavePotency));
            }
        }

        private void Bash(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, BashPotency));
            }
        }

        protected override void FindAndUseSkill()
        {
            // Id 284 uses Cleave, 285 uses Skewer, 286 uses Bash, and any other Id uses Whip.
            var skill = Owner.Id == 284 ? _cleave : (Owner.Id == 285 ? _skewer : (Owner.Id == 286 ? _bash : _whip));
            Battler[] targets;
            // Cleave's AllEnemies scope targets all living players; the single-target skills get
            // one target from GetSingleTarget.
            switch(skill.Scope)
            {
                case SkillScope.SingleEnemy:
                    targets = new Battler[] { GetSingleTarget() };
                    break;
                case SkillScope.AllEnemies:
                    targets = Battle.ValidPlayers.ToArray();
                    break;
                case SkillScope.AllAllies:
                    targets = Battle.ValidEnemies.ToArray();
                    break;
                default:
                    targets = new Battler[] { Owner };
                    break;
            }

            Owner.UseSkill(Battle, skill, targets, skill != Owner.AttackSkill);
        }
    }
}
