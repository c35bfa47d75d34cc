using System.IO;
using Xunit;

namespace Game.Tests
{
    public class BattleJobTests
    {
        [Fact]
        public void ThePartyUsesEachCharactersSkillsDrinksPotionsAndTheUltimateOnlyOnceTheBarIsFull()
        {
            var screens = HostRun.PlayWithData(HostRun.ExamplePath("party"), Directory.CreateTempSubdirectory().FullName,
                HostRun.Example("battle-skills.txt")).Split("--- frame ");

            // round 1: with the ultimate bar empty, Last Stand is refused and the skill list stays (no target to choose)
            Assert.Contains("BattleScene ---\nLast Stand\nAdrian\n", screens[1]);
            Assert.DoesNotContain("Adrian Omani", screens[1]);
            Assert.Contains("BattleScene ---\nMark\nMarked\n", screens[2]);
            Assert.Contains("Charges the\nultimate bar\n", screens[3]);
            Assert.Contains("BattleScene ---\nChannel\n", screens[7]);
            Assert.Contains("BattleScene ---\nReflect\nReflect\n", screens[8]);
            Assert.Contains("BattleScene ---\nScout\nStats Revealed\n", screens[11]);
            // round 3: two Aether Potions, Channel and two rounds filled the bar
            Assert.Contains("BattleScene ---\nLast Stand\nLast Stand\nTaunted\n", screens[13]);
            Assert.Contains("BattleScene ---\nHaste\nDefense Up\n", screens[14]);
            Assert.Contains("Restores 125 HP\nto one ally.\n", screens[15]);
            Assert.Contains("BattleScene ---\nLife Potion\n125\n", screens[16]);
            Assert.Contains("BattleScene ---\nFire\nBurning\n", screens[17]);
        }

        [Fact]
        public void ThePresetPartyStartsAtThePresetsLevels()
        {
            // Status > More in the first round: Adrian's preset (party) is level 4
            var screens = HostRun.PlayWithData(HostRun.ExamplePath("party"), Directory.CreateTempSubdirectory().FullName,
                "wait 300", "press UpArrow", "wait 5", "press Return", "wait 30", "press I", "wait 30", "screen").Split("--- frame ");

            Assert.Contains("BattleScene ---\nAdrian Omani\nLevel: 4\n", screens[1]);
        }

        [Fact]
        public void TheLightningBombStrikesAndThePoisonBombPoisons()
        {
            // Adrian throws the Lightning Bomb (last but one in Items), Doren the Poison Bomb (last)
            var bomb = "press DownArrow; wait 5; press DownArrow; wait 5; press Return; wait 30; press UpArrow; wait 5; ";
            var steps = "wait 300; " + bomb + "press UpArrow; wait 5; press Return; wait 30; press Return; wait 40; screen; wait 300; "
                + bomb + "press Return; wait 30; press Return; wait 40; screen";
            var screens = HostRun.PlayWithData(HostRun.ExamplePath("party"), Directory.CreateTempSubdirectory().FullName, steps.Split("; "))
                .Split("--- frame ");

            Assert.Contains("BattleScene ---\nLightning Bomb\n75\n", screens[1]);
            Assert.Contains("BattleScene ---\nPoison Bomb\nPoison\n", screens[2]);
        }

        [Fact]
        public void ThePotionAndTheElixirFromTheChestHealLitaInTheFirstBattleAndRegenShowsItsAmount()
        {
            // the chest (14,9) below the start, then left into the wolf and the bat; each round Lita drinks the first item
            var item = "press DownArrow; wait 5; press DownArrow; wait 5; press Return; wait 20; press Return; wait 20; screen; "
                + "press Return; wait 60; screen; ";
            var steps = "press DownArrow; wait 20; press LeftArrow; wait 10; press Return; wait 60; press Return; wait 30; "
                + "press UpArrow; wait 20; hold LeftArrow 40; wait 200; press Return; wait 210; " + item + "wait 400; " + item
                + "wait 300; press UpArrow; wait 10; press Return; wait 30; press I; wait 30; press M; wait 10; screen";
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, [.. HostRun.NewGame, .. steps.Split("; ")])
                .Split("--- frame ");

            // the wolf and the bat hurt Lita before each of her turns; the Elixir (1223) heals all, the Potion (1245) 40 and Regen
            Assert.Contains("Lita LeCotta\n98 / 100\n", screens[1]);
            Assert.Contains("BattleScene ---\nElixir\n100\n", screens[2]);
            Assert.Contains("Lita LeCotta\n98 / 100\n", screens[3]);
            Assert.Contains("BattleScene ---\nPotion\nRegen\n40\n", screens[4]);
            // Status > More > Effects: Regen's text with its number
            Assert.EndsWith("Restores 200 HP over 5 turns\n", screens[5]);
        }

