/*
 * Holds four 15x15 quest icons placed side by side in one row at the top of their texture.
 */
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Source rectangles of the quest icons within their texture
    /// </summary>
    public static class QuestIcons
    {
        private const int ICON_WIDTH = 15;
        private const int ICON_HEIGHT = 15;

        /// <summary>
        /// Each icon starts one width further along: x is 0, 15, 30 and 45.
        /// </summary>
        public static readonly Rect MainStoryQuest = new Rect(0, 0, ICON_WIDTH, ICON_HEIGHT);
        public static readonly Rect SideQuest = new Rect(ICON_WIDTH, 0, ICON_WIDTH, ICON_HEIGHT);
        public static readonly Rect CompletedQuest = new Rect(ICON_WIDTH * 2, 0, ICON_WIDTH, ICON_HEIGHT);
        public static readonly Rect SpecQuest = new Rect(ICON_WIDTH * 3, 0, ICON_WIDTH, ICON_HEIGHT);
    }
}
