/*
 * Checks the first start through the host. The example new-game script passes the language, title
 * and difficulty screens and reaches the first map. Choosing Japanese makes every settings tab
 * show Japanese text.
 */
using System.IO;
using System.Linq;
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
            // The example ends by walking right three tiles, from 15,8 to 18,8.
            Assert.Contains("SceneMap (map 219, player at 18,8 facing Right)", screens[5]);
        }

        [Fact]
        public void JapaneseChosenOnFirstStartShowsEverySettingsTabInJapanese()
        {
            // Five rounds each dump the current settings tab and then move one tab right.
            var tabs = new[] { "screen", "press RightArrow", "wait 30" };
            var output = HostRun.Play(Directory.CreateTempSubdirectory().FullName,
                new[] { "wait 330", "press RightArrow", "wait 5", "press Return", "wait 1000", "press DownArrow", "wait 5", "press DownArrow", "wait 5", "press Return", "wait 60" }
                    .Concat(Enumerable.Repeat(tabs, 5).SelectMany(x => x)).ToArray());

            Assert.Contains("一般\n言語:\n日本語\nチュートリアル表示:", output);
            Assert.Contains("オーディオ\n全体音量:", output);
            // Every output line other than frame headers that holds an ASCII letter counts as
            // English. The only lines allowed are the listed key names, the Twitch label and the
            // version string.
            var english = output.Split('\n').Where(l => !l.StartsWith("--- frame") && l.Any(char.IsAsciiLetter)).Distinct();
            Assert.Empty(english.Except(new[] { "Esc", "I", "Tab", "M", "Q", "E", "Twitch:", "v1.01" }));
        }
    }
}
