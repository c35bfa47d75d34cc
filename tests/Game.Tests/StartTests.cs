using System.IO;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartGoesFromLanguageAndTitleThroughDifficultyToWalkingOnTheFirstMap()
        {
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, HostRun.Example("new-game.txt")).Split("--- frame ");

            Assert.Contains("TitleScreen ---\nPlease select a language.\nEnglish\n", screens[1]);
            Assert.Contains("TitleScreen ---\nNew\nContinue\nSettings\nQuit\n", screens[2]);
            Assert.Contains("DifficultySelectionScreen ---\nSelect a difficulty:\nStory\nNormal\nHard\nExpert\nA balanced challenge.\n", screens[3]);
            Assert.Contains("SceneMap (map 219, player at 15,8 facing Down)", screens[4]);
            Assert.Contains("SceneMap (map 219, player at 18,8 facing Right)", screens[5]);
        }
    }
}
