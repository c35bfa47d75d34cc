/*
 * Serializable record tying one GameButton to its gamepad buttons and keyboard keys; both arrays
 * start empty, not null.
 */
using System;
using UnityEngine;
using static Assets.Scripts.Input.GamepadMapping;

namespace Assets.Scripts.Input
{
    [Serializable]
    public class SavedInputMapping
    {
        public GameButton GameButton;
        public GamepadButton[] GamepadButtons = new GamepadButton[0];
        public KeyCode[] KeyboardKeys = new KeyCode[0];
    }
}
