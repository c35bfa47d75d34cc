namespace Assets.Scripts.Battle.Skills
{
    /// <summary>
    /// Ids of the casting animations (Database.Animations) that only play a skill's sound.
    /// </summary>
    public enum SoundEffectName
    {
        BleedSword = 821,
        PoisonSword = 822,
        Pommel = 823,
        Ice = 824
    }
}
