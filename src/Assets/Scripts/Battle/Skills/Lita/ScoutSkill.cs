/*
 * Player skill that records targeted enemies in the player's scouted list. For some enemy ids it
 * also records a linked id, tells each enemy's AI that it was scouted, and shows "Stats Revealed"
 * over each target. CanUse looks for at least one valid enemy not yet scouted, and Scope widens
 * from one target to all unscouted enemies once the skill is upgraded. Scouting data lives in
 * MainData.PlayerData, so it is shared beyond the current battle.
 */
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.Battle.Skills.Lita
{
    public class ScoutSkill : BattleSkill
    {
        /// <summary>
        /// Valkyrie specialists get Unaspected damage. Every other class keeps the damage type from
        /// the base skill.
        /// </summary>
        public override DamageType DamageType
        {
            get
            {
                if (Caster.BattlerStats.SpecializationClass == CharacterSpecializationClass.Valkyrie)
                {
                    return DamageType.Unaspected;
                }
                return base.DamageType;
            }
        }

        /// <summary>
        /// Usable while any valid enemy in the battle has an Id missing from ScoutedEnemies. For
        /// example, with scouted ids 9 and 10 and enemies 9 and 25 present, 25 is not found and the
        /// result is true.
        /// </summary>
        public override bool CanUse
        {
            get
            {
                // An empty scouted list returns true at once, even before the enemy list is
                // checked.
                if (MainData.PlayerData.ScoutedEnemies.Length == 0)
                {
                    return true;
                }
                // A nested linear scan: each valid enemy is compared against every scouted id.
                var validEnemies = BattleScene.Instance.ValidEnemies;
                for (int i = 0; i < validEnemies.Count; i++)
                {
                    bool foundScout = false;
                    for (int j = 0; j < MainData.PlayerData.ScoutedEnemies.Length; j++)
                    {
                        if (MainData.PlayerData.ScoutedEnemies[j] == validEnemies[i].Id)
                        {
                            foundScout = true;
                            break;
                        }
                    }
                    if (!foundScout)
                    {
                        return true;
                    }
                }
                // Reached only when every valid enemy has a matching scouted id, or when there are
                // no valid enemies at all.
                return false;
            }
        }

        /// <summary>
        /// Not upgraded, the skill picks a single unscouted enemy. Once upgraded, it covers all
        /// unscouted enemies.
        /// </summary>
        public override SkillScope Scope
        {
            get
            {
                if (!IsUpgraded)
                {
                    return SkillScope.SingleUnscoutedEnemy;
                }
                return SkillScope.AllUnscoutedEnemies;
            }
        }

        public ScoutSkill(Battler owner, CharacterSkill skill)
            : base(owner, skill, 0, 0, 0)
        {
        }

        /// <summary>
        /// Records each target, triggers its AI hook and the tutorial, and only after that shows
        /// the floating text on all targets.
        /// </summary>
        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                Battler battler = Targets[i];
                MainData.PlayerData.AddScoutedEnemy(battler.Id);

                // Auto-reveal duplicate monsters.
                if (battler.Id == 223)
                {
                    // Most links run both ways, so scouting either id records the other. The
                    // branches for 233 and 184 have no matching reverse branch.
                    MainData.PlayerData.AddScoutedEnemy(9);
                }
                else if (battler.Id == 9)
                {
                    MainData.PlayerData.AddScoutedEnemy(223);
                }
                else if (battler.Id == 141)
                {
                    MainData.PlayerData.AddScoutedEnemy(224);
                }
                else if (battler.Id == 224)
                {
                    MainData.PlayerData.AddScoutedEnemy(141);
                }
                else if (battler.Id == 10)
                {
                    MainData.PlayerData.AddScoutedEnemy(222);
                }
                else if (battler.Id == 222)
                {
                    MainData.PlayerData.AddScoutedEnemy(10);
                }
                else if (battler.Id == 228)
                {
                    MainData.PlayerData.AddScoutedEnemy(25);
                }
                else if (battler.Id == 25)
                {
                    MainData.PlayerData.AddScoutedEnemy(228);
                }
                else if (battler.Id == 233)
                {
                    MainData.PlayerData.AddScoutedEnemy(234);
                }
                else if (battler.Id == 184)
                {
                    MainData.PlayerData.AddScoutedEnemy(4);
                }
                else if (battler.Id == 263)
                {
                    MainData.PlayerData.AddScoutedEnemy(265);
                }
                else if (battler.Id == 265)
                {
                    MainData.PlayerData.AddScoutedEnemy(263);
                }
                else if (battler.Id == 260)
                {
                    MainData.PlayerData.AddScoutedEnemy(269);
                }
                else if (battler.Id == 269)
                {
                    MainData.PlayerData.AddScoutedEnemy(260);
                }
                else if (battler.Id == 299)
                {
                    MainData.PlayerData.AddScoutedEnemy(1002);
                }
                else if (battler.Id == 1002)
                {
                    MainData.PlayerData.AddScoutedEnemy(299);
                }

                // Only EnemyBattler targets have an AI to notify. Other Battler types just get
                // recorded.
                if (Targets[i] is EnemyBattler)
                {
                    (Targets[i] as EnemyBattler).AI.OnScouted();
                }

                // Runs inside the loop, once per target. The null check means the tutorial call is
                // skipped when no GameMap instance exists.
                if (GameMap.Instance != null)
                {
                    GameMap.Instance.ShowTutorial(Tutorials.AI);
                }
            }
            // A second pass, so the text appears only after every target's scouting has been
            // recorded.
            foreach (Battler battler in Targets)
            {
                battler.ShowFloatingText("Stats Revealed", SystemColor.ColorDefault, FloatingTextAnimation.StaticWithFade);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
