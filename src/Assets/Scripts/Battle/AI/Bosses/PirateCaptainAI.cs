/*
 * Runs the pirate captain. On a normal turn it strikes one player with a physical hit that also
 * applies Bleeding. Enrage only sets a flag, so the next FindAndUseSkill runs event 13 instead of
 * attacking. Update then waits for that event's commands to finish before giving the captain a
 * 1.75x Enraged damage status. The rum add's death handler is what calls Enrage.
 */
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class PirateCaptainAI : BossAI
    {
        const int BleedAttackPotency = 8;
        const int BleedDotPotency = 4;

        /// <summary>
        /// Set by Enrage and consumed by the next FindAndUseSkill, so enraging always costs the
        /// captain one turn.
        /// </summary>
        bool _enrageNextTurn;
        /// <summary>
        /// Stays true from the start of event 13 until Update applies the Enraged status.
        /// </summary>
        bool _waitingOnEventToFinish;

        readonly CustomSkill _attack;

        public PirateCaptainAI(EnemyBattler owner) : base(owner)
        {
            _attack = new CustomSkill(owner, new Skill
            {
                Name = string.Empty,
                PerTargetAnimationId = 269,
                PerTargetAnimationPayloadFrame = 7,
                CanBeReflected = true
            }, true);

            _attack.MainPayloadAction = Attack;
        }

        public void Enrage()
        {
            _enrageNextTurn = true;
        }

        void Attack(System.Collections.Generic.List<Battler> targets)
        {
            foreach (Battler target in targets)
            {
                int normalDamage = DamageCalculator.CalculateDamage(
                    Owner, target, DamageType.Physical, BleedAttackPotency, true);

                target.Damage(normalDamage, false, false);

                // Bleeding is added only if the hit dealt more than 0 and the target survived. A
                // hit computed as 0 adds nothing, and a killing blow skips the status.
                if (!target.IsDead && normalDamage > 0)
                {
                    target.ApplyStatusEffect(new StatusEffect("Bleeding", "Deals damage each turn",
                        StatusIcons.StatusEffectIcon_PirateBleed, 999, false)
                    {
                        DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical,
                            BleedDotPotency, true, true, true),
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    }, true);
                }
            }
        }

        protected override void FindAndUseSkill()
        {
            if (_enrageNextTurn)
            {
                _enrageNextTurn = false;
                _waitingOnEventToFinish = true;
                // Returning here skips the attack, so the turn spent on the enrage event deals no
                // damage.
                RunEvent(13);
                return;
            }

            Owner.UseSkill(Battle, _attack, new[] { GetSingleTarget() }, false);
        }

        public override void Update()
        {
            // The status is applied once, after RunningEventCommands goes false; clearing the flag
            // below stops Update from reapplying it.
            if (_waitingOnEventToFinish && !RunningEventCommands)
            {
                Owner.ApplyStatusEffect(new StatusEffect("Enraged", "Damage is increased",
                    StatusIcons.StatusEffectIcon_PirateEnrage, 999, false)
                {
                    ActualPhysicalDamageMultiplier = 1.75f,
                    ActualMagicalDamageMultiplier = 1.75f,
                    IsBeneficial = true
                }, true);

                _waitingOnEventToFinish = false;
            }
        }
    }
}
