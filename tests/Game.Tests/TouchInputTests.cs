using System.IO;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Input;
using Assets.Scripts.Serialization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TouchInputTests
    {
        // The host's touch controls as the game reads them: the touch setup's pages wait for Crawl. Touch input is off in this
        // build (PlatformSettings), so the test shows the touch-input canvas itself, as EnableTouchControls does where it is on.
        [Fact]
        public void TheTouchButtonsConfirmAndCrawlAndTheStickWalks()
        {
            StandIn.Reset();
            StandIn.PersistentDataPath = Directory.CreateTempSubdirectory().FullName;
            IOWrapper.Init(new IOHandler());
            new GameObject("Main Camera").AddComponent<Camera>();
            var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
            gameManager.enabled = false;
            gameManager.InputCanvas = Program.BuildInputCanvas();
            // Created after InputCanvas is set; Tap reads it through GameInput.Instance.
            new GameInput();
            gameManager.InputCanvas.SetActive(true);

            // At this pixel the Action button fires but Crawl does not, so the two controls do not
            // overlap there.
            Assert.True(Tap(1080, 90, GameButton.Action));
            Assert.False(Tap(1080, 90, GameButton.Crawl));
            Assert.True(Tap(960, 200, GameButton.Crawl));
            Assert.True(Tap(340, 200, GameButton.Right));
        }

        // Where touch input is on, the InputManager hands the gesture handler ("Enable Tap for OK") only the frames no touch
        // control is pressed: a tap on a button it first sees as the finger lifts, and that is no OK, nor is the next tap there.
        [Fact]
        public void ATapOnATouchButtonIsNoOkButAQuickTapElsewhereIs()
        {
            StandIn.Reset();
            var gestures = new TouchGestureHandler { Enabled = true };

            // A lift with no press before it, as when the finger left a touch button, gives no OK.
            Assert.False(Gesture(gestures, TouchPhase.Ended));
            Assert.False(Gesture(gestures, TouchPhase.Ended));
            // The press alone is no OK. It comes on the lift that follows.
            Assert.False(Gesture(gestures, TouchPhase.Began));
            Assert.True(Gesture(gestures, TouchPhase.Ended));
        }

        private static bool Gesture(TouchGestureHandler gestures, TouchPhase phase)
        {
            StandIn.SetTouches(new Touch { position = new Vector2(640, 500), phase = phase });
            gestures.Update(Vector2.zero);
            return gestures.GetButton(GameButton.Action);
        }

        // A finger on the screen pixel for a frame: whether the game saw the button triggered.
        private static bool Tap(float x, float y, GameButton button)
        {
            var triggered = false;
            // A press and a lift on two frames. The flags are ORed, so a button counts whether it
            // fires on the press or on the lift.
            foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended })
            {
                StandIn.SetTouches(new Touch { position = new Vector2(x, y), phase = phase });
                // The frame advances before GameInput reads the touches, so it sees this phase.
                StandIn.RunFrame();
                GameInput.Instance.Update();
                triggered |= GameInput.Instance.IsTriggered(button);
            }
            return triggered;
        }
    }
}
