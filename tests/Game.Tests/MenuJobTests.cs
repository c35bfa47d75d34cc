using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The menus that the events on the first map open (README): each test starts a new game, walks to its events and uses the menu.
    /// </summary>
    public class MenuJobTests
    {
        // New game on Normal, then down to the row of events: the player stands at 15,12.
        private static readonly string NewGame = string.Join("; ", HostRun.NewGame) + "; hold DownArrow 32; wait 10; ";

        private static string[] Play(string steps)
        {
            // Split(';') keeps the space that followed each semicolon at the start of the next
            // step. The output is split on frame headers, so screens[1] is the first dump.
            return HostRun.Play(Directory.CreateTempSubdirectory().FullName, (NewGame + steps).Split(';')).Split("--- frame ");
        }

        [Fact]
        public void TheStoreSellsWhatTheCoinsPayForRefusesTheRestAndBuysBack()
        {
            // Two screens are dumped: the buy list after the purchases, and the reopened shop
            // after one sale.
            var screens = Play("hold LeftArrow 104; press UpArrow; press Return; wait 60; press Return; wait 30; "
                + "hold LeftArrow 8; press UpArrow; press Return; wait 60; press Return; wait 60; "
                + "press Return; wait 10; press DownArrow; press Return; wait 10; press Return; wait 10; "
                + "press DownArrow; press Return; wait 10; press Return; wait 10; "
                + "press UpArrow; wait 5; press UpArrow; press Return; wait 10; screen; "
                + "press Escape; wait 10; press Escape; wait 60; press Return; wait 60; press Return; wait 60; "
                + "press DownArrow; wait 10; press Return; wait 10; press Return; wait 10; press Return; wait 10; screen");

            // 100 coins: a Potion (20, unlimited stock) and a Healing Herb (8) bought, the Elixir (300) refused
            Assert.Contains("ShopMenu ---\nAll Items\nStock\nHeld\nPrice\nBuy\nElixir\n3\n0\n300\nPotion\n--\n1\n20\nHealing Herb\n9\n1\n8\n", screens[1]);
            // 100 - 20 for the Potion - 8 for the Herb = 72 coins.
            Assert.Contains("Coins:\n72\n", screens[1]);
            // reopened, the Sell tab: the Potion sells for 10
            Assert.Contains("Buy\nPotion\n0\n10\nHealing Herb\n1\n4\nSell\n", screens[2]);
            // 72 + 10 for the sold Potion = 82. Both sell prices are half the buy prices: 20 to 10
            // and 8 to 4.
            Assert.Contains("Coins:\n82\n", screens[2]);
        }

        [Fact]
        public void TheFarmersQuestIsAddedAndCompletedWithTheLocketTheMapGives()
        {
            // Talking to the farmer adds the quest. Right 16 and Down pick up the locket from the
            // map, and Left 16 back to the farmer completes it. Tab and Return then open the first
            // party-menu entry, the quest log.
            var screens = Play("hold LeftArrow 88; press UpArrow; press Return; wait 90; screen; press Return; wait 30; "
                + "hold RightArrow 16; press DownArrow; press Return; wait 60; press Return; wait 30; "
                + "hold LeftArrow 16; press UpArrow; press Return; wait 60; screen; press Return; wait 30; "
                + "press Tab; wait 60; press Return; wait 60; screen");

            Assert.Contains("Quest Added:   The Lost Locket\nI lost my silver locket", screens[1]);
            Assert.Contains("Completed Quest:   The Lost Locket\nMy locket! Thank you, traveler.", screens[2]);
            // The log's detail shows the quest's giver, its location and the Completed status.
            Assert.Contains("QuestMenu ---\nThe Lost Locket\nQuest:\nThe Lost Locket\nGiven by:\nFarmer\nLocation:\nMeadow\nStatus:\nCompleted\n", screens[3]);
        }

        [Fact]
        public void ALearnedRecipeOpensCraftingWhereLitasNextBowIsCraftedAndEquipped()
        {
            // The long Return hold confirms through the craft. Escape leaves crafting, and four
            // Downs in the party menu open the status menu, whose dump shows the equipped weapon.
            var screens = Play("hold LeftArrow 64; press UpArrow; press Return; wait 60; press Return; wait 30; "
                + "hold RightArrow 8; press UpArrow; press Return; wait 60; press RightArrow; wait 10; press Return; wait 10; screen; "
                + "hold Return 150; wait 10; press Return; wait 30; press Escape; wait 60; "
                + "press Tab; wait 60; press DownArrow; press DownArrow; press DownArrow; press DownArrow; press Return; wait 60; screen");

            Assert.Contains("Learned Recipe:  Potion", screens[1]);
            Assert.Contains("Craft Long Bow?\n", screens[1]);
            Assert.Contains("StatusMenu ---", screens[2]);
            Assert.Contains("Weapon:\nLong Bow\n", screens[2]);
        }

        [Fact]
        public void AfterChoosingASpecClassASkillIsUpgradedAndAugmentedWithTheTrainersStones()
        {
            // After the class choice, three Downs in the party menu open the skills menu. The two
            // long Return holds, one row apart, spend the trainer's stones before the dump.
            var screens = Play("hold LeftArrow 48; press UpArrow; press Return; wait 60; press Return; wait 250; "
                + "press LeftArrow; wait 20; press Return; wait 20; press Return; wait 60; press Return; wait 60; "
                + "press Tab; wait 60; press DownArrow; press DownArrow; press DownArrow; press Return; wait 60; "
                + "press Return; wait 30; hold Return 90; wait 10; press DownArrow; wait 10; hold Return 90; wait 10; press Escape; wait 30; screen");

            // Power Shot: 150, upgraded +30, Ranger Focus +25; both stones spent
            Assert.Contains("SkillsMenu ---\nPrevious\nNext\nLita LeCotta\nClass:\nRanger\n", screens[1]);
            // 150 + 30 + 25 = 205.
            Assert.Contains("Power Shot\nUpgraded\nTarget:\nSingle Enemy\nPotency:\n205\n", screens[1]);
            Assert.Contains("Augmentation:\nRanger Focus\n0\n0\n", screens[1]);
        }

        [Fact]
        public void OnceThePartyJoinsTheMentorBesideTheTrainerLetsDorenBecomeABerserkerWithAnAxeAndSeriChooseTooEachOnce()
        {
            // the Mentor (10,11) before the party joins, up to the party's event (15,2), back to the Mentor: Doren takes his right-hand class,
            // then Seri her left; at last the Mentor only offers Adrian
            var screens = Play("hold LeftArrow 40; wait 10; press UpArrow; press Return; wait 60; screen; press Return; wait 30; hold RightArrow 40; wait 10; "
                + "hold UpArrow 80; wait 10; press Return; wait 60; press Return; wait 60; press Return; wait 30; "
                + "hold DownArrow 72; wait 10; hold LeftArrow 40; wait 10; press UpArrow; press Return; wait 60; "
                + "press DownArrow; press Return; wait 250; press RightArrow; wait 20; press Return; wait 20; press Return; wait 60; "
                + "press Return; wait 60; press Return; wait 60; press DownArrow; press DownArrow; press Return; wait 250; "
                + "press LeftArrow; wait 20; press Return; wait 20; press Return; wait 60; "
                + "press Tab; wait 60; press DownArrow; press DownArrow; press DownArrow; press DownArrow; press Return; wait 60; "
                + "press E; wait 30; press E; wait 30; screen; press E; wait 30; screen; press Escape; wait 30; press Escape; wait 60; press Escape; wait 60; press Return; wait 60; screen");

            // Before the party joins, the Mentor only asks Lita to gather it. The header shows her
            // at 10,12 facing him.
            Assert.Contains("(map 219, player at 10,12 facing Up) ---\nGather your party, then come back to me.\n", screens[1]);
            // the Berserker's offhand is the tier 1 axe (1270) in place of Doren's Hymnal
            Assert.Contains("Doren Indiel\n", screens[2]);
            // Doren keeps his staff and hood, and only the offhand changes.
            Assert.Contains("Berserker\nWeapon:\nOak Staff\nHelm:\nCleric Hood\nOffhand:\nHand Axe\n", screens[2]);
            Assert.Contains("Seri Kesu\n", screens[3]);
            Assert.Contains("Occultist\nWeapon:\nApprentice Wand\n", screens[3]);
            // EndsWith makes sure nothing follows Adrian, so he is the only choice left once Doren
            // and Seri have each chosen.
            Assert.EndsWith("(map 219, player at 10,12 facing Up) ---\nWhose path will you choose?\nAdrian\n", screens[4]);
        }

        [Fact]
        public void TheOpenedWayStoneTeleportsToAloriaAndTheRoadLeadsBack()
        {
            // The first talk opens the way stone, and the second talk at the stone opens the
            // teleport menu. Return there goes to Aloria on map 9, and 16 frames of Down walk the
            // road back to 17,12 on the first map.
            var screens = Play("hold RightArrow 8; press UpArrow; press Return; wait 60; press Return; wait 60; press Return; wait 30; "
                + "hold RightArrow 8; press UpArrow; press Return; wait 60; screen; press Return; wait 150; screen; "
                + "hold DownArrow 16; wait 120; screen");

            Assert.Contains("TeleportMenu ---\nAloria\nOrchards\n", screens[1]);
            Assert.Contains("SceneMap (map 9, player at 4,6 facing Up)", screens[2]);
            Assert.Contains("SceneMap (map 219, player at 17,12 facing Down) ---\nCompleted Quest:   Way Stones\n", screens[3]);
        }
    }
}
