/*
 * Holds static scratch state shared between scenes: actors who levelled up, a shop, battle,
 * class-selection or teleport menu waiting to open, flags for a queued map, party or settings
 * screen, and a pending-reset flag.
 */
using System.Collections.Generic;
using Assets.Scripts.UI.Menus;

namespace Assets.Scripts
{
    public static class GameTemp
    {
        public static List<GameActor> LevelUpCharacters = new List<GameActor>();

        public static QueuedShopMenu? QueuedShopMenu;
        public static QueuedBattle? QueuedBattle;
        public static QueuedSpecClassSelectionMenu? QueuedSpecClassSelectionMenu;
        public static QueuedTeleportMenu? QueuedTeleportMenu;
        public static bool QueuedMap;
        public static bool QueuedPartyMenu;
        public static bool QueuedSettingsMenu;

        /// <summary>
        /// True when at least one of the seven queue slots or flags is set.
        /// </summary>
        public static bool HasQueuedMenu => QueuedShopMenu != null
            || QueuedBattle != null
            || QueuedSpecClassSelectionMenu != null
            || QueuedTeleportMenu != null
            || QueuedMap
            || QueuedPartyMenu
            || QueuedSettingsMenu;

        public static bool ResetPending;
    }
}
