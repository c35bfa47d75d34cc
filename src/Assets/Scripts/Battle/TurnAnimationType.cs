namespace Assets.Scripts.Battle
{
    /// <summary>
    /// A change to the turn order display.  Queued changes run in this order, and a battler's queued change gives way
    /// to an earlier one.
    /// </summary>
    public enum TurnAnimationType
    {
        None,
        SlideDownAndFadeOut,
        SlideLeftAndRemove,
        MoveToEndOfCurrentRound,
        MoveToEndOfNextRound,
        SlideLeftToFillGapsCurrentRound,
        SlideLeftToFillGapsNextRound
    }
}
