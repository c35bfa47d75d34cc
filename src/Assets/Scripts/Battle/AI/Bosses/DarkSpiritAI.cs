/*
 * Runs a boss on a seven-entry skill cycle whose opening Curse is used only on the first turn. The
 * constructor builds the skills, each tied to a private payload method. FindAndUseSkill steps
 * through _skillPattern, targeting one player for single-target skills and all valid players
 * otherwise. After the last entry the index wraps to 1, not 0, so the repeating part is the six
 * entries from Soul Drain to Doom. Curse sets HP directly, Doom applies a delayed kill, and the
 * others deal damage or damage over time.
 */
using System.Collections.Generic;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class DarkSpiritAI : BossAI
    {
        private const int AoePotency = 6;

        private const int AoeDotPotency = 1;

        private int _phaseNumber;

        private CustomSkill _curse;

        private CustomSkill _aoeDamage;

        private CustomChannelSkill _aoeCurse;

        private CustomSkill _aoeDot;

        private CustomSkill _doom;

        private int _patternIndex;

        private CustomSkill[] _skillPattern;

        public DarkSpiritAI(EnemyBattler owner)
            : base(owner)
        {
            // _aoeCurse reuses the Curse payload against every valid player, wrapped as a channel
            // skill named Charge Up.
            _aoeCurse = new CustomChannelSkill(Owner, "Charge Up", 1, 0, 0, new Skill
            {
                PerTargetAnimationId = 608,
                PerTargetAnimationPayloadFrame = 20,
                Scope = SkillScope.AllEnemies
            }, null, Curse, true, true);
            _curse = new CustomSkill(Owner, "Curse", false, 608, 20, SkillScope.SingleEnemy, DamageType.Magic, Curse, true, null, null, false);
            _doom = new CustomSkill(Owner, "Doom", false, 604, 20, SkillScope.SingleEnemy, DamageType.Magic, Doom, true, null, null, false);
            _aoeDot = new CustomSkill(Owner, "Haunt", false, 603, 3, SkillScope.AllEnemies, DamageType.Magic, AoeDot, true);
            _aoeDamage = new CustomSkill(Owner, "Soul Drain", false, 602, 3, SkillScope.AllEnemies, DamageType.Magic, AoeDamage, true);
            _skillPattern = new CustomSkill[7]
            {
                _curse,
                _aoeDamage,
                _aoeCurse,
                _aoeDamage,
                _aoeDot,
                _aoeCurse,
                _doom
            };
        }

        /// <summary>
        /// Sets HP to exactly 1 instead of dealing damage, so a target at 500 HP and one at 2 HP
        /// both end at 1. Dead targets are skipped so they are not set back to 1 HP.
        /// </summary>
        private void Curse(List<Battler> targets)
        {
            if (targets.Count == 0)
            {
                return;
            }
            // If the first target is the owner, only Resisted is shown and no target is changed.
            if (targets[0] == Owner)
            {
                Owner.ShowFloatingText("Resisted", SystemColor.ColorDefault, FloatingTextAnimation.StaticWithFade);
                return;
            }
            foreach (Battler item in targets)
            {
                if (!item.IsDead)
                {
                    item.BattlerStats.Hp = 1;
                }
            }
        }

        private void AoeDamage(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                item.Damage(DamageCalculator.CalculateDamage(Owner, item, DamageType.Magic, 6, true, false, false), false, false, true, false, false);
            }
        }

        private void AoeDot(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                // The per-turn amount is fixed at application from potency 1. Unlike the poisons
                // in the other bosses, this status sets no IsStackable value.
                item.ApplyStatusEffect(new StatusEffect("Soul Drain", "Deals damage each turn", StatusIcons.StatusEffectIcon_DarkSpiritDot, 3, false, null)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Owner, item, DamageType.Magic, 1, true, true, true),
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                }, true);
            }
        }

        private void Doom(List<Battler> targets)
        {
            if (targets.Count == 0)
            {
                return;
            }
            if (targets[0] == Owner)
            {
                Owner.ShowFloatingText("Resisted", SystemColor.ColorDefault, FloatingTextAnimation.StaticWithFade);
                return;
            }
            // Only the first target receives Doom, even if more targets are passed.
            // KillOnExpiration marks the effect to kill its bearer when it expires.
            targets[0].ApplyStatusEffect(new StatusEffect("Doom", "Kills on expiration", StatusIcons.StatusEffectIcon_DarkSpiritDoom, 2, false, null)
            {
                KillOnExpiration = true,
                StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
            }, true);
        }

        protected override void FindAndUseSkill()
        {
            CustomSkill customSkill = _skillPattern[_patternIndex];
            // Every scope other than SingleEnemy, including AllEnemies, targets all valid players.
            Battler[] array = (customSkill.Scope != SkillScope.SingleEnemy) ? base.Battle.ValidPlayers.ToArray() : new Battler[1]
            {
                GetSingleTarget()
            };
            Owner.UseSkill(base.Battle, customSkill, array, true);
            _patternIndex++;
            if (_patternIndex >= _skillPattern.Length)
            {
                // Wrapping to 1 skips index 0. With 7 entries the order runs 0 through 6, then 1
                // through 6 repeatedly, so Curse at index 0 is cast once per instance of this AI.
                _patternIndex = 1;
            }
        }
    }
}
