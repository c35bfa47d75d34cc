/*
 * Plays the twitch example script through HostRun and checks its frames in order: the channel
 * prompt, the joined channel, the map with both poll options, then the battle.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class TwitchModeTests
    {
        [Fact]
        public void ViewersVoteInAPollAndTheWinningOptionHappensInTheGame()
        {
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, HostRun.Example("twitch.txt")).Split("--- frame ");

            Assert.Contains("Twitch channel:", screens[1]);
            Assert.Contains("Twitch:\narafell\n", screens[2]);
            Assert.Contains("SceneMap (map 219, player at 18,8 facing Right) ---\n#A\n#B\n28\nSpawn Miniboss\nDrain Aether\n", screens[3]);
            // two votes to one for the miniboss, which comes for the player
            Assert.Contains("BattleScene ---\nLita\nAttack\n", screens[5]);
        }
    }
}
