/*
 * Declares an input device's contract: a name, connection state, two update calls and a bool per
 * GamepadButton.
 */
using static Assets.Scripts.Input.GamepadMapping;

namespace Assets.Scripts.Input
{
    public interface IInputDevice
    {
        string Name { get; }
        bool IsConnected { get; }

        void UpdateStatus();
        void Update();
        bool GetButton(GamepadButton button);
    }
}
