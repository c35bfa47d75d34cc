namespace Assets.Scripts.Data.Classes
{
    /// <summary>
    /// Locked is the default: a new skill's augmentations can be bought.
    /// </summary>
    public enum SkillAugmentationStatus
    {
        Locked,
        Unlocked,
        Unavailable,
        None
    }
}
