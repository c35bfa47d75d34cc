namespace Assets.Scripts.Battle
{
    /// <summary>
    /// A battler's pose.  The first ones are the indexes of the base poses of an RPG Maker 2003 battler animation set;
    /// the others are the game's own, with their animations assigned in code.  None hides the battler.
    /// </summary>
    public enum BattlerAnimationType
    {
        None = -1,
        IdleStance = 0,
        RightHand = 1,
        LeftHand = 2,
        SkillUse = 3,
        Dead = 4,
        Damage = 5,
        BadStatus = 6,
        Defending = 7,
        Victory = 10,
        Item = 11,
        Attack,
        Reflect,
        Empowered,
        Frozen,
        Oiled,
        Shocked,
        Stunned,
        PhaseIn,
        PhaseOut
    }
}
