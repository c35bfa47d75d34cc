/*
 * Saves from the party menu in one host run, then loads that save in a second run with the same
 * persistent-data folder. The save file is the only thing carried between the two processes.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class SaveLoadTests
    {
        [Fact]
        public void AGameSavedFromThePartyMenuContinuesWhereItWasInTheNextRun()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            // The example's own dumps are dropped, so the save menu is the only screen in the
            // first run's output. Six Downs in the party menu reach saving.
            var save = HostRun.Example("new-game.txt").Where(l => l != "screen")
                .Concat(new[] { "press Tab", "wait 60" })
                .Concat(Enumerable.Repeat(new[] { "press DownArrow", "wait 5" }, 6).SelectMany(x => x))
                .Concat(new[] { "press Return", "wait 90", "press Return", "wait 120", "press Return", "wait 120", "screen" });
            var saved = HostRun.Play(data, save.ToArray());

            var loaded = HostRun.Play(data, "wait 330", "press Return", "wait 60", "press Return", "wait 120", "screen", "press Return", "wait 300", "screen");

            Assert.Contains("SaveMenu ---\nSave 1\nMeadow\n", saved);
            Assert.Contains("LoadMenu ---\nSave 1\nMeadow\n", loaded);
            // EndsWith makes the loaded map the last dump, with Lita at 18,8, where the example
            // script left her.
            Assert.EndsWith("SceneMap (map 219, player at 18,8 facing Right) ---\n", loaded);
        }
    }
}
