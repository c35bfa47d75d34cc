/*
 * Drives several demons that share this AI. Each picks a fixed skill rotation from its owner's Id:
 * 255 to 259 get their own, and any other Id gets the sixth. Each turn FindAndUseSkill takes the
 * next rotation entry and turns null into the basic attack. Once five edible demons (Id 921) are
 * present, it turns summons into Feast, and it aims Feast at a random edible demon before any
 * player. When a main demon dies, the survivors gain a damage buff outside story mode, and the
 * last one's death kills every edible demon.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using UnityEngine;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class RirimisuAI : BossAI
    {
        /// <summary>
        /// Enemy Id of the summoned add. Feast kills these outright, and OnDie leaves them out of
        /// the main-demon count.
        /// </summary>
        const int EDIBLE_DEMON_ID = 921;
        const int ChompPotency = 8;
        const int PuncturePotency = 5;
        const int PunctureDotPotency = 4;
        const int EarthAoePotency = 5;
        const int SwipeAoePotency = 3;
        const int NibblePotency = 2;
        const int NibbleDotPotency = 2;
        const int FeastPotency = 15;
        
        readonly CustomSkill[] _pattern1;
        readonly CustomSkill[] _pattern2;
        readonly CustomSkill[] _pattern3;
        readonly CustomSkill[] _pattern4;
        readonly CustomSkill[] _pattern5;
        readonly CustomSkill[] _pattern6;

        /// <summary>
        /// Each AI instance keeps its own position, which wraps to 0 after the last entry of the
        /// owner's rotation.
        /// </summary>
        int _patternIndex;
        
        readonly CustomSkill _chomp;
        readonly CustomSkill _puncture;
        readonly CustomSkill _summonTwoAdds;
        readonly CustomSkill _summonOneAdd;
        readonly CustomSkill _earth;
        readonly CustomSkill _swipe;
        readonly CustomSkill _nibble;
        readonly CustomSkill _slow;
        readonly CustomSkill _enrage;
        readonly CustomSkill _feast;

        /// <summary>
        /// Worked out from Owner.Id on every access. For example, Id 257 gets the summon rotation,
        /// and Id 260 falls through to _pattern6.
        /// </summary>
        CustomSkill[] _pattern
        {
            get
            {
                return Owner.Id == 255 ? _pattern1 :
                    Owner.Id == 256 ? _pattern2 :
                    Owner.Id == 257 ? _pattern3 :
                    Owner.Id == 258 ? _pattern4 :
                    Owner.Id == 259 ? _pattern5 :
                    _pattern6;
            }
        }

        public RirimisuAI(EnemyBattler owner) : base(owner)
        {
            _chomp = new CustomSkill(
                Owner,
                "Chomp",
                false,
                141,
                4,
                SkillScope.SingleEnemy,
                DamageType.Physical,
                Chomp,
                true
            );
            
            _puncture = new CustomSkill(
                Owner,
                "Puncture",
                false,
                258,
                3,
                SkillScope.SingleEnemy,
                DamageType.Physical,
                Puncture,
                true
            );

            _summonTwoAdds = new CustomSkill(
                Owner,
                "Summon",
                true,
                632,
                1,
                SkillScope.Self,
                DamageType.Physical,
                SummonTwoAdds,
                true
            );
            
            _summonOneAdd = new CustomSkill(
                Owner,
                "Summon",
                true,
                632,
                1,
                SkillScope.Self,
                DamageType.Physical,
                SummonOneAdd,
                true
            );

            _earth = new CustomSkill(
                Owner,
                "Tremor",
                true,
                125,
                13,
                SkillScope.AllEnemies,
                DamageType.Physical,
                AoeEarth,
                true
            );

            _swipe = new CustomSkill(
                Owner,
                "Swipe",
                false,
                119,
                3,
                SkillScope.AllEnemies,
                DamageType.Physical,
                Swipe,
                true
            );

            _nibble = new CustomSkill(
                Owner,
                "Nibble",
                false,
                631,
                5,
                SkillScope.SingleEnemy,
                DamageType.Physical,
                Nibble,
                true
            );

            _slow = new CustomSkill(
                Owner,
                "Ensnare",
                true,
                614,
                FeastPotency,
                SkillScope.AllEnemies,
                DamageType.Physical,
                Slow,
                true
            );

            _feast = new CustomSkill(
                Owner,
                "Feast",
                false,
                151,
                5,
                SkillScope.SingleEnemy,
                DamageType.Physical,
                Feast,
                true
            );

            // A null entry means a basic-attack turn. _pattern1 cycles Chomp, Puncture, Feast, and
            // _pattern2 cycles Tremor, Feast, attack.
            _pattern1 = new[] { _chomp, _puncture, _feast };
            _pattern2 = new[] { _earth, _feast, null };
            // All summons: two adds, two adds, then one add. The cap in FindAndUseSkill can turn
            // any of these into Feast.
            _pattern3 = new[] { _summonTwoAdds, _summonTwoAdds, _summonOneAdd };
            // After the opening Swipe, 21 entries repeat attack, Swipe, Feast six times and end
            // with attack, Swipe. The wrap then gives two Swipes in a row.
            _pattern4 = new [] { _swipe, null, _swipe, _feast, null, _swipe, _feast, null, _swipe, _feast, null, _swipe, _feast, null, _swipe, _feast, null, _swipe, _feast, null, _swipe};
            _pattern5 = new [] { _nibble, _nibble, _feast};
            // Attack, Feast, attack, attack, Feast, Ensnare.
            _pattern6 = new [] { null, _feast, null, null, _feast, _slow};
        }

        public override void OnScouted()
        {
            base.OnScouted();

            // Only the demon with Id 255 runs event 18 when scouted.
            if (Owner.Id != 255)
            {
                return;
            }

            RunEvent(18);
        }

        public override void OnDie()
        {
            base.OnDie();

            // Every valid enemy except edible demons. The owner is skipped by comparison below
            // rather than filtered out here.
            var enemies = Battle.ValidEnemies.Where(x => x.Id != EDIBLE_DEMON_ID).ToList();

            // Outside story mode, each surviving main demon gets a Damage Up status of 1.2x
            // physical and magical damage.
            if (!StoryModeActive)
            {
                foreach (var enemy in enemies)
                {
                    if (enemy == Owner)
                    {
                        continue;
                    }
                    enemy.ApplyStatusEffect(new StatusEffect("Damage Up", "Damage is increased",
                        StatusIcons.StatusEffectIcon_MimicAttackUp, 999, false)
                    {
                        ActualPhysicalDamageMultiplier = 1.2f,
                        ActualMagicalDamageMultiplier = 1.2f,
                        IsBeneficial = true
                    }, true);
                }
            }
            

            // Zero other main demons means this was the last one. The ToList snapshot keeps the
            // loop from enumerating ValidEnemies while Die runs.
            if (enemies.Count(x => x != Owner) == 0)
            {
                // None of the main demons are left, so kill the edible demons too
                foreach (var bossAdd in Battle.ValidEnemies.Where(x => x.Id == EDIBLE_DEMON_ID).ToList())
                {
                    bossAdd.Die();
                }
            }
        }
        
        void SummonTwoAdds(List<Battler> targets)
        {
            // The targets list is ignored. The add is recorded as scouted and then spawned twice.
            MainData.PlayerData.AddScoutedEnemy(EDIBLE_DEMON_ID);
            Battle.AddEnemy(EDIBLE_DEMON_ID);
            Battle.AddEnemy(EDIBLE_DEMON_ID);
        }
        
        void SummonOneAdd(List<Battler> targets)
        {
            MainData.PlayerData.AddScoutedEnemy(EDIBLE_DEMON_ID);
            Battle.AddEnemy(EDIBLE_DEMON_ID);
        }

        /// <summary>
        /// Feast uses only the first target. An edible demon dies outright whatever its HP, while
        /// anything else takes physical damage at potency 15.
        /// </summary>
        void Feast(List<Battler> targets)
        {
            if (targets.Count == 0)
            {
                return;
            }

            Battler target = targets[0];

            if (target.Id == EDIBLE_DEMON_ID)
            {
                target.Die();
                return;
            }
            
            target.Damage(DamageCalculator.CalculateDamage(
                Owner, target, DamageType.Physical, FeastPotency, true), false, false);
        }

        void Swipe(List<Battler> targets)
        {
            foreach (Battler target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(
                    Owner, target, DamageType.Physical, SwipeAoePotency, true), false, false);
            }
        }
        
        void AoeEarth(List<Battler> targets)
        {
            foreach (Battler target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(
                    Owner, target, DamageType.Physical, EarthAoePotency, true), false, false);
            }
        }
        
        void Chomp(List<Battler> targets)
        {
            foreach (Battler target in targets)
            {
                target.Damage(DamageCalculator.CalculateDamage(
                    Owner, target, DamageType.Physical, ChompPotency, true), false, false);
            }
        }
        
        /// <summary>
        /// Each target gets a Slow status at 0.2x speed that expires at end of turn.
        /// </summary>
        void Slow(List<Battler> targets)
        {
            foreach (Battler target in targets)
            {
                target.ApplyStatusEffect(new StatusEffect("Slow", "Speed is reduced",
                    StatusIcons.StatusEffectIcon_HolyLandEarthSpriteSlow, 2, false, null)
                {
                    ActualSpeedMultiplier = 0.2f,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, true);
            }
        }

        void Puncture(List<Battler> targets)
        {
            foreach (Battler target in targets)
            {
                int normalDamage = DamageCalculator.CalculateDamage(
                    Owner, target, DamageType.Physical, PuncturePotency, true);

                target.Damage(normalDamage, false, false);

                // As with Nibble, the bleed is added only when the hit dealt more than 0 and did
                // not kill. Its per-turn damage is computed once, at the moment it is applied.
                if (!target.IsDead && normalDamage > 0)
                {
                    target.ApplyStatusEffect(new StatusEffect("Bleeding", "Deals damage each turn",
                        StatusIcons.StatusEffectIcon_KoboldBleedDot, 3, false, null)
                    {
                        DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical,
                        PunctureDotPotency, true, true, true),
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    }, true);
                }
            }
        }

        void Nibble(List<Battler> targets)
        {
            foreach (Battler target in targets)
            {
                int normalDamage = DamageCalculator.CalculateDamage(
                    Owner, target, DamageType.Physical, NibblePotency, true);

                target.Damage(normalDamage, false, false);

                if (!target.IsDead && normalDamage > 0)
                {
                    target.ApplyStatusEffect(new StatusEffect("Bleeding", "Deals damage each turn",
                        StatusIcons.StatusEffectIcon_KoboldBleedDot, 1, false)
                    {
                        DamagePerTurn = DamageCalculator.CalculateDamage(Owner, target, DamageType.Physical,
                            NibbleDotPotency, true, true, true),
                        StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                    }, true);
                }
            }
        }
        
        /// <summary>
        /// Unity's integer Random.Range excludes the upper bound, so three edible demons give index
        /// 0, 1 or 2. A single player is targeted only when no edible demon is present.
        /// </summary>
        Battler GetFeastTarget()
        {
            var edibleDemons = Battle.ValidEnemies.Where(x => x.Id == EDIBLE_DEMON_ID).ToList();

            if (edibleDemons.Count > 0)
            {
                return edibleDemons[Random.Range(0, edibleDemons.Count)];
            }

            return GetSingleTarget();
        }

        protected override void FindAndUseSkill()
        {
            // Typed as BattleSkill so it can hold either a rotation entry or Owner.AttackSkill.
            BattleSkill skill = _pattern[_patternIndex];
            
            if (skill == null)
            {
                skill = Owner.AttackSkill;
            }

            // This caps summoning at the moment of the check. For example, with 4 edible demons a
            // two-add summon still goes ahead and brings them to 6, and with 5 or more the summon
            // becomes Feast.
            if (skill == _summonOneAdd || skill == _summonTwoAdds)
            {
                if (Battle.ValidEnemies.Count(x => x.Id == EDIBLE_DEMON_ID) >= 5)
                {
                    skill = _feast;
                }
            }

            Battler[] targets;

            if (skill == _feast)
            {
                // Prioritize whacking baby edible demons
                targets = new[] { GetFeastTarget() };
            }
            else
            {
                switch (skill.Scope)
                {
                    case SkillScope.AllEnemies:
                        targets = Battle.ValidPlayers.ToArray();
                        break;
                    case SkillScope.SingleEnemy:
                        targets = new[] { GetSingleTarget() };
                        break;
                    // Self covers the summons. Any scope not listed falls to the default and hits
                    // all valid players.
                    case SkillScope.Self:
                        targets = new[] { Owner };
                        break;
                    default:
                        targets = Battle.ValidPlayers.ToArray();
                        break;
                }
            }

            // The last argument is false only when the rotation entry was null and the basic
            // attack is used.
            Owner.UseSkill(Battle, skill, targets, skill != Owner.AttackSkill);

            // The index advances even when a summon was swapped for Feast. For example, _pattern5
            // runs Nibble, Nibble, Feast, then starts again at Nibble.
            _patternIndex++;

            if (_patternIndex >= _pattern.Length)
            {
                _patternIndex = 0;
            }
        }
    }
}
