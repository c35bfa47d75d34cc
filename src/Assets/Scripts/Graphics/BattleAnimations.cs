namespace Assets.Scripts.Graphics
{
    /// <summary>
    /// The animations of the BattleAnimationContainer's animator, by the value of its "BattleAnimation" parameter.
    /// </summary>
    public enum BattleAnimations
    {
        None,
        Earth,
        Thunder,
        Ice
    }
}
