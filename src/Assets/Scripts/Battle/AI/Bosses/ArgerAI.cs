/*
 * Runs a boss that follows a scripted twenty-step skill pattern and, once the pattern runs out,
 * uses its area lightning skill every turn. On a Summon turn it creates new enemies and hides them
 * when the skill is chosen, then reveals them when the skill's callback runs. On a Ritual turn it
 * marks the other enemies. AddSacrificeStack is public and not called in this class; it powers the
 * boss up and swaps its idle animation according to the stack count. BeginTurn fires scripted
 * events when the upcoming pattern index reaches the first summon, the first ritual or the second
 * summon, and the boss's death kills every other living enemy.
 */
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Constants;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class ArgerAI : BossAI
    {
        /// <summary>
        /// These are the pattern positions BeginTurn checks. They match the _summon at index 2, the
        /// _mark at index 3 and the _summon at index 8; the third summon at index 14 has no event.
        /// </summary>
        private const int FIRST_SUMMON_INDEX = 2;
        private const int FIRST_MARK_INDEX = 3;
        private const int SECOND_SUMMON_INDEX = 8;
        private int LightningPotency = 8;
        private int LightningAoePotency = 5;
        private int FirePotency = 5;
        private int FireDotPotency = 2;
        private int AttackPotency = 3;

        private CustomSkill _attack;
        private CustomSkill _lightning;
        private CustomSkill _fire;
        private CustomSkill _boltAoe;
        private CustomSkill _summon;
        private CustomSkill _mark;

        private int _patternIndex;
        private CustomSkill[] _pattern;
        /// <summary>
        /// Counts finished Summon callbacks and tells CreateSummons which group to add: the first,
        /// the second, or any later one.
        /// </summary>
        private int _summonsOccurred;

        /// <summary>
        /// Counts AddSacrificeStack calls; only reaching 2, 4 and 6 changes the animation.
        /// </summary>
        private int _sacrificeStacks;

        /// <summary>
        /// Index 0 is the owner's own idle animation. Indices 1 to 3 are alternate forms with Y
        /// reduced by 16 that differ only in their horizontal offset into the sheet.
        /// </summary>
        private List<EnemyAnimation> _animations;
        /// <summary>
        /// Holds the enemies hidden by CreateSummons that the next Summon callback reveals; it is
        /// emptied after each reveal.
        /// </summary>
        private List<Battler> _newSummons;

        public ArgerAI(EnemyBattler owner) : base(owner)
        {
            _newSummons = new List<Battler>();

            _attack = new CustomSkill(Owner, "", false, 653, 3, SkillScope.SingleEnemy, DamageType.Physical, Attack);
            _lightning = new CustomSkill(Owner, "Lightning", false, 78, 20, SkillScope.SingleEnemy, DamageType.Physical, Lightning);
            _fire = new CustomSkill(Owner, "Fire", false, 79, 25, SkillScope.SingleEnemy, DamageType.Physical, Fire);
            _boltAoe = new CustomSkill(Owner, "Overload", true, 82, 30, SkillScope.AllEnemies, DamageType.Physical, BoltAoe);
            _summon = new CustomSkill(Owner, "Summon", false, 202, 5, SkillScope.Self, DamageType.Physical, Summon);
            _mark = new CustomSkill(Owner, "Ritual", false, 207, 30, SkillScope.AllAllies, DamageType.Physical, Mark);

            // Holds indices 0 to 19. After the last one, FindAndUseSkill uses _boltAoe every turn
            // instead of starting the pattern again.
            _pattern = new CustomSkill[]
            {
                _attack,
                _lightning,
                _summon,
                _mark,
                _attack,
                _lightning,
                _fire,
                _boltAoe,
                _summon,
                _mark,
                _fire,
                _attack,
                _lightning,
                _boltAoe,
                _summon,
                _mark,
                _lightning,
                _lightning,
                _lightning,
                _boltAoe
            };

            MainData.PlayerData.AddScoutedEnemy(59);
            MainData.PlayerData.AddScoutedEnemy(103);
            MainData.PlayerData.AddScoutedEnemy(104);
            MainData.PlayerData.AddScoutedEnemy(220);

            var raisedY = owner.IdleAnimation.Y - 16;
            _animations = new List<EnemyAnimation>(new EnemyAnimation[]
            {
                owner.IdleAnimation,
                new EnemyAnimation(owner.IdleAnimation.X, raisedY, owner.Z, "MonsterSheetA", 0, 384, 32, 64, 4, owner.IdleAnimation.MillisecondsBetweenCells),
                new EnemyAnimation(owner.IdleAnimation.X, raisedY, owner.Z, "MonsterSheetA", 128, 384, 32, 64, 4, owner.IdleAnimation.MillisecondsBetweenCells),
                new EnemyAnimation(owner.IdleAnimation.X, raisedY, owner.Z, "MonsterSheetA", 256, 384, 32, 64, 4, owner.IdleAnimation.MillisecondsBetweenCells)
            });

            // Only the current form is visible; the alternate forms stay hidden until
            // AddSacrificeStack switches to one of them.
            _animations[1].Visible = false;
            _animations[2].Visible = false;
            _animations[3].Visible = false;
        }

        private void Attack(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical, AttackPotency));
            }
        }

        private void Lightning(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, LightningPotency));
            }
        }

        private void Fire(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                var damage = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, FirePotency);
                target.Damage(damage);

                // A target that died from the hit or took no damage gets no burn; every other
                // target gets a burn marked stackable, with its per-turn damage fixed at this
                // moment.
                if (target.IsDead || damage <= 0)
                    continue;

                target.ApplyStatusEffect(new StatusEffect("Burning", "Deals damage each turn", StatusIcons.StatusEffectIcon_SeriFireDot, 2, false)
                {
                    StatusEffectType = StatusEffectType.Burn,
                    IsStackable = true,
                    DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, FireDotPotency, true, false, true),
                    StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                });
            }
        }

        private void BoltAoe(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(Owner, target, DamageType.Magic, LightningAoePotency));
            }
        }

        private void Mark(List<Battler> targets)
        {
            foreach (var target in targets)
            {
                // The boss skips itself, so it is never marked, even though it may be in the list
                // of enemy-side targets.
                if (target == Owner)
                    continue;

                target.ApplyStatusEffect(new StatusEffect("Ritual", "Will be sacrificed", StatusIcons.StatusEffectIcon_ArgerMarkOfSacrifice, 999, false));
            }
        }

        public override void OnScouted()
        {
            base.OnScouted();

            RunEvent(134);
        }

        public override void OnDie()
        {
            base.OnDie();
            // ToArray copies the living enemies before any of them die, so each Die call works on
            // a fixed array.
            var enemies = Battle.ValidEnemies.ToArray();
            for (var i = 0; i < enemies.Length; i++)
            {
                if (enemies[i] == Owner)
                    continue;

                enemies[i].Die();
            }
        }

        public override void BeginTurn()
        {
            base.BeginTurn();
            // _patternIndex holds the index of the next pattern skill, because FindAndUseSkill
            // raises it only after use. So event 1 goes with the first summon, event 126 with the
            // first ritual and event 2 with the second summon.
            if (_patternIndex == FIRST_MARK_INDEX)
                RunEvent(126);
            else if (_patternIndex == FIRST_SUMMON_INDEX)
                RunEvent(1);
            else if (_patternIndex == SECOND_SUMMON_INDEX)
                RunEvent(2);
        }

        public void AddSacrificeStack()
        {
            _sacrificeStacks++;
            // Each call adds one more stackable effect that multiplies power by 1.1.
            Owner.ApplyStatusEffect(new StatusEffect("Abyssal Boon", "PWR is increased", StatusIcons.StatusEffectIcon_AbyssalStrength, 999, false)
            {
                ActualPowerMultiplier = 1.1f,
                IsStackable = true,
                IsBeneficial = true
            });

            // Maps stacks to a form: 1 stays at index 0, 2 to 3 use index 1, 4 to 5 use index 2,
            // and 6 or more use index 3. Example: the fourth call makes stacks 4 and picks index
            // 2.
            var index = 0;
            if(_sacrificeStacks >= 6)
                index = 3;
            else if(_sacrificeStacks >= 4)
                index = 2;
            else if(_sacrificeStacks >= 2)
                index = 1;

            var animation = _animations[index];
            // The swap happens only when the form changes; the old animation is hidden before the
            // new one becomes the idle animation and is shown.
            if(animation != Owner.CurrentAnimation)
            {
                Owner.CurrentAnimation.Visible = false;
                Owner.SetIdleAnimation(animation);
                animation.Visible = true;
            }
        }

        private void Summon(List<Battler> targets)
        {
            // The targets are ignored; the enemies to reveal come from _newSummons, which
            // CreateSummons filled when this skill was chosen.
            _summonsOccurred++;
            _newSummons.ForEach(x =>
            {
                x.Visible = true;
            });

            _newSummons.Clear();
        }

        private void CreateSummons()
        {
            // The group depends on the summon count: the first summon adds Ids 59, 103 and 104,
            // the second adds two of 220, and any later summon adds four of 59.
            if(_summonsOccurred == 0)
            {
                BattleScene.Instance.AddEnemy(59);
                BattleScene.Instance.AddEnemy(103);
                BattleScene.Instance.AddEnemy(104);
            }
            else if(_summonsOccurred == 1)
            {
                BattleScene.Instance.AddEnemy(220);
                BattleScene.Instance.AddEnemy(220);
            }
            else
            {
                BattleScene.Instance.AddEnemy(59);
                BattleScene.Instance.AddEnemy(59);
                BattleScene.Instance.AddEnemy(59);
                BattleScene.Instance.AddEnemy(59);
            }

            // This takes every living enemy whose Id is not 101 from Battle.Enemies, not only the
            // ones just added, and hides them all until Summon runs.
            _newSummons.AddRange(Battle.Enemies.Where(x => !x.IsDead && x.Id != 101));
            _newSummons.ForEach(x =>
            {
                x.Visible = false;
            });
        }

        protected override void FindAndUseSkill()
        {
            // Past the end of the pattern the index keeps growing and every turn uses _boltAoe.
            var skill = _patternIndex >= _pattern.Length ? _boltAoe : _pattern[_patternIndex];
            Battler[] targets;
            // Summon creates its enemies first so they can be passed in as the skill's targets.
            // Ritual targets every living enemy except Id 101.
            if(skill == _summon)
            {
                CreateSummons();
                targets = _newSummons.ToArray();
            }
            else if(skill == _mark)
                targets = Battle.ValidEnemies.Where(x => x.Id != 101).ToArray();
            else
            {
                switch (skill.Scope)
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
            }

            // Only the basic attack passes false as the last argument.
            Owner.UseSkill(Battle, skill, targets, skill != _attack);
            _patternIndex++;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Disposes all four animations, including the owner's idle animation kept at index 0.
            _animations.ForEach(x => x.Dispose());
        }
    }
}
