namespace Assets.Scripts.Battle
{
    /// <summary>
    /// The icon name of a damage type is its description.
    /// </summary>
    public enum DamageType
    {
        Physical,
        Magic,
        Unaspected
    }
}
