namespace Assets.Scripts.Player
{
    /// <summary>
    /// A special animation of the player's sprite; the name is the Animator's bool parameter that plays it.
    /// </summary>
    public enum PlayerAnimation
    {
        None,
        Dive,
        Harvest,
        Mine,
        WaterMine,
        JumpIntoWater,
        ExitWater,
        FlyingTakeOff,
        FlyingLanding
    }
}
