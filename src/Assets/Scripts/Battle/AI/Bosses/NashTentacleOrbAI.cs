/*
 * Runs a boss that binds two named players with up to three tentacle enemies each and drains HP
 * through them. Turns alternate: a regular call siphons from each player in proportion to their
 * live tentacles, sets _useAttachNext and queues a bonus turn, and the next call uses Attach to
 * add one more tentacle. BeginTurn resolves the two players by name, forgets dead tentacles and
 * ticks debuffs on live ones. Siphoned HP heals the enemy with Id 188, and tentacles are killed
 * when their player dies or when this owner dies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Enemies;
using Assets.Scripts.Models;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class NashTentacleOrbAI : BossAI
    {
        /// <summary>
        /// Passed as the last argument to CalculateDamage in Siphon; the result is then multiplied
        /// by the number of live tentacles on each player.
        /// </summary>
        private const int SiphonDamagePerTentacle = 20;

        private int _phaseNumber;
        private List<Battler> _adds;

        /// <summary>
        /// Flips on each FindAndUseSkill call: false means siphon and queue a bonus turn, true
        /// means attach.
        /// </summary>
        private bool _useAttachNext;

        private CustomSkill _summonSkill;
        private CustomSkill _siphonSkill;
        /// <summary>
        /// Tentacle slots per player; null marks a free slot, and BeginTurn nulls any slot whose
        /// tentacle has died.
        /// </summary>
        private Battler _litaTentacle1;
        private Battler _litaTentacle2;
        private Battler _litaTentacle3;
        private Battler _seriTentacle1;
        private Battler _seriTentacle2;
        private Battler _seriTentacle3;

        /// <summary>
        /// Makes event 9 run only on the first SpawnTentacle call.
        /// </summary>
        private bool _firstSummon = true;
        private PlayerBattler _lita;
        private PlayerBattler _seri;

        public NashTentacleOrbAI(EnemyBattler owner)
            : base(owner)
        {
            _summonSkill = new CustomSkill(Owner, "Attach", true, (int) SkillAnimationName.Summon, 5, SkillScope.SingleEnemy, DamageType.Magic, SpawnTentacle, true, executeAfterAnimation: true);
            _siphonSkill = new CustomSkill(Owner, "Siphon", false, (int) SkillAnimationName.Siphon, 23, SkillScope.SingleEnemy, DamageType.Magic, Siphon, true, executeAfterAnimation: true);
        }

        public override void BeginTurn()
        {
            base.BeginTurn();

            // The players are resolved once, by a culture-aware lowercase name prefix; First
            // throws if no player name starts with that prefix.
            if (_lita == null)
            {
                _lita = Battle.Players.First(a => a.Name.ToLower(PlayerSettings.CultureInfo).StartsWith("lita"));
                _seri = Battle.Players.First(a => a.Name.ToLower(PlayerSettings.CultureInfo).StartsWith("seri"));
            }

            // Dropping dead tentacles lets SpawnTentacle and the Attach check treat the slot as
            // free; live ones only tick debuffs here instead of taking a full turn start.
            if (_litaTentacle1 != null && _litaTentacle1.IsDead) 
                _litaTentacle1 = null;
            else if (_litaTentacle1 != null)
                _litaTentacle1.BeginTurnButOnlyTickDebuffs();

            if (_litaTentacle2 != null && _litaTentacle2.IsDead)
                _litaTentacle2 = null;
            else if (_litaTentacle2 != null)
                _litaTentacle2.BeginTurnButOnlyTickDebuffs();

            if (_litaTentacle3 != null && _litaTentacle3.IsDead)
                _litaTentacle3 = null;
            else if (_litaTentacle3 != null)
                _litaTentacle3.BeginTurnButOnlyTickDebuffs();

            if (_seriTentacle1 != null && _seriTentacle1.IsDead)
                _seriTentacle1 = null;
            else if (_seriTentacle1 != null)
                _seriTentacle1.BeginTurnButOnlyTickDebuffs();

            if (_seriTentacle2 != null && _seriTentacle2.IsDead)
                _seriTentacle2 = null;
            else if (_seriTentacle2 != null)
                _seriTentacle2.BeginTurnButOnlyTickDebuffs();

            if (_seriTentacle3 != null && _seriTentacle3.IsDead)
                _seriTentacle3 = null;
            else if (_seriTentacle3 != null)
                _seriTentacle3.BeginTurnButOnlyTickDebuffs();
        }

        /// <summary>
        /// Adds at most one tentacle per call, filling Seri's slots 3, 2, 1 and then Lita's 1, 2, 3
        /// and skipping a player who is dead; if no slot qualifies nothing is added, but the
        /// first-call event still runs.
        /// </summary>
        private void SpawnTentacle(List<Battler> targets)
        {
            var tentacleInfo = Database.Enemies.FirstOrDefault(e => e.Id == 234);

            // Every tentacle gets the same X and Y offset from the owner's sprite; only Z differs
            // by slot, from posZ to posZ + 5, which sets how the bindings overlap.
            int posX = Owner.X + Owner.SpriteWidth / 2 - 18;
            int posY = Owner.Y - Owner.SpriteHeight / 2 + 30;
            int posZ = Owner.Z - 10;

            if (!_seri.IsDead && (_seriTentacle3 == null || _seriTentacle3.IsDead))
            {
                // The texture name is written on the looked-up record before each AddEnemy, so
                // each slot gets its own binding texture.
                tentacleInfo.AnimationTextureName = "SeriBinding3";
                _seriTentacle3 = BattleScene.Instance.AddEnemy(tentacleInfo, true, posX, posY, posZ + 5, true, true);
                _seriTentacle3.Name = "Siphon 1";
                _seriTentacle3.ExcludeTurnNextRound = true;
            }
            else if (!_seri.IsDead && (_seriTentacle2 == null || _seriTentacle2.IsDead))
            {
                tentacleInfo.AnimationTextureName = "SeriBinding2";
                _seriTentacle2 = BattleScene.Instance.AddEnemy(tentacleInfo, true, posX, posY, posZ + 4, true, true);
                _seriTentacle2.Name = "Siphon 2";
                _seriTentacle2.ExcludeTurnNextRound = true;
            }
            else if (!_seri.IsDead && (_seriTentacle1 == null || _seriTentacle1.IsDead))
            {
                tentacleInfo.AnimationTextureName = "SeriBinding1";
                _seriTentacle1 = BattleScene.Instance.AddEnemy(tentacleInfo, true, posX, posY, posZ + 3, true, true);
                _seriTentacle1.Name = "Siphon 3";
                _seriTentacle1.ExcludeTurnNextRound = true;
            }
            else if (!_lita.IsDead && (_litaTentacle1 == null || _litaTentacle1.IsDead))
            {
                tentacleInfo.AnimationTextureName = "LitaBinding1";
                _litaTentacle1 = BattleScene.Instance.AddEnemy(tentacleInfo, true, posX, posY, posZ, true, true);
                _litaTentacle1.Name = "Siphon 4";
                _litaTentacle1.ExcludeTurnNextRound = true;
            }
            else if (!_lita.IsDead && (_litaTentacle2 == null || _litaTentacle2.IsDead))
            {
                tentacleInfo.AnimationTextureName = "LitaBinding2";
                _litaTentacle2 = BattleScene.Instance.AddEnemy(tentacleInfo, true, posX, posY, posZ + 1, true, true);
                _litaTentacle2.Name = "Siphon 5";
            }
            else if (!_lita.IsDead && (_litaTentacle3 == null || _litaTentacle3.IsDead))
            {
                tentacleInfo.AnimationTextureName = "LitaBinding3";
                _litaTentacle3 = BattleScene.Instance.AddEnemy(tentacleInfo, true, posX, posY, posZ + 2, true, true);
                _litaTentacle3.Name = "Siphon 6";
                _litaTentacle3.ExcludeTurnNextRound = true;
            }

            if (_firstSummon)
            {
                _firstSummon = false;
                RunEvent(9);
            }
        }

        /// <summary>
        /// For each living player the damage is the CalculateDamage result times that player's live
        /// tentacles, capped at their current HP; e.g. a result of 15 with 2 tentacles against 25
        /// HP deals 25, not 30. A player with no live tentacles takes 0 and Damage is not called.
        /// </summary>
        private void Siphon(List<Battler> targets)
        {
            bool spUsed;
            bool magicCrit;
            bool magicMiss;
            int healingAmount = 0;

            if (!_lita.IsDead)
            {
                var tentaclesAttached = (_litaTentacle1 != null && !_litaTentacle1.IsDead ? 1 : 0) + (_litaTentacle2 != null && !_litaTentacle2.IsDead ? 1 : 0) + (_litaTentacle3 != null && !_litaTentacle3.IsDead ? 1 : 0);
                var siphonDamage = Math.Min(_lita.BattlerStats.Hp, tentaclesAttached * DamageCalculator.CalculateDamage(Owner, _lita, DamageType.Magic, 1, out spUsed, out magicCrit, out magicMiss, false, true, true, true, false, false, SiphonDamagePerTentacle));
                // The capped amount, not the raw product, is what counts toward the heal.
                healingAmount += siphonDamage;
            
                if (siphonDamage > 0)
                {
                    _lita.Damage(siphonDamage);
                }
            }

            if (!_seri.IsDead)
            {
                var tentaclesAttached = (_seriTentacle1 != null && !_seriTentacle1.IsDead ? 1 : 0) + (_seriTentacle2 != null && !_seriTentacle2.IsDead ? 1 : 0) + (_seriTentacle3 != null && !_seriTentacle3.IsDead ? 1 : 0);
                var siphonDamage = Math.Min(_seri.BattlerStats.Hp, tentaclesAttached * DamageCalculator.CalculateDamage(Owner, _seri, DamageType.Magic, 1, out spUsed, out magicCrit, out magicMiss, false, true, true, true, false, false, SiphonDamagePerTentacle));
                healingAmount += siphonDamage;
            
                if (siphonDamage > 0)
                {
                    _seri.Damage(siphonDamage);
                }
            }

            // All siphoned HP heals the first enemy with Id 188, if one exists; the out values
            // from CalculateDamage are not used.
            var octo = Battle.Enemies.FirstOrDefault(x => x.Id == 188);

            if (octo != null)
            {
                octo.Heal(healingAmount);
            }
        }

        protected override void FindAndUseSkill()
        {
            // Players are found here by base class, not through _lita and _seri; a dead archer
            // loses the Lita tentacles and a dead mage the Seri tentacles, which frees those
            // slots.
            var archer = Battle.Players.FirstOrDefault(x => x.Actor.BaseClass == CharacterBaseClass.Archer);
            var mage = Battle.Players.FirstOrDefault(x => x.Actor.BaseClass == CharacterBaseClass.Mage);

            if (archer != null && archer.IsDead)
            {
                if (_litaTentacle1 != null && !_litaTentacle1.IsDead)
                {
                    _litaTentacle1.Die();
                    _litaTentacle1 = null;
                }
                if (_litaTentacle2 != null && !_litaTentacle2.IsDead)
                {
                    _litaTentacle2.Die();
                    _litaTentacle2 = null;
                }
                if (_litaTentacle3 != null && !_litaTentacle3.IsDead)
                {
                    _litaTentacle3.Die();
                    _litaTentacle3 = null;
                }
            }

            if (mage != null && mage.IsDead)
            {
                if (_seriTentacle1 != null && !_seriTentacle1.IsDead)
                {
                    _seriTentacle1.Die();
                    _seriTentacle1 = null;
                }
                if (_seriTentacle2 != null && !_seriTentacle2.IsDead)
                {
                    _seriTentacle2.Die();
                    _seriTentacle2 = null;
                }
                if (_seriTentacle3 != null && !_seriTentacle3.IsDead)
                {
                    _seriTentacle3.Die();
                    _seriTentacle3 = null;
                }
            }

            // Attach turn: nothing is used when all six slots hold live tentacles.
            if (_useAttachNext)
            {
                _useAttachNext = false;

                if (_litaTentacle1 != null && !_litaTentacle1.IsDead &&
                    _litaTentacle2 != null && !_litaTentacle2.IsDead &&
                    _litaTentacle3 != null && !_litaTentacle3.IsDead &&
                    _seriTentacle1 != null && !_seriTentacle1.IsDead &&
                    _seriTentacle2 != null && !_seriTentacle2.IsDead &&
                    _seriTentacle3 != null && !_seriTentacle3.IsDead)
                    return;

                // No targets are passed; SpawnTentacle picks the slot itself.
                Owner.UseSkill(Battle, _summonSkill);
            }
            else
            {
                // Siphon turn: the flag is set and a bonus turn queued before acting, so the next
                // FindAndUseSkill call takes the Attach branch.
                _useAttachNext = true;

                Owner.QueueBonusTurn();

                // Siphon runs if any slot is non-null; a slot may still hold a tentacle that died
                // since BeginTurn, but Siphon counts only live ones.
                if (_litaTentacle1 != null || _litaTentacle2 != null || _litaTentacle3 != null || _seriTentacle1 != null || _seriTentacle2 != null || _seriTentacle3 != null)
                    Owner.UseSkill(Battle, _siphonSkill);
            }
        }

        public override void OnDie()
        {
            base.OnDie();

            // Every live tentacle dies with its owner; the slot references are left as they are.
            if (_litaTentacle1 != null && !_litaTentacle1.IsDead)
                _litaTentacle1.Die();

            if (_litaTentacle2 != null && !_litaTentacle2.IsDead)
                _litaTentacle2.Die();

            if (_litaTentacle3 != null && !_litaTentacle3.IsDead)
                _litaTentacle3.Die();

            if (_seriTentacle1 != null && !_seriTentacle1.IsDead)
                _seriTentacle1.Die();

            if (_seriTentacle2 != null && !_seriTentacle2.IsDead)
                _seriTentacle2.Die();

            if (_seriTentacle3 != null && !_seriTentacle3.IsDead)
                _seriTentacle3.Die();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
