/*
 * Plays events on the first map through the host. Most tests use Play, which adds each test's
 * steps to a shared prefix: a new game, then walking up to the north row. The cursed-stone test
 * builds its own script that walks down instead. Each run uses a fresh persistent-data folder and
 * splits the output on frame headers, so screens[1] is the first dump. The asserts read Lita's
 * position from each SceneMap header, plus the text of the message, choice, menu and save screens.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class MapEventTests
    {
        // A new game on Normal, then up from the start (15,8) until the party's event at (15,2) stops Lita at (15,3).
        private static readonly string[] NewGameToTheNorthRow = [.. HostRun.NewGame, "hold UpArrow 60", "wait 10"];

        private static string[] Play(params string[] script)
        {
            return HostRun.Play(Directory.CreateTempSubdirectory().FullName, NewGameToTheNorthRow.Concat(script).ToArray()).Split("--- frame ");
        }

        [Fact]
        public void ThePartyJoinsAndTheVillagersCommandsGiveCoinsPotionsACommonEventAndItsSecondPage()
        {
            // The first Return triggers the party event. A short Left and Up then face the
            // villager, and his question, thanks, rewards and later line are each dumped. Tab
            // opens the party menu, and one Down with Return opens the item menu.
            var screens = Play(
                "press Return", "wait 60", "press Return", "wait 60", "screen", "press Return", "wait 30",
                "hold LeftArrow 4", "wait 10", "press UpArrow", "wait 10",
                "press Return", "wait 60", "screen", "press Return", "wait 60", "screen", "press Return", "wait 60", "screen",
                "press Return", "wait 60", "press Return", "wait 60", "screen", "press Return", "wait 30",
                "press Tab", "wait 60", "screen", "press DownArrow", "wait 5", "press Return", "wait 60", "screen");

            Assert.Contains("Adrian, Doren and Seri joined the party.", screens[1]);
            // The short Left hold moves Lita one tile from 15,3, so she talks to the villager from
            // 14,3.
            Assert.Contains("(map 219, player at 14,3 facing Up) ---\nHello, traveller! Will you help me carry\nthese supplies to the river?\nYes\nNo\n", screens[2]);
            Assert.Contains("Thank you! Take these for the road.", screens[3]);
            // the gold change, "/item add", then the conditional branch on the switch calls the common event
            Assert.Contains("---\n50 Coins\nPotion\n2\nA common event: the whole village waves hello.\n", screens[4]);
            Assert.Contains("Thanks again for your help, friend!", screens[5]);
            // The party menu lists all four members and the 50 coins the villager gave.
            Assert.Contains("PartyMenu ---\nQuests\nLita LeCotta\n", screens[6]);
            Assert.Contains("Adrian Omani", screens[6]);
            Assert.Contains("Doren Indiel", screens[6]);
            Assert.Contains("Seri Kesu", screens[6]);
            Assert.Contains("Coins:\n50\n", screens[6]);
            Assert.Contains("ItemMenu ---", screens[7]);
            Assert.Contains("Potion\n : \n2\n", screens[7]);
        }

        [Fact]
        public void TheTransferAtTheEastEndLeadsToRiversideWhoseNameTheSaveShowsAndItsWestEndLeadsBack()
        {
            // Right takes the east transfer. Six Downs in the party menu reach saving, and three
            // Returns write slot 1 before the dump. Two Escapes close the menus before the short
            // Left walk back.
            var screens = Play(new[] { "hold RightArrow 20", "wait 60", "screen", "press Tab", "wait 60" }
                .Concat(Enumerable.Repeat(new[] { "press DownArrow", "wait 5" }, 6).SelectMany(x => x))
                .Concat(new[] { "press Return", "wait 90", "press Return", "wait 120", "press Return", "wait 120", "screen",
                    "press Escape", "wait 60", "press Escape", "wait 60", "hold LeftArrow 4", "wait 60", "screen" }).ToArray());

            Assert.Contains("SceneMap (map 220, player at 2,3 facing Right)", screens[1]);
            // The save slot is labelled with the name of the map it was saved on.
            Assert.Contains("SaveMenu ---\nSave 1\nRiverside\n", screens[2]);
            // The west end of Riverside returns Lita to 17,3 on map 219.
            Assert.Contains("SceneMap (map 219, player at 17,3 facing Left)", screens[3]);
        }

        [Fact]
        public void GatheringTheHerbPatchGivesItsItemAndTheGatheringTutorial()
        {
            // Left for 36 frames brings Lita from 15,3 to 10,3. Up faces the patch, and one dump
            // shows both the item and the tutorial text.
            var screens = Play(
                "hold LeftArrow 36", "wait 10", "press UpArrow", "wait 10", "press Return", "wait 60", "screen",
                "press Return", "wait 30", "press Tab", "wait 60", "press DownArrow", "wait 5", "press Return", "wait 60", "screen");

            Assert.Contains("(map 219, player at 10,3 facing Up) ---\nWild Herb\nGathering: press Confirm at a sparkling node\nto collect materials for crafting.\n", screens[1]);
            Assert.Contains("ItemMenu ---", screens[2]);
            Assert.Contains("Wild Herb\n : \n1\n", screens[2]);
        }

        [Fact]
        public void AfterTheWindFeathersFlightLitaLandsOnRiversidesFlyingCircleAndWalksBackThroughTheTransfer()
        {
            // to Riverside (2,3), along row 3 to the feather (17,4), fly left; Return lands on the circle (10,6)
            var screens = Play(
                "hold RightArrow 20", "wait 60", "hold RightArrow 116", "wait 10", "press DownArrow", "wait 10",
                "press Return", "wait 60", "press Return", "wait 60", "hold LeftArrow 15", "wait 30", "screen",
                "press Return", "wait 200", "screen", "hold UpArrow 24", "wait 10", "hold LeftArrow 80", "wait 60", "screen");

            // Between these dumps, one Return and 200 frames carry her from 14,3 to the circle at
            // 10,6. Up 24 and Left 80 then walk her out through the transfer to 17,3 on map 219.
            Assert.Contains("SceneMap (map 220, player at 14,3 facing Down)", screens[1]);
            Assert.Contains("SceneMap (map 220, player at 10,6 facing Left)", screens[2]);
            Assert.Contains("SceneMap (map 219, player at 17,3 facing Left)", screens[3]);
        }

        [Fact]
        public void TheCursedStoneCountsItsVariableUpToTwentyOneAndThenItsCurseIsBroken()
        {
            // below the start, facing the stone at (15,13): each touch adds one to variable 340 (the Steam achievement's)
            var touches = Enumerable.Repeat(new[] { "press Return", "wait 40", "press Return", "wait 20" }, 20).SelectMany(x => x);
            // Twenty double-Return touches plus the 21st make the 21 of 21 the first dump expects.
            // Two more Returns, one closing that message, bring up the broken-curse text.
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, [.. HostRun.NewGame, "hold DownArrow 40", "wait 10",
                .. touches, "press Return", "wait 40", "screen", "press Return", "wait 20", "press Return", "wait 40", "screen"]).Split("--- frame ");

            // Holding Down for 40 frames took Lita four tiles, from 15,8 to 15,12, just above the
            // stone.
            Assert.Contains("(map 219, player at 15,12 facing Down) ---\nA cursed stone: 21 of its 21 seals are broken.\n", screens[1]);
            Assert.Contains("(map 219, player at 15,12 facing Down) ---\nThe stone's curse is broken.\n", screens[2]);
        }
    }
}
