/*
 * Runs a two-phase boss. In phase one, elemental ally enemies (looked up by Id) decide which
 * element spell is used each turn. The boss transforms when the earth, fire and lightning allies
 * are all gone or its HP falls below half. CanDie is false while phase one lasts, and OnDie and
 * OnStoryMode trigger Transform then. Transform shows the monster sprite, restores full HP,
 * changes the turn icon and runs event 2. After that, each turn takes the next skill from an
 * 11-step rotation that wraps around.
 */
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;
using UnityEngine;
using Skill = Assets.Scripts.Data.Classes.Skill;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class MarandaAI : BossAI
    {
        private const int FirePotency = 8;
        private const int LightningPotency = 8;
        private const int IcePotency = 8;
        private const int EarthPotency = 8;
        private const int ClawPotency = 25;
        private const int AoePotency = 6;
        private const int AoeDotPotency = 4;

        /// <summary>
        /// Used as the damage multiplier for both physical and magic damage in the Damage Down
        /// status applied by Abyssal Wail.
        /// </summary>
        private const float WailAttackReductionAmount = 0.7f;

        private CustomSkill _fireSkill;
        private CustomSkill _iceSkill;
        private CustomSkill _lightningSkill;
        private CustomSkill _earthSkill;

        private CustomChannelSkill _transformSkill;
        private CustomSkill _clawSkill;
        private CustomSkill _abyssalAoeSkill;
        private CustomSkill _abyssalDotSkill;
        private CustomSkill _abyssalWailSkill;

        protected override bool ShowChannelingBar => true;

        /// <summary>
        /// Keeps the boss alive through phase one, so OnDie can turn a defeat into the
        /// transformation.
        /// </summary>
        public override bool CanDie => !_phaseOne;

        private bool _phaseOne;
        private EnemyAnimation _monsterSprite;

        /// <summary>
        /// Only used after the transformation; it wraps to 0 at the end of _marandaPattern.
        /// </summary>
        private int _marandaPatternIndex;
        private CustomSkill[] _marandaPattern;

        public MarandaAI(EnemyBattler owner) : base(owner)
        {
            _fireSkill = new CustomSkill(Owner,
                "Fire",
                false,
                79,
                ClawPotency,
                SkillScope.SingleEnemy,
                DamageType.Magic,
                Fire, true);

            _iceSkill = new CustomSkill(Owner,
                "Ice",
                false,
                77,
                40,
                SkillScope.SingleEnemy,
                DamageType.Magic,
                Ice, true);

            _lightningSkill = new CustomSkill(Owner,
                "Lightning",
                false,
                78,
                20,
                SkillScope.SingleEnemy,
                DamageType.Magic,
                Lightning, true);

            _earthSkill = new CustomSkill(Owner,
                "Earth",
                false,
                80,
                42,
                SkillScope.SingleEnemy,
                DamageType.Magic,
                Earth, true);

            _clawSkill = new CustomSkill(Owner,
                "Claw",
                false,
                136,
                22,
                SkillScope.SingleEnemy,
                DamageType.Physical,
                Claw, true);

            _abyssalAoeSkill = new CustomSkill(Owner,
                "Shadow Blaze",
                true,
                232,
                20,
                SkillScope.AllEnemies,
                DamageType.Magic,
                AbyssalAoe, true);

            _abyssalDotSkill = new CustomSkill(Owner,
                "Abyssal Corruption",
                true,
                233,
                74,
                SkillScope.AllEnemies,
                DamageType.Magic,
                AbyssalDot, true);

            _abyssalWailSkill = new CustomSkill(Owner,
                "Abyssal Wail",
                true,
                611,
                5,
                SkillScope.AllEnemies,
                DamageType.Magic,
                AbyssalWail, true);

            // Eleven steps in order: Claw is the only single-target skill, and every other skill
            // hits all valid players.
            _marandaPattern = new[]
            {
                _abyssalAoeSkill,
                _abyssalWailSkill,
                _clawSkill,
                _abyssalDotSkill,
                _abyssalAoeSkill,
                _clawSkill,
                _clawSkill,
                _abyssalWailSkill,
                _abyssalDotSkill,
                _abyssalAoeSkill,
                _clawSkill
            };

            // A channel skill that calls Transform when it resolves.
            _transformSkill = new CustomChannelSkill(Owner,
                "Transform",
                2,
                0,
                0,
                new Skill
                {
                    MainAnimationId = 611,
                    MainAnimationPayloadFrame = 0
                },
                null,
                Transform, false);

            // Drawn 16 left and 48 up from the idle position in a 96 by 96 cell, and hidden until
            // Transform.
            _monsterSprite = new EnemyAnimation(owner.IdleAnimation.X - 16, owner.IdleAnimation.Y - 48, owner.Z, "MonsterSheetB", 640, 640, 96, 96, 4, 200);
            _monsterSprite.Visible = false;

            _phaseOne = true;
        }

        /// <summary>
        /// Ignores its targets, which is why OnStoryMode and OnDie can pass null. Clearing
        /// _phaseOne also turns CanDie back on.
        /// </summary>
        private void Transform(System.Collections.Generic.List<Battler> targets)
        {
            _phaseOne = false;
            Owner.IdleAnimation.Visible = false;
            Owner.SetIdleAnimation(_monsterSprite);
            _monsterSprite.Visible = true;
            // Restores HP to full, so HP lost in phase one does not carry into phase two.
            Owner.BattlerStats.Hp = Owner.BattlerStats.MaxHp;
            var turnSprite = ResourceUtility.LoadTexture("Icons", "Turn Icons_noBorder");
            // The Rect's y is counted from the bottom of the texture, as in Unity texture
            // coordinates, so it is measured from the texture height.
            Owner.TurnIconRect = new Rect(288, turnSprite.height - 54, 18, 18);
            RunEvent(2);
        }

        private void Claw(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Physical, ClawPotency, true), false, false, true);
            }
        }

        private void AbyssalAoe(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Magic, AoePotency, true), false, false, true);
            }
        }

        /// <summary>
        /// Deals no direct damage. Each target gets a status whose per-turn damage is computed
        /// once, when it is applied.
        /// </summary>
        private void AbyssalDot(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.ApplyStatusEffect(new StatusEffect("Degen", "Deals damage each turn", StatusIcons.StatusEffectIcon_EldrinorAbyssalDot, 3)
                {
                    DamagePerTurn = DamageCalculator.CalculateDamage(Owner, t, DamageType.Magic, AoeDotPotency, true, true, true),
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                }, true);
            }
        }

        /// <summary>
        /// Each target's physical and magic damage is multiplied by 0.7 until the status expires at
        /// the end of a turn.
        /// </summary>
        private void AbyssalWail(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.ApplyStatusEffect(new StatusEffect("Damage Down", "Damage and healing are reduced", StatusIcons.StatusEffectIcon_EldrinorAbyssalAtkDown, 2)
                {
                    ActualPhysicalDamageMultiplier = WailAttackReductionAmount,
                    ActualMagicalDamageMultiplier = WailAttackReductionAmount,
                    StatusEffectType = StatusEffectType.Weaken,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, true);
            }
        }

        private void Fire(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Magic, FirePotency, true), false, false, true);
            }
        }

        private void Ice(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Magic, IcePotency, true), false, false, true);
            }
        }

        private void Lightning(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Magic, LightningPotency, true), false, false, true);
            }
        }

        private void Earth(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var t in targets)
            {
                t.Damage(DamageCalculator.CalculateDamage(Owner, t, DamageType.Magic, EarthPotency, true), false, false, true);
                // Earth is the only element spell that also dazes, and it does so after the
                // damage.
                t.Daze();
            }
        }

        public override void OnStoryMode()
        {
            if (_phaseOne)
            {
                Transform(null);
                return;
            }
            
            base.OnStoryMode();
        }

        /// <summary>
        /// In phase one, any channel in progress is stopped before Transform so it cannot resolve
        /// afterwards.
        /// </summary>
        public override void OnDie()
        {
            base.OnDie();

            if (_phaseOne)
            {
                if (IsChanneling)
                {
                    StopChanneling();
                }

                Transform(null);
            }
        }

        protected override void FindAndUseSkill()
        {
            // In story mode the boss skips its turn and deals 5000 damage to itself.
            if (StoryModeActive)
            {
                Owner.Damage(5000, false, false, true);
                return;
            }

            if (_phaseOne)
            {
                var fire = this.Battle.Enemies.FirstOrDefault(x => x.Id == 275);
                var ice = this.Battle.Enemies.FirstOrDefault(x => x.Id == 703);
                var lightning = this.Battle.Enemies.FirstOrDefault(x => x.Id == 276);
                var earth = this.Battle.Enemies.FirstOrDefault(x => x.Id == 277);

                var fireAlive = fire != null && !fire.IsDead;
                var iceAlive = ice != null && !ice.IsDead;
                var lightningAlive = lightning != null && !lightning.IsDead;
                var earthAlive = earth != null && !earth.IsDead;

                // The ice ally is not part of the check. The HP test uses integer division: with
                // MaxHp 1001 the limit is 500, so HP 499 transforms and HP 500 does not.
                var transform = ((earth == null || earth.IsDead) && (fire == null || fire.IsDead) && (lightning == null || lightning.IsDead)) || Owner.BattlerStats.Hp < Owner.BattlerStats.MaxHp / 2;

                if (transform)
                {
                    Owner.UseSkill(this.Battle, _transformSkill, new Battler[] { Owner }, true);
                    return;
                }

                var skillPool = new System.Collections.Generic.List<BattleSkill>();
                if (fireAlive)
                {
                    skillPool.Add(_fireSkill);
                }
                if (iceAlive)
                {
                    skillPool.Add(_iceSkill);
                }
                if (lightningAlive)
                {
                    skillPool.Add(_lightningSkill);
                }
                if (earthAlive)
                {
                    skillPool.Add(_earthSkill);
                }

                if (skillPool.Count == 0)
                {
                    Owner.UseSkill(this.Battle, Owner.AttackSkill, new[] { GetSingleTarget() }, false);
                    return;
                }

                // Unity's integer Random.Range excludes the max, so any index in the pool can be
                // drawn.
                var skill = skillPool[Random.Range(0, skillPool.Count)];
                Owner.UseSkill(this.Battle, skill, new[] { GetSingleTarget() }, true);
            }
            else
            {
                var skill = _marandaPattern[_marandaPatternIndex];

                // Claw gets a single target and every other rotation skill gets all valid players.
                var targets = skill.Scope == SkillScope.SingleEnemy ? new[] { GetSingleTarget() } : this.Battle.ValidPlayers.ToArray();

                Owner.UseSkill(this.Battle, skill, targets, true);

                _marandaPatternIndex++;

                if (_marandaPatternIndex >= _marandaPattern.Length)
                {
                    _marandaPatternIndex = 0;
                }
            }
        }

        /// <summary>
        /// The monster sprite is not in the base class's care, so it is disposed here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _monsterSprite.Dispose();
        }
    }
}
