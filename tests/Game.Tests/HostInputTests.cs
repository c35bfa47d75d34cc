/*
 * Drives the host with two key scripts. One walks from the new-game start to a mining node and
 * then to the workbench. The other plays the whole start on a connected Xbox-style pad. Each
 * splits the output on frame headers and checks the dumped screens.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class HostInputTests
    {
        [Fact]
        public void PickingAnAnimatedGatheringNodePlaysTheMiningAnimationWhoseEventsGiveTheItemThatARecipeCounts()
        {
            // the Iron Ore vein at 12,2 of the first map is a mining node: its item comes from the animation's events;
            // then the Workbench at 8,11: the ore counts for Lita's Long Bow
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, [.. HostRun.NewGame, "hold UpArrow 60", "wait 10", "hold LeftArrow 22",
                "wait 10", "press UpArrow", "wait 10", "press Return", "wait 120", "screen", "press Return", "wait 30", "hold RightArrow 24", "wait 10",
                "hold DownArrow 72", "wait 10", "hold LeftArrow 56", "wait 10", "press UpArrow", "wait 10", "press Return", "wait 60", "press RightArrow", "wait 10", "screen"]).Split("--- frame ");

            Assert.Contains("SceneMap (map 219, player at 12,3 facing Up) ---\nIron Ore\n2\n", screens[1]);
            Assert.Contains("CraftingMenu ---", screens[2]);
            Assert.Contains("Long Bow\n", screens[2]);
            // The line reads as 2 ore held against the recipe's 1 needed, and the 2 matches the
            // count shown right after mining.
            Assert.Contains("Iron Ore\n2\n/1\n", screens[2]);
        }

        [Fact]
        public void AConnectedGamepadConfirmsTheTitleAndDifficultyAndMovesThePlayer()
        {
            // These are HostRun.NewGame's steps with X as confirm and a screen dump added. That
            // puts the player at 15,8, and 30 frames of Right move her three tiles, to 18,8.
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, "pad Xbox", "wait 330", "padpress X", "wait 1000", "padpress Down", "wait 5", "padpress Up", "wait 5",
                "padpress X", "wait 400", "screen", "padpress X", "wait 600", "padhold Right 30", "wait 10", "screen").Split("--- frame ");

            Assert.Contains("DifficultySelectionScreen ---\nSelect a difficulty:\n", screens[1]);
            Assert.Contains("SceneMap (map 219, player at 18,8 facing Right)", screens[2]);
        }
    }
}
