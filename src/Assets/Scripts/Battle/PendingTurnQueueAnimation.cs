/*
 * Pairs a turn animation type with its battler; the battler is fixed once constructed, while the
 * type stays settable.
 */
namespace Assets.Scripts.Battle
{
    public class PendingTurnQueueAnimation
    {
        public Battler Battler { get; private set; }
        public TurnAnimationType TurnAnimationType { get; set; }

        public PendingTurnQueueAnimation(TurnAnimationType turnAnimationType, Battler battler)
        {
            TurnAnimationType = turnAnimationType;
            Battler = battler;
        }
    }
}
