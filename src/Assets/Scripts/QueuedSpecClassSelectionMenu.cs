/*
 * Carries the one GameActor a queued spec class selection menu concerns.
 */
namespace Assets.Scripts
{
    public struct QueuedSpecClassSelectionMenu
    {
        public GameActor Actor;
    }
}
