/*
 * Plays the battle example script through the host in a fresh persistent-data folder, then checks
 * the dumped screens for the battle's start, Lita's command menu, the victory rewards and the
 * return to the map.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        [Fact]
        public void WalkingIntoAnEnemyStartsABattleThatAttacksWinAndThatReturnsToTheMap()
        {
            // Splitting on the frame header leaves any text before the first dump at index 0, so
            // screens[n] is the n-th dumped screen.
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, HostRun.Example("battle.txt")).Split("--- frame ");

            Assert.Contains("BattleScene ---\nCOMBAT START", screens[2]);
            Assert.Contains("BattleScene ---\nLita\nAttack\nSkills\nItems\nDefend\nEscape\n", screens[3]);
            Assert.Contains("BattleScene ---\nVICTORY\nCoins:\n7\nExperience:\n14\nLoot:\nPotion\n1\n", screens[4]);
            Assert.Contains("SceneMap (map 219, player at 13,8 facing Left)", screens[6]);
        }
    }
}
