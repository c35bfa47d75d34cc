/*
 * Names base character classes. None is value 0 and the default; Enemy is one of them.
 */
namespace Assets.Scripts.Data
{
    public enum CharacterBaseClass
    {
        None,
        Warrior,
        Mage,
        Archer,
        Bard,
        Enemy
    }
}
