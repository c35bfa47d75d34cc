/*
 * Names item categories. Weapon is value 0, so an unset field of this type reads as Weapon.
 */
namespace Assets.Scripts.Data
{
    public enum ItemType
    {
        Weapon,
        Offhand,
        Helm,
        Armor,
        Accessory,
        Relic,
        Medicine,
        Crafting,
        Enchanting,
        Recipe,
        Quest,
        Treasure
    }
}
