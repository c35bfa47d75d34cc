/*
 * Carries the teleporter id that a queued teleport menu opens for.
 */
namespace Assets.Scripts.UI.Menus
{
    public struct QueuedTeleportMenu
    {
        public int TeleporterId;
    }
}
