/*
 * Checks that AnimatedSprite moves its SpriteRenderer through the frame rectangles as frames run,
 * and goes back to the first one after the last.
 */
using Assets.Scripts;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AnimatedSpriteTests
    {
        [Fact]
        public void FramesAdvanceWithGameTimeAndWrapAround()
        {
            // Reset empties the scene and sets the frame count back to zero, so the object found
            // by name below is the one this sprite made.
            StandIn.Reset();
            var frames = new[] { new Rect(0, 0, 16, 16), new Rect(16, 0, 16, 16), new Rect(32, 0, 16, 16) };
            var sprite = new AnimatedSprite(0, 0, 1, new Texture2D(48, 16), frames, 0.25f);
            var renderer = GameObject.Find("Animated sprite").GetComponent<SpriteRenderer>();
            var seen = new System.Collections.Generic.List<float>();

            for (var frame = 0; frame < 70; frame++)
            {
                sprite.Update();
                StandIn.RunFrame();
                // The x of the shown frame is recorded only when it changes, so the list holds the
                // order of distinct frames rather than one entry per frame.
                if (seen.Count == 0 || seen[^1] != renderer.sprite.rect.x)
                {
                    seen.Add(renderer.sprite.rect.x);
                }
            }

            Assert.Equal(new float[] { 0, 16, 32, 0, 16 }, seen);
        }
    }
}
