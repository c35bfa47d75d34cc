/*
 * Names specialization classes. None is value 0 and the default, and only BattleMage carries a
 * Description, "Battle Mage".
 */
using System.ComponentModel;

namespace Assets.Scripts.Data
{
    public enum CharacterSpecializationClass
    {
        None,
        Berserker,
        Paladin,
        Valkyrie,
        [Description("Battle Mage")]
        BattleMage,
        Elementalist,
        Occultist,
        Ranger,
        Healer
    }
}
