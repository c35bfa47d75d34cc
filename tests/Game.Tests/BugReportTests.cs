using System.IO;
using Assets.Scripts;
using Assets.Scripts.Serialization;
using Assets.Scripts.Testing;
using Trello;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BugReportTests
    {
        private class CoroutineRunner : MonoBehaviour
        {
        }

        [Fact]
        public void AddCardPostsTheCardThenEachFileToTheNewCard()
        {
            StandIn.Reset();
            IOWrapper.Init(new IOHandler());
            using var trello = new TrelloServer();
            StandIn.HostAddresses["api.trello.com"] = trello.Address;
            var log = Path.Combine(StandIn.PersistentDataPath, "output_log.json");
            File.WriteAllText(log, "{\"frame\":1}");

            var runner = new GameObject("runner").AddComponent<CoroutineRunner>();
            runner.StartCoroutine(new TrelloApi().AddCard("Stuck in wall", "Walked into the well", new[] { log }));
            for (var frame = 0; frame < 600 && (trello.Cards.Count == 0 || trello.Cards[0].Attachments.Count == 0); frame++)
            {
                StandIn.RunFrame();
                System.Threading.Thread.Sleep(1);
            }

            var card = Assert.Single(trello.Cards);
            Assert.Equal("Stuck in wall", card.Fields["name"]);
            Assert.Equal("Walked into the well", card.Fields["desc"]);
            Assert.Equal("{\"frame\":1}", System.Text.Encoding.UTF8.GetString(Assert.Single(card.Attachments)));
        }
    }
}
