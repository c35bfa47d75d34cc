namespace Assets.Scripts
{
    /// <summary>
    /// The value is put in the variable the tutorial common event reads.
    /// </summary>
    public enum Tutorials
    {
        Combat = 1,
        Ults = 2,
        AI = 3,
        Injuries = 4,
        Gathering = 5,
        Teleporting = 6,
        Relics = 7,
        UpgradeStones = 8,
        Enchantments = 9,
        SpecializationClassSelection = 10
    }
}
