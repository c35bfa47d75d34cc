/*
 * Runs a boss that cycles through eight crowd-control skills in a fixed order, wrapping back to
 * the first. The skills stun, slow or silence players, or drain their MP into the boss. Each skill
 * is a CustomSkill whose callback applies a status effect or moves MP for every target that
 * FindAndUseSkill hands over, chosen from the skill's scope. When the boss dies it also kills the
 * enemy with Id 274 if one is still on the field.
 */
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class StarWitchAI : BossAI
    {
        private CustomSkill _stun;
        private CustomSkill _aoeStun;
        private CustomSkill _aoeSlow;
        private CustomSkill _silence;
        private CustomSkill _aoeManaDrain;
        /// <summary>
        /// Next entry of _pattern to use. It runs from 0 to 7 and then starts over.
        /// </summary>
        private int _patternIndex;
        private CustomSkill[] _pattern;

        public StarWitchAI(EnemyBattler owner) : base(owner)
        {
            _stun = new CustomSkill(owner, "Time Bubble", false, 638, 15, SkillScope.SingleEnemy, DamageType.Magic, Stun);
            _silence = new CustomSkill(owner, "Moonlight", false, 639, 15, SkillScope.SingleEnemy, DamageType.Magic, Silence);
            _aoeManaDrain = new CustomSkill(owner, "Starlight", false, 640, 15, SkillScope.AllEnemies, DamageType.Magic, AoeManaDrain);
            _aoeSlow = new CustomSkill(owner, "Time Manipulation", false, 641, 15, SkillScope.AllEnemies, DamageType.Magic, AoeSlow);
            _aoeStun = new CustomSkill(owner, "Freeze Time", false, 642, 15, SkillScope.AllEnemies, DamageType.Magic, AoeStun);

            // Order of the eight-skill loop. Slows, single stuns and AoE stuns each appear twice,
            // while Starlight and Moonlight each appear once per cycle.
            _pattern = new CustomSkill[]
            {
                _aoeSlow,
                _stun,
                _aoeManaDrain,
                _aoeStun,
                _aoeSlow,
                _stun,
                _silence,
                _aoeStun
            };
        }

        private void Stun(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var target in targets)
            {
                const bool showNotification = true;
                // One-turn stun that blocks acting and expires at end of turn. AoeStun applies the
                // same effect; only the skill scope differs.
                target.ApplyStatusEffect(new StatusEffect("Stun", "Cannot act", StatusIcons.StatusEffectIcon_Stun, 1, false)
                {
                    CannotAct = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, showNotification);
            }
        }

        private void Silence(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var target in targets)
            {
                const bool showNotification = true;
                // Blocks skill use for 2 turns and expires at end of turn.
                target.ApplyStatusEffect(new StatusEffect("Silence", "Cannot use skills", StatusIcons.StatusEffectIcon_Silence, 2, false)
                {
                    CannotUseSkills = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, showNotification);
            }
        }

        private void AoeManaDrain(System.Collections.Generic.List<Battler> targets)
        {
            var mp = 0;
            foreach (var target in targets)
            {
                // Each target's MP is converted to int and added before that target is zeroed.
                // With 30 and 45 MP, the boss regains 75 in the single RestoreMp call after the
                // loop.
                mp += (int)target.BattlerStats.Mp;
                target.BattlerStats.Mp = 0;
            }

            Owner.RestoreMp(mp);
        }

        private void AoeSlow(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var target in targets)
            {
                const bool showNotification = true;
                // Multiplies speed by 0.2 for 3 turns and expires at end of turn.
                target.ApplyStatusEffect(new StatusEffect("Slow", "Speed is reduced", StatusIcons.StatusEffectIcon_DorenSlow, 3, false)
                {
                    ActualSpeedMultiplier = 0.2f,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, showNotification);
            }
        }

        private void AoeStun(System.Collections.Generic.List<Battler> targets)
        {
            foreach (var target in targets)
            {
                const bool showNotification = true;
                target.ApplyStatusEffect(new StatusEffect("Stun", "Cannot act", StatusIcons.StatusEffectIcon_Stun, 1, false)
                {
                    CannotAct = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, showNotification);
            }
        }

        public override void OnDie()
        {
            base.OnDie();

            // Searches valid enemies by Id after base.OnDie. If none has Id 274, the
            // null-conditional skips the Die call.
            var clone = Battle.ValidEnemies.FirstOrDefault(x => x.Id == 274);
            clone?.Die();
        }

        protected override void FindAndUseSkill()
        {
            var skill = _pattern[_patternIndex];
            // SingleEnemy uses GetSingleTarget, AllEnemies takes every valid player, AllAllies
            // takes every valid enemy, and anything else targets the boss itself.
            var targets = skill.Scope switch
            {
                SkillScope.SingleEnemy => new Battler[] { GetSingleTarget() },
                SkillScope.AllEnemies => Battle.ValidPlayers.ToArray(),
                SkillScope.AllAllies => Battle.ValidEnemies.ToArray(),
                SkillScope.Self or _ => new Battler[] { Owner },
            };
            var showNotification = skill != Owner.AttackSkill;

            Owner.UseSkill(Battle, skill, targets, showNotification);

            _patternIndex++;
            if (_patternIndex >= _pattern.Length)
            {
                // Wraps to 0, so the full eight-skill loop repeats, including the opening Time
                // Manipulation.
                _patternIndex = 0;
            }
        }
    }
}
