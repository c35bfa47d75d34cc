/*
 * Serializable lists of button-code and axis mappings for a gamepad; both arrays start empty
 * rather than null.
 */
using System;
using static Assets.Scripts.Input.GamepadMapping;

namespace Assets.Scripts.Input
{
    [Serializable]
    public class SavedGamepadConfig
    {
        public ButtonCodeMapping[] ButtonMappings = new ButtonCodeMapping[0];
        public AxisMapping[] AxisMappings = new AxisMapping[0];
    }
}
