using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Serialization;
using Assets.Scripts.Testing;
using Rewired.ComponentControls;
using Trello;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BugReportTests
    {
        [Fact]
        public void ASubmittedReportReachesTrelloWithItsScreenshotAndSaveAndAnEmptyOneIsRefused()
        {
            // Reset runs before the path and host mapping are set, so it cannot clear them.
            StandIn.Reset();
            StandIn.PersistentDataPath = Directory.CreateTempSubdirectory().FullName;
            IOWrapper.Init(new IOHandler());
            BuildInputCanvas();
            new GameInput();
            using var trello = new TrelloServer();
            // Calls to the Trello API host go to the local server, whose Cards list the loop and
            // assertions below read.
            StandIn.HostAddresses["api.trello.com"] = trello.Address;
            MainData.PlaythroughId = "bug-report-test";
            // The file name includes the playthrough id set just above, and its text is what one
            // attachment must equal byte for byte.
            File.WriteAllText(Path.Combine(StandIn.PersistentDataPath, "Autosave - bug-report-test.json"), "{\"frame\":1}");

            BugReportHandler.ShowBugReportModal();
            // The modal gets two frames before GameObject.Find looks it up by name.
            StandIn.RunFrames(2);
            var report = GameObject.Find("BugReport").GetComponent<BugReportHandler>();
            // With both the title and the description empty, the submit is refused and only the
            // error modal shows.
            report.SubmitButton.onClick.Invoke();
            Assert.Equal("Please enter a title or description.", report.ErrorModalText.text);
            Assert.True(report.ErrorModal.activeSelf);

            report.TitleTextbox.text = "Stuck in wall";
            report.SubmitButton.onClick.Invoke();
            // The upload finishes over later frames, so frames are pumped with a 2 ms sleep each
            // until a card has both attachments. The loop gives up after 2000 frames, at least 4
            // seconds of sleeping, and Assert.Single then fails if no card arrived.
            for (var frame = 0; frame < 2000 && (trello.Cards.Count == 0 || trello.Cards[0].Attachments.Count < 2); frame++)
            {
                StandIn.RunFrame();
                System.Threading.Thread.Sleep(2);
            }

            var card = Assert.Single(trello.Cards);
            // The card name is the title with the Steam state appended; here the state reads as
            // disabled.
            Assert.Equal("Stuck in wall (Steam Disabled)", card.Fields["name"]);
            Assert.Equal(2, card.Attachments.Count);
            // The screenshot is recognised by the PNG signature: byte 0x89 followed by "PNG".
            Assert.Contains(card.Attachments, a => a.Take(4).SequenceEqual(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }));
            Assert.Contains(card.Attachments, a => System.Text.Encoding.UTF8.GetString(a) == "{\"frame\":1}");
            // A successful submit hides the content panel.
            Assert.False(report.BugReportContent.activeSelf);

            // Reopening with a title argument shows the content again and prefills the title box
            // with it.
            BugReportHandler.ShowBugReportModal("Again");
            StandIn.RunFrames(2);
            Assert.True(report.BugReportContent.activeSelf);
            Assert.Equal("Again", report.TitleTextbox.text);
        }

        // What the game's input looks up in the start scene (the host builds the same): the camera and the GameManager's
        // touch-input canvas.
        private static void BuildInputCanvas()
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var canvas = new GameObject("Input Canvas");
            var controller = Child(canvas, "Touch Controller");
            Child(controller, "Touch Joystick").AddComponent<TouchJoystick>();
            var buttons = Child(controller, "Buttons");
            foreach (var name in new[] { "X", "Square", "Circle", "Triangle" })
            {
                var button = Child(buttons, name);
                button.AddComponent<TouchButton>();
                Child(button, "Image");
            }
            Child(buttons, "Touch Region Buttons").AddComponent<TouchRegion>();
            var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
            // The manager stays disabled and is used here only to hold the InputCanvas reference.
            gameManager.enabled = false;
            gameManager.InputCanvas = canvas;
        }

        /// <summary>
        /// Creates a named object parented under another, building the hierarchy that name-based
        /// lookups walk.
        /// </summary>
        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }
    }
}
