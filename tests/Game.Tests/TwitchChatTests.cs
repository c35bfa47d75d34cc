using System.Collections.Generic;
using System.Diagnostics;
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
            WaitFor(() => server.HasJoined("arafell"));
            service.RegisterCommands(new[] { "!left", "!right" });

            foreach (var (viewer, message) in new[] { ("alice", "!left please"), ("bob", "hello everyone"), ("carol", "!right") })
            {
                // one chat line per packet, as the service reads one line each time data arrives
                server.Say("arafell", viewer, message);
                Thread.Sleep(100);
            }
            var votes = new List<StreamingPollEntry>();
            WaitFor(() => { votes.AddRange(service.GetChatMessages()); return votes.Count >= 2; });
            service.Disconnect();

            Assert.Equal(new[] { "alice:!left", "carol:!right" }, votes.Select(v => v.Username + ":" + v.Vote));
        }

        private static void WaitFor(System.Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }
    }
}
