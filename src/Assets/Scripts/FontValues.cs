/*
 * Bundles a loaded font, a point size and an outline flag into one immutable value that GameFont's
 * per-language tables store.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Text;
using UnityEngine;

namespace Assets.Scripts
{
    public class FontSettings
    {
        public readonly Font Font;
        public readonly int FontSize;
        public readonly bool Outline;

        public FontSettings(Font font, int fontSize, bool outline = false)
        {
            Font = font;
            FontSize = fontSize;
            Outline = outline;
        }
    }
}
