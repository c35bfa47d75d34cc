/*
 * Starts the game's battle-test mode against one boss troop per case. Each case writes a
 * gameConfiguration file into a resources folder that the host reads ahead of the game's own data.
 * A generated key script confirms an attack each turn and dumps the screen many times. The test
 * then requires the listed moves and speech lines to appear in the dumps in the given order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class EnemyAITests
    {
        /// <summary>
        /// The battle test start (gameConfiguration's BattleTest) against a boss family's troop, the whole party
        /// attacking each turn (after pressing the target keys, if any): the boss's own moves show on the screen in turn.
        /// </summary>
        [Theory]
        [InlineData(400, 4200, "", new[] { "Arger: Rise, my servants!", "Summon", "Arger: Give your lives to me!", "Ritual", "Sacrifice", "Abyssal Boon" })]
        [InlineData(401, 3600, "", new[] { "Nash: Enough playing. Come to me, my pet!", "Summon", "A winged orb joins the fight!", "Attach", "The orb's tentacles bind the party!", "Siphon" })]
        [InlineData(409, 6000, "", new[] { "Charge Up", "Transform", "Maranda: Behold my true form!", "Shadow Blaze" })]
        [InlineData(410, 4300, "", new[] { "Submerge", "Lava Bug", "Devour" })]
        [InlineData(411, 1800, "", new[] { "Summon", "Feast" })]
        [InlineData(412, 3200, "", new[] { "Loot", "Floating Potion", "Aura", "Floating Shield", "Devour" })]
        [InlineData(413, 3600, "", new[] { "Ink", "Torrent", "Regenerate", "Grab" })]
        [InlineData(418, 3700, "", new[] { "Summon", "Abyssal Rift", "Abyssal Horror" })]
        [InlineData(419, 4900, "", new[] { "Ice Blast", "Injury", "Shadow Strike", "Vampire Bite" })]
        [InlineData(420, 3900, "", new[] { "Summon", "Baramon: The Abyss answers me!", "Baramon: Now face my full power!", "Crush" })]
        [InlineData(421, 3000, "UpArrow", new[] { "Rum Pirate: Drink up, Captain!", "Rum", "Pirate Captain: You will pay for my crew!", "Enraged" })]
        [InlineData(429, 3200, "", new[] { "Poison Dart", "Empower", "Shadow Strike", "Mend" })]
        public void ABossFightsByItsOwnRules(int troopId, int frames, string targetKeys, string[] moves)
        {
            var data = Directory.CreateTempSubdirectory();
            Directory.CreateDirectory(Path.Combine(data.FullName, "Data"));
            // One configuration entry switches on the battle test with difficulty mode 1, the
            // case's troop id and player preset 2.
            File.WriteAllText(Path.Combine(data.FullName, "Data", "gameConfiguration.json"),
                "{ \"Data\": [ { \"BattleTest\": true, \"BattleTestDifficultyMode\": 1, \"BattleTestTroopId\": " + troopId + ", \"PlayerPresetsId\": 2 } ] }");
            // The first 120 frames let the battle start. The loop counter then advances 142 per
            // round, while each round waits 20 + 6×20 = 140 frames. For example, troop 411 with
            // 1800 frames gets rounds at 120, 262, … 1682, twelve in all.
            var script = new List<string> { "wait 120" };
            for (var frame = 120; frame < frames; frame += 142)
            {
                script.AddRange(new[] { "press Return", "wait 20", "screen" });
                // RemoveEmptyEntries makes an empty targetKeys add no presses, while "UpArrow"
                // adds a single press before the confirm.
                script.AddRange(targetKeys.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(key => "press " + key));
                script.Add("press Return");
                for (var i = 0; i < 6; i++)
                {
                    script.AddRange(new[] { "wait 20", "screen" });
                }
            }

            // Persistent data goes in a subfolder of the same temp folder, beside Data.
            var screens = HostRun.PlayWithData(data.FullName, Path.Combine(data.FullName, "PersistentData"), script.ToArray());

            Assert.Contains("BattleScene ---", screens);
            var at = 0;
            foreach (var move in moves)
            {
                // Each move is matched as a whole line, starting at the previous match, so the
                // moves must appear in order. Starting at found rather than after it means a
                // repeated entry can match the same occurrence again. Ordinal comparison avoids
                // culture rules.
                var found = screens.IndexOf("\n" + move + "\n", at, StringComparison.Ordinal);
                Assert.True(found >= 0, $"'{move}' does not show after the moves before it in troop {troopId}'s battle");
                at = found;
            }
        }
    }
}
