namespace Assets.Scripts.Battle.Skills
{
    /// <summary>
    /// Ids of the animations (Database.Animations) of the bosses' custom skills.  Vampire Bite is the animation the
    /// other vampires' bites use; the others are the game's own entries after the numbered animations the code names.
    /// </summary>
    public enum SkillAnimationName
    {
        VampireBite = 219,
        BleedSword = 801,
        PoisonSword = 802,
        Pommel = 803,
        DoubleStrike = 804,
        Freeze = 805,
        FreezePlus = 806,
        Ink = 807,
        Water = 808,
        OctopusSummon = 809,
        OctopusHeal = 810,
        Summon = 811,
        Siphon = 812
    }
}
