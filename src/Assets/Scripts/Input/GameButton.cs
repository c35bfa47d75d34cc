/*
 * Names game buttons. Null is value 0 and the default, and Description attributes give MoreInfo,
 * PageLeft and PageRight their spaced names.
 */
using System.ComponentModel;

namespace Assets.Scripts.Input
{
    public enum GameButton
    {
        Null,
        Action,
        Cancel,
        Crawl,
        [Description("More Info")]
        MoreInfo,
        Menu,
        Map,
        [Description("Page Left")]
        PageLeft,
        [Description("Page Right")]
        PageRight,
        Left,
        Up,
        Right,
        Down,
        DebugSpeed,
        DebugThrough
    }
}
