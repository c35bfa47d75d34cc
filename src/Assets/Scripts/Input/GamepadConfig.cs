using System.Collections.Generic;
using static Assets.Scripts.Input.GamepadMapping;

namespace Assets.Scripts.Input
{
    /// <summary>
    /// The raw button codes and axes of one gamepad model, per gamepad button.
    /// </summary>
    public class GamepadConfig
    {
        private readonly Dictionary<GamepadButton, int> _buttonCodes = new Dictionary<GamepadButton, int>();
        private readonly Dictionary<GamepadButton, AxisMapping> _axisMappings = new Dictionary<GamepadButton, AxisMapping>();

        public void SetButtonMapping(GamepadButton button, int buttonCode)
        {
            _buttonCodes[button] = buttonCode;
        }

        public void SetAxisMapping(GamepadButton button, int axisCode, float axisActiveValueMin, float axisActiveValueMax)
        {
            _axisMappings[button] = new AxisMapping
            {
                Button = button,
                AxisCode = axisCode,
                AxisActiveValueMin = axisActiveValueMin,
                AxisActiveValueMax = axisActiveValueMax
            };
        }

        /// <returns>The button code, or -1 when the button is not mapped.</returns>
        public int GetButtonMapping(GamepadButton button)
        {
            return _buttonCodes.TryGetValue(button, out var buttonCode) ? buttonCode : -1;
        }

        /// <returns>The axis mapping; an unmapped button gets an empty range that is never active.</returns>
        public AxisMapping GetAxisMapping(GamepadButton button)
        {
            if (_axisMappings.TryGetValue(button, out var mapping))
            {
                return mapping;
            }

            return new AxisMapping { Button = button, AxisActiveValueMin = 1, AxisActiveValueMax = -1 };
        }
    }
}
