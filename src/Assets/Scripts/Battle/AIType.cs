/*
 * Names AI types. None is value 0, so it is the default of an unset field.
 */
namespace Assets.Scripts.Battle
{
    public enum AIType
    {
        None,
        Assassin,
        Disabler,
        Boss,
        Support,
        Random
    }
}
