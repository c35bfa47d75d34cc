// Stand-in for Rewired's touch controls: components that keep the state the game sets, and take touches.
// A control's place is its RectTransform: its position is its centre in screen pixels (as on an overlay canvas) and
// sizeDelta its size. A touch inside it presses its action (a button) or pushes its actions (the stick), which
// Player.GetButton reads. Leaves out drawing, hiding when idle, the stick following the finger, and the touch region's
// touches.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired.ComponentControls
{
    public abstract class TouchControl : MonoBehaviour
    {
        // the controls a finger is on now
        internal static readonly HashSet<TouchControl> Touched = new HashSet<TouchControl>();

        public bool visible = true;
        public bool hideWhenIdle;

        // Where the finger on the control is, from its centre, in halves of its size (-1 to 1 across it).
        protected Vector2 Push { get; private set; }

        internal abstract bool Presses(int actionId);

        private void Update()
        {
            Touched.Remove(this);
            if (!(transform is RectTransform rect))
            {
                return;
            }
            foreach (var touch in Input.touches)
            {
                var push = touch.position - (Vector2)rect.position;
                push = new Vector2(push.x * 2 / rect.sizeDelta.x, push.y * 2 / rect.sizeDelta.y);
                if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled && Math.Abs(push.x) <= 1 && Math.Abs(push.y) <= 1)
                {
                    Push = push;
                    Touched.Add(this);
                }
            }
        }

        private void OnDisable() => Touched.Remove(this);
    }

    public class TouchButton : TouchControl
    {
        // The action the button presses (Rewired's custom controller map, which the stand-in leaves out).
        public int actionId;

        internal override bool Presses(int action) => action == actionId;
    }

    public class TouchJoystick : TouchControl
    {
        public bool moveToTouchPosition;

        // The actions the stick pushes left, right, down and up (Rewired's custom controller map).
        public int[] actionIds = new int[4];

        internal override bool Presses(int action) => action == actionIds[0] && Push.x < -0.3f || action == actionIds[1] && Push.x > 0.3f
            || action == actionIds[2] && Push.y < -0.3f || action == actionIds[3] && Push.y > 0.3f;

        public void ReturnToDefaultPosition(bool instant)
        {
            // The stand-in never moves the stick, so it is always at its default position.
        }
    }

    public class TouchRegion : MonoBehaviour
    {
#pragma warning disable CS0067 // raised only by touches, which the stand-in's touch region leaves out
        public event Action InteractionStateChangedToPressed;
    }
}
