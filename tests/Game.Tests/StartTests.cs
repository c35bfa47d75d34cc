using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartGoesFromLanguageAndTitleThroughDifficultyToWalkingOnTheFirstMap()
        {
            StandIn.Reset();
            StandIn.PersistentDataPath = Directory.CreateTempSubdirectory().FullName;
            Program.BuildStartScene();
            var screen = new StringWriter();

            Program.Run(File.ReadAllLines(Path.Combine(StandIn.DataPath, "host", "examples", "new-game.txt")), screen);

            var screens = screen.ToString().Split("--- frame ");
            Assert.Contains("TitleScreen ---\nPlease select a language.\nEnglish\n", screens[1]);
            Assert.Contains("TitleScreen ---\nNew\nContinue\nSettings\nQuit\n", screens[2]);
            Assert.Contains("DifficultySelectionScreen ---\nSelect a difficulty:\nStory\nNormal\nHard\nExpert\nA balanced challenge.\n", screens[3]);
            Assert.Contains("SceneMap (map 219, player at 15,8 facing Down)", screens[4]);
            Assert.Contains("SceneMap (map 219, player at 18,8 facing Right)", screens[5]);
        }
    }
}
