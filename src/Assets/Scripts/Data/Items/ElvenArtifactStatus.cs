namespace Assets.Scripts.Data.Items
{
    /// <summary>
    /// Each upgrade of the elven artifact moves to the next one.
    /// </summary>
    public enum ElvenArtifactStatus
    {
        None,
        Initial,
        ElvenFocus,
        ChargedShot,
        Ultimate,
        Cleanse,
        RapidFire,
        Enchantments,
        UnstoneElves
    }
}
