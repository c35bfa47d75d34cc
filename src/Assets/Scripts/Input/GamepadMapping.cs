using System;

namespace Assets.Scripts.Input
{
    public static class GamepadMapping
    {
        public enum GamepadButton
        {
            Up,
            Down,
            Left,
            Right,
            X,
            Circle,
            Square,
            Triangle,
            LeftBump,
            RightBump,
            LeftTrigger,
            RightTrigger,
            Select,
            Start,
            LeftStick,
            RightStick,
            LeftStickUp,
            LeftStickDown,
            LeftStickLeft,
            LeftStickRight,
            RightStickUp,
            RightStickDown,
            RightStickLeft,
            RightStickRight
        }

        /// <summary>
        /// A gamepad button read from one raw joystick button code.
        /// </summary>
        [Serializable]
        public class ButtonCodeMapping
        {
            public GamepadButton Button;
            public int ButtonCode;
        }

        /// <summary>
        /// A gamepad button read from one raw joystick axis: down while the axis value is within the range.
        /// </summary>
        [Serializable]
        public class AxisMapping
        {
            public GamepadButton Button;
            public int AxisCode;
            public float AxisActiveValueMin;
            public float AxisActiveValueMax;
        }
    }
}