        [Fact]
        public void TheBossOnTheFirstMapChargesItsBiteDiesAndLitaLevelsUp()
        {
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, HostRun.Example("boss.txt")).Split("--- frame ");

            Assert.Contains("SceneMap (map 219, player at 2,7 facing Left) ---\nThe Dire Wolf blocks the way!\n", screens[2]);
            Assert.Contains("Charge Up\n", screens[4]);
            Assert.Contains("BattleScene ---\n4\nBite\n", screens[6]);
            // the Bite hits Lita (99 / 100 after the wolf's first attack), not the wolf
            Assert.Contains("Lita LeCotta\n95 / 100\n", screens[7]);
            Assert.Contains("BattleScene ---\nVICTORY\n", screens[14]);
            Assert.Contains("Experience:\n150\n", screens[14]);
            Assert.Contains("Level 2\nLevel Up!\n", screens[15]);
            Assert.Contains("LevelUpScreen ---\nAllocations Remaining: 10\nLevel: 2\n", screens[16]);
            Assert.Contains("LevelUpScreen ---\nAllocations Remaining: 0\nLevel: 2\n", screens[17]);
            // back on the map the boss is gone: the player walks onto its tile
            Assert.Contains("SceneMap (map 219, player at 1,7 facing Left)", screens[18]);
        }

        [Fact]
        public void TheTwitchMinibossFightsWithItsPatternUntilItDies()
        {
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, HostRun.Example("twitch-miniboss.txt")).Split("--- frame ");

            Assert.Contains("Spawn Miniboss\nDrain Aether\n", screens[3]);
            // Swipe, Bash, Swipe, Swipe, Bash, Bash, then again
            var moves = new[] { "Swipe", "Bash", "Swipe", "Swipe", "Bash", "Bash", "Swipe", "Bash", "Swipe" };
            for (var i = 0; i < moves.Length; i++)
            {
                Assert.Contains("BattleScene ---\n" + moves[i] + "\n", screens[6 + i]);
            }
            Assert.Contains("BattleScene ---\nVICTORY\n", screens[15]);
            Assert.Contains("SceneMap (map 219", screens[16]);
        }

        [Fact]
        public void ViewersVoteForAPotionThatArrivesAndForAnEnemyThatComesForThePlayer()
        {
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, HostRun.Example("twitch-polls.txt")).Split("--- frame ");

            Assert.Contains("Spawn Miniboss\nDrain Aether\n", screens[3]);
            Assert.Contains("Life Potion\nInjury\n", screens[4]);
            Assert.Contains("SceneMap (map 219, player at 18,8 facing Right) ---\nLife Potion\n", screens[5]);
            Assert.Contains("ItemMenu ---", screens[6]);
            Assert.Contains("All Items\nLife Potion\n : \n1\n", screens[6]);
            Assert.Contains("Aether Potion\nSpawn Enemy\n", screens[7]);
            // troop 334: the spawned enemy is the Bat (after the first battle's combat tutorial)
            Assert.Contains("BattleScene ---\nLita\nAttack\n", screens[9]);
            Assert.Contains("BattleScene ---\nBat\n", screens[10]);
        }

        [Fact]
        public void TheOgreOnRiversideBeatsLitaAndAfterTheGameOverScreenTheGameGoesBackToTheLastSave()
        {
            // save at the crystal (6,2), through the transfer (18,3) to Riverside, down into the Ogre (2,12); it strikes once
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, [.. HostRun.NewGame,
                "hold UpArrow 60", "wait 10", "hold LeftArrow 66", "wait 10", "press UpArrow", "wait 10", "press Return", "wait 60",
                "press Return", "wait 60", "hold RightArrow 100", "wait 60", "hold DownArrow 80", "wait 200", "press Return", "wait 150",
                "press Return", "wait 30", "press Return", "wait 270", "screen", "press Return", "wait 300", "screen",
                "press Return", "wait 400", "screen"]).Split("--- frame ");

            Assert.Contains("BattleScene ---\n                   D E F E A T\n", screens[1]);
            Assert.Contains("SceneGameOver ---", screens[2]);
            Assert.Contains("SceneMap (map 219, player at 6,3 facing Up)", screens[3]);
        }
    }
}
