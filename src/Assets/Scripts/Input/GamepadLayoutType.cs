/*
 * Lists four kinds of input layout: the keyboard and three kinds of gamepad.
 */
namespace Assets.Scripts.Input
{
    public enum GamepadLayoutType
    {
        Keyboard,
        Xbox,
        Playstation,
        Switch
    }
}
