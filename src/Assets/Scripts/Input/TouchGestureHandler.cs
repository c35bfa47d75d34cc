using System.Collections.Generic;
using Assets.Scripts.Config;
using UnityEngine;

namespace Assets.Scripts.Input
{
    /// <summary>
    /// Turns touches outside the on-screen controls into game buttons: a quick tap is OK (Action),
    /// a finger held on the screen walks the player character towards it.
    /// </summary>
    public class TouchGestureHandler
    {
        private const float TAP_MAX_DURATION = 0.25f; // seconds
        private const float TAP_MAX_DISTANCE = 20f; // screen pixels the finger may slide during a tap
        private const float HOLD_DEAD_ZONE = 16f; // screen pixels around the player where a held finger does nothing

        private readonly Dictionary<int, float> _touchDurations = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector2> _touchStartPositions = new Dictionary<int, Vector2>();
        private readonly HashSet<GameButton> _buttonsDown = new HashSet<GameButton>();

        public bool Enabled { get; set; }

        public Touch[] Touches { get; private set; }

        public TouchGestureHandler()
        {
            Enabled = CustomSettings.EnableTouchForOk;
            Touches = new Touch[0];
        }

        public void Update(Vector2 playerScreenPosition)
        {
            Touches = UnityEngine.Input.touches;
            _buttonsDown.Clear();

            foreach (var touch in Touches)
            {
                if (!_touchDurations.ContainsKey(touch.fingerId) && (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
                {
                    continue; // a touch first seen as it lifts was on the on-screen controls until then
                }

                if (touch.phase == TouchPhase.Began || !_touchDurations.ContainsKey(touch.fingerId))
                {
                    _touchDurations[touch.fingerId] = 0;
                    _touchStartPositions[touch.fingerId] = touch.position;
                    continue;
                }

                var duration = _touchDurations[touch.fingerId] += GameTime.DeltaTime;

                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    var slide = (touch.position - _touchStartPositions[touch.fingerId]).magnitude;
                    if (touch.phase == TouchPhase.Ended && duration <= TAP_MAX_DURATION && slide <= TAP_MAX_DISTANCE)
                    {
                        _buttonsDown.Add(GameButton.Action);
                    }

                    _touchDurations.Remove(touch.fingerId);
                    _touchStartPositions.Remove(touch.fingerId);
                }
                else if (duration > TAP_MAX_DURATION)
                {
                    var offset = touch.position - playerScreenPosition;
                    if (offset.magnitude > HOLD_DEAD_ZONE)
                    {
                        _buttonsDown.Add(Mathf.Abs(offset.x) > Mathf.Abs(offset.y)
                            ? offset.x > 0 ? GameButton.Right : GameButton.Left
                            : offset.y > 0 ? GameButton.Up : GameButton.Down);
                    }
                }
            }
        }

        public bool GetButton(GameButton button)
        {
            return Enabled && _buttonsDown.Contains(button);
        }
    }
}
