/*
 * Carries map, event and vendor ids, plus a sell-mode flag, for a shop menu.
 */
namespace Assets.Scripts
{
    public struct QueuedShopMenu
    {
        public int MapId;
        public int EventId;
        public int VendorId;
        public bool IsSellMode;
    }
}
