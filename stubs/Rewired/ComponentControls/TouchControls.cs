// Stand-in for Rewired's touch controls: components that keep the state the game sets.
// Leaves out touch handling, drawing and their actions; with no touches they stay idle.
using System;
using UnityEngine;

namespace Rewired.ComponentControls
{
    public abstract class TouchControl : MonoBehaviour
    {
        public bool visible = true;
        public bool hideWhenIdle;
    }

    public class TouchButton : TouchControl
    {
    }

    public class TouchJoystick : TouchControl
    {
        public bool moveToTouchPosition;

        public void ReturnToDefaultPosition(bool instant)
        {
            // The stand-in never moves the stick, so it is always at its default position.
        }
    }

    public class TouchRegion : MonoBehaviour
    {
#pragma warning disable CS0067 // raised only by touches, which the stand-in has none of
        public event Action InteractionStateChangedToPressed;
    }
}
