/*
 * Tests the Twitch chat path in two ways. The first connects TwitchApiService to a local
 * TwitchChatServer, waits for the join, registers commands and reads back the votes. The second
 * replays the twitch example script through HostRun with the channel typed in capitals, then
 * checks the frames.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.Libraries.Streaming;
using TwitchChat;
using Xunit;

namespace Game.Tests
{
    public class TwitchChatTests
    {
        [Fact]
        public void ServiceJoinsTheChannelAndCollectsOnlyRegisteredCommandsWithTheirVoters()
        {
            using var server = new TwitchChatServer();
            var service = new TwitchApiService();
            Assert.True(service.Connect("127.0.0.1", server.Port, "viewer", "", "arafell"));
            // Commands are registered only once the server has seen the join.
            WaitFor(() => server.HasJoined("arafell"));
            service.RegisterCommands(new[] { "!left", "!right" });

            // three viewers in the same instant: their lines reach the service together
            server.Say("arafell", "alice", "!left please");
            server.Say("arafell", "bob", "hello everyone");
            server.Say("arafell", "carol", "!right");
            server.Say("arafell", "dave", "!left");
            var votes = new List<StreamingPollEntry>();
            // Each poll's messages are appended until three arrive: bob's line matches no command,
            // so it is not counted.
            WaitFor(() => { votes.AddRange(service.GetChatMessages()); return votes.Count >= 3; });
            service.Disconnect();

            // Alice's "!left please" is recorded as "!left", and the votes keep the order they
            // were said in.
            Assert.Equal(new[] { "alice:!left", "carol:!right", "dave:!left" }, votes.Select(v => v.Username + ":" + v.Vote));
        }

        [Fact]
        public void VotesCountInAChannelTypedWithCapitals()
        {
            // Only the exact line "type arafell" is changed.
            var script = HostRun.Example("twitch.txt").Select(l => l == "type arafell" ? "type AraFell" : l).ToArray();
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, script).Split("--- frame ");

            // the game joins "arafell"; two votes to one for the miniboss, which comes for the player
            Assert.Contains("Twitch:\nAraFell\n", screens[2]);
            Assert.Contains("BattleScene ---", screens[5]);
        }

        private static void WaitFor(System.Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            // Polls every 20 ms for at most five seconds.
            while (!condition() && clock.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(20);
            }
            // If the condition still fails after the timeout, this fails the test.
            Assert.True(condition());
        }
    }
}
