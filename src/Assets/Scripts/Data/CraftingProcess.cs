/*
 * Names crafting processes. Smithing is value 0 and the default of this type.
 */
namespace Assets.Scripts.Data
{
    public enum CraftingProcess
    {
        Smithing,
        Leatherworking,
        Clothcraft,
        Carpentry,
        Goldsmithing,
        Alchemy
    }
}
