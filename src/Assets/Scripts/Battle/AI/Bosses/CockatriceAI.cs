/*
 * Drives a boss that follows a fixed, repeating skill rotation instead of choosing freely. The
 * constructor builds five custom skills, each bound to one of the private payload methods, and
 * then picks one of three rotations by the owner's Id. On each turn FindAndUseSkill reads the
 * skill at _patternIndex, builds a target array from that skill's scope, hands both to
 * Owner.UseSkill, and advances the index with wraparound. The payload methods receive the targets
 * the skill reaches and apply damage or status effects to them.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class CockatriceAI : BossAI
    {
        private const int PeckPotency = 5;

        private const int RakeAoePotency = 3;

        private const int PoisonPotency = 10;

        private const int FreezePotency = 3;

        private CustomSkill _rake;

        private CustomSkill _peck;

        private CustomSkill _poison;

        private CustomSkill _petrify;

        private CustomSkill _freeze;

        /// <summary>
        /// Position in _pattern of the next skill to use. It starts at 0 and FindAndUseSkill wraps
        /// it, so it stays in range as long as _pattern is not swapped for a shorter array.
        /// </summary>
        private int _patternIndex;

        private CustomSkill[] _pattern;

        public CockatriceAI(EnemyBattler owner)
            : base(owner)
        {
            _rake = new CustomSkill(Owner, "Rake", false, 0x283, 15, SkillScope.AllEnemies, DamageType.Magic, Rake, true);
            _peck = new CustomSkill(Owner, "Peck", false, 0x284, 15, SkillScope.SingleEnemy, DamageType.Magic, Peck, true);
            _poison = new CustomSkill(Owner, "Poison", false, 0x286, 15, SkillScope.SingleEnemy, DamageType.Magic, Poison, true);
            _petrify = new CustomSkill(Owner, "Petrify", false, 0x287, 15, SkillScope.SingleEnemy, DamageType.Magic, Petrify, true);
            _freeze = new CustomSkill(Owner, "Freeze", false, 0x285, 15, SkillScope.AllEnemies, DamageType.Magic, Freeze, true);
            // Id 0x126 gets a 6-step cycle of Peck, Rake and Freeze. Id 0x127 gets a 15-step cycle
            // with Poison at every even index from 2 to 14. Any other id falls through to a 9-step
            // cycle built around Rake and Petrify.
            if (Owner.Id == 0x126)
            {
                _pattern = new CustomSkill[6]
                {
                    _peck,
                    _rake,
                    _freeze,
                    _peck,
                    _peck,
                    _freeze
                };
            }
            else if (Owner.Id == 0x127)
            {
                // The cycle starts with Rake and ends with Poison, so the wrap goes Poison then
                // Rake and Poison never runs twice in a row.
                _pattern = new CustomSkill[15]
                {
                    _rake,
                    _peck,
                    _poison,
                    _peck,
                    _poison,
                    _rake,
                    _poison,
                    _peck,
                    _poison,
                    _rake,
                    _poison,
                    _peck,
                    _poison,
                    _rake,
                    _poison
                };
            }
            else
            {
                _pattern = new CustomSkill[9]
                {
                    _rake,
                    _rake,
                    _petrify,
                    _rake,
                    _rake,
                    _petrify,
                    _peck,
                    _rake,
                    _petrify
                };
            }
        }

        /// <summary>
        /// Passes each target's own MaxHp to Damage as the amount. For example, a target with 800
        /// MaxHp takes an 800-point hit whatever its current HP.
        /// </summary>
        private void Petrify(List<Battler> targets)
        {
            // An empty list returns early so that targets[0] below cannot throw.
            if (targets.Count == 0)
            {
                return;
            }
            // When the first target is the owner, only a Resisted text is shown and no target
            // takes damage, including any targets after the first.
            if (targets[0] == Owner)
            {
                Owner.ShowFloatingText("Resisted", SystemColor.ColorDefault, FloatingTextAnimation.StaticWithFade);
                return;
            }
            foreach (Battler item in targets)
            {
                item.Damage(item.BattlerStats.MaxHp, false, false, true, false, false);
            }
        }

        private void Poison(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                // Each cast adds a new stackable Poison whose per-turn damage is computed at
                // application, with potency 10, from the owner and that target.
                item.ApplyStatusEffect(new StatusEffect("Poison", "Deals damage each turn", StatusIcons.StatusEffectIcon_SilverSerpentPotentPoison, 9, false, null)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Owner, item, DamageType.Physical, 10, true, true, true),
                    IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                }, true);
            }
        }

        private void Freeze(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                // The damage is kept in a local so the debuff below can depend on it.
                int damage = DamageCalculator.CalculateDamage(Owner, item, DamageType.Magic, 3, true, false, false);
                item.Damage(damage, false, false, true, false, false);
                // The debuff goes only to targets that survived and took more than 0 damage, so a
                // hit reduced to 0 leaves no Damage Down.
                if (!item.IsDead && damage > 0)
                {
                    // Setting both multipliers to 0.75 scales a value of 100 down to 75. This
                    // effect expires at end of turn, while the poisons expire at start of turn.
                    item.ApplyStatusEffect(new StatusEffect("Damage Down", "Damage and healing are reduced", StatusIcons.StatusEffectIcon_SeriIceMarkDamageDown, 4, false, null)
                    {
                        ActualPhysicalDamageMultiplier = 0.75f,
                        ActualMagicalDamageMultiplier = 0.75f,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    }, true);
                }
            }
        }

        private void Rake(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                item.Damage(DamageCalculator.CalculateDamage(Owner, item, DamageType.Physical, RakeAoePotency, true, false, false), false, false, true, false, false);
            }
        }

        private void Peck(List<Battler> targets)
        {
            foreach (Battler item in targets)
            {
                item.Damage(DamageCalculator.CalculateDamage(Owner, item, DamageType.Physical, PeckPotency, true, false, false), false, false, true, false, false);
            }
        }

        protected override void FindAndUseSkill()
        {
            // _patternIndex is always in bounds here, because the wrap below resets it to 0 once
            // it reaches the length.
            CustomSkill customSkill = _pattern[_patternIndex];
            Battler[] array;
            // From the boss's side the players are the enemies and ValidEnemies are its allies, so
            // AllEnemies targets the player party and AllAllies targets the boss group.
            if (customSkill.Scope == SkillScope.SingleEnemy)
            {
                array = new Battler[1]
                {
                    GetSingleTarget()
                };
            }
            else if (customSkill.Scope == SkillScope.AllEnemies)
            {
                array = base.Battle.ValidPlayers.ToArray();
            }
            else if (customSkill.Scope == SkillScope.AllAllies)
            {
                array = base.Battle.ValidEnemies.ToArray();
            }
            else
            {
                // Any other scope, such as Self, targets the owner alone.
                array = new EnemyBattler[1]
                {
                    Owner
                };
            }
            // The last argument is true for every skill that is not the owner's AttackSkill
            // object.
            Owner.UseSkill(base.Battle, customSkill, array, customSkill != Owner.AttackSkill);
            _patternIndex++;
            // With the 6-step cycle, after index 5 runs the index becomes 6, which equals the
            // length, so the next turn starts again at 0.
            if (_patternIndex >= _pattern.Length)
            {
                _patternIndex = 0;
            }
        }
    }
}
