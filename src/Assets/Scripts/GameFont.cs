/*
 * Holds the game's font choices, color palettes and a text-width measurer. The static constructor
 * loads each font resource once and fills Fonts with one FontSettings per GameFontType for English
 * and Japanese. GetColor and GetHighlightColor turn enum values into fixed palette entries by
 * their integer value, and GetColor sends SystemColor.Highlight to the player's chosen highlight
 * color. MeasureStringWidth keeps one MeasuringTextBlock per font type and reuses it across calls.
 * For each call it sets the text and reads the UI layout system's preferred width.
 */
using System.Collections.Generic;
using Assets.Scripts.Config;
using Assets.Scripts.Game;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public static class GameFont
    {
        /// <summary>
        /// Keyed first by language, then by font type; the static constructor fills in only English
        /// and Japanese.
        /// </summary>
        public static readonly Dictionary<Language, Dictionary<GameFontType, FontSettings>> Fonts;

        public const int SpaceWidth = 4;

        /// <summary>
        /// Indexed by the integer value of SystemColor in GetColor, so the order here must follow
        /// that enum; the trailing comments name each slot.
        /// </summary>
        private static Color[] _colors =
        {
            new Color(201 / 255f, 228 / 255f, 255 / 255f, 255 / 255f), // Default
            new Color(201 / 255f, 228 / 255f, 255 / 255f, 255 / 255f), // Default 2
            new Color(243 / 255f, 187 / 255f, 129 / 255f, 255 / 255f), // Orange
            new Color(135 / 255f, 135 / 255f, 135 / 255f, 255 / 255f), // Gray
            new Color(255 / 255f, 229 / 255f, 79 / 255f, 255 / 255f), // Yellow
            new Color(173 / 255f, 0f, 0f, 255 / 255f), // Dark Red
            new Color(156 / 255f, 130 / 255f, 231 / 255f, 255 / 255f), // purple
            new Color(15 / 255f, 145 / 255f, 12 / 255f, 255 / 255f), // green
            new Color(0f, 0.84f, 0.92f, 1f), // cyan
            new Color(74 / 255f, 221 / 255f, 0f, 255 / 255f), // lime
            new Color(74 / 255f, 150 / 255f, 239 / 255f, 255 / 255f), // blue
            new Color(222 / 255f, 121 / 255f, 123 / 255f, 255 / 255f), // pink
            new Color(0.84f, 0f, 0f, 1f), // red
            new Color(0f, 0.65f, 1f, 1f), // blue 2
            new Color(102 / 255f, 158 / 255f, 165 / 255f, 255 / 255f), // Gray 2
            new Color(173 / 255f, 0f, 0f, 255 / 255f) // Dark Red 2
        };

        /// <summary>
        /// Indexed by the integer value of HighlightColor, both directly and through
        /// CustomSettings.HighlightColor, so the order must follow that enum.
        /// </summary>
        private static Color[] _highlightColors =
        {
            new Color(0f, 0.84f, 0.92f, 1f), // Default
            new Color(0f, 219 / 255f, 21 / 255f, 1f), // Green
            new Color(1f, 0f, 0f, 1f), // Red
            new Color(1f, 0f, 1f, 1f) // Purple
        };

        private static GameObject _fontParent;

        /// <summary>
        /// Null until the first measurement; afterwards holds one reusable measuring block per font
        /// type, so each font's text element is built once rather than on every call.
        /// </summary>
        private static Dictionary<GameFontType, MeasuringTextBlock> _fontRulers;

        /// <summary>
        /// Runs once, before GameFont is first used. Resources.Load returns null for a missing
        /// asset, so a wrong path leaves a FontSettings with a null Font instead of failing here.
        /// </summary>
        static GameFont()
        {
            Fonts = new Dictionary<Language, Dictionary<GameFontType, FontSettings>>();

            // English
            Fonts[Language.English] = new Dictionary<GameFontType, FontSettings>();
            // The outline flag is set only on battle round start text, battle text, outlined menu
            // text and ultimate damage text.
            Fonts[Language.English][GameFontType.BattleRoundStartText]    = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Crates"), 40, true);
            Fonts[Language.English][GameFontType.BattleText]              = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Pinch"), 14, true);
            Fonts[Language.English][GameFontType.ChatText]                = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Softsquare Mono"), 18);
            Fonts[Language.English][GameFontType.FloatingText]            = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Bubble Time"), 21);
            Fonts[Language.English][GameFontType.LevelUpScreenText]       = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Skullboy Mono"), 32);
            Fonts[Language.English][GameFontType.MenuHeader]              = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Skullboy"), 32);
            Fonts[Language.English][GameFontType.MenuText]                = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Pinch"), 14);
            Fonts[Language.English][GameFontType.ListText]                = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Pinch"), 14);
            Fonts[Language.English][GameFontType.OutlinedMenuText]        = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Pinch"), 14, true);
            Fonts[Language.English][GameFontType.SmallMono]               = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Bird Seed"), 10);
            Fonts[Language.English][GameFontType.TitleScreen]             = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Skullboy"), 32);
            Fonts[Language.English][GameFontType.UltimateDamageText]      = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Roundabout"), 32, true);
            Fonts[Language.English][GameFontType.VampireProphecyGarbledText] = new FontSettings(Resources.Load<Font>("Fonts/Vampire"), 14);

            // Japanese
            Fonts[Language.Japanese] = new Dictionary<GameFontType, FontSettings>();
            // Japanese maps most types to PixelMplus fonts with their own sizes, but keeps the
            // same Roundabout and Vampire fonts as English for ultimate damage and garbled text.
            Fonts[Language.Japanese][GameFontType.BattleRoundStartText]         = new FontSettings(Resources.Load<Font>("Fonts/GenEiGothicN/GenEiGothicN-Bold"), 36, true);
            Fonts[Language.Japanese][GameFontType.BattleText]                   = new FontSettings(Resources.Load<Font>("Fonts/PixelMPlus/PixelMplus10-Regular"), 15, true);
            Fonts[Language.Japanese][GameFontType.ChatText]                     = new FontSettings(Resources.Load<Font>("Fonts/PixelMPlus/PixelMplus12-Regular"), 24);
            Fonts[Language.Japanese][GameFontType.FloatingText]                 = new FontSettings(Resources.Load<Font>("Fonts/PixelMPlus/PixelMplus10-Regular"), 15);
            Fonts[Language.Japanese][GameFontType.LevelUpScreenText]            = new FontSettings(Resources.Load<Font>("Fonts/PixelMPlus/PixelMplus10-Bold"), 20);
            Fonts[Language.Japanese][GameFontType.MenuHeader]                   = new FontSettings(Resources.Load<Font>("Fonts/PixelMPlus/PixelMplus10-Bold"), 20);
            Fonts[Language.Japanese][GameFontType.MenuText]                     = new FontSettings(Resources.Load<Font>("Fonts/PixelMPlus/PixelMplus10-Regular"), 15);
            Fonts[Language.Japanese][GameFontType.ListText]                     = new FontSettings(Resources.Load<Font>("Fonts/PixelMPlus/PixelMplus12-Regular"), 12);
            Fonts[Language.Japanese][GameFontType.OutlinedMenuText]             = new FontSettings(Resources.Load<Font>("Fonts/PixelMPlus/PixelMplus10-Regular"), 15, true);
            Fonts[Language.Japanese][GameFontType.SmallMono]                    = new FontSettings(Resources.Load<Font>("Fonts/PixelMPlus/PixelMplus10-Regular"), 10);
            Fonts[Language.Japanese][GameFontType.TitleScreen]                  = new FontSettings(Resources.Load<Font>("Fonts/PixelMPlus/PixelMplus10-Bold"), 20);
            Fonts[Language.Japanese][GameFontType.UltimateDamageText]           = new FontSettings(Resources.Load<Font>("Fonts/ChevyRay - Roundabout"), 32, true);
            Fonts[Language.Japanese][GameFontType.VampireProphecyGarbledText]   = new FontSettings(Resources.Load<Font>("Fonts/Vampire"), 15);
        }

        public static Color GetHighlightColor(HighlightColor color)
        {
            // No range check: a value past the four entries throws IndexOutOfRangeException.
            return _highlightColors[(int)color];
        }

        public static Color GetColor(SystemColor color = SystemColor.ColorDefault)
        {
            // Highlight is not read from _colors; it resolves through the player's setting into
            // _highlightColors, so the returned color follows CustomSettings.HighlightColor.
            if (color == SystemColor.Highlight)
            {
                return _highlightColors[(int)CustomSettings.HighlightColor];
            }
            // Any other value indexes _colors directly; for example int 2 selects the entry
            // commented Orange.
            return _colors[(int)color];
        }

        public static int MeasureStringWidth(string text, bool localize = false)
        {
            // Shorthand that measures with the MenuText font.
            return MeasureStringWidth(text, GameFontType.MenuText, localize);
        }

        public static int MeasureStringWidth(string text, GameFontType font, bool localize = false)
        {
            if (_fontRulers == null)
            {
                _fontRulers = new Dictionary<GameFontType, MeasuringTextBlock>();
            }

            // Makes a ruler the first time a font type is measured, and replaces one whose block
            // reports Disposed.
            if (!_fontRulers.ContainsKey(font) || _fontRulers[font].Disposed || _fontRulers[font] == null)
            {
                _fontRulers[font] = new MeasuringTextBlock(font);
            }

            // The ruler has DoNotLocalize set, so localization happens only here and only when
            // localize is true; otherwise the string is measured exactly as passed.
            _fontRulers[font].SetText(localize ? text.Localize() : text);

            // Read straight after SetText, so the preferred-size query sees the text just
            // assigned.
            return _fontRulers[font].Width;
        }

        /// <summary>
        /// TextBlock used only for sizing. It writes the raw string into its UI Text, ignoring
        /// color and parameters, and turns layout preferred sizes into integers.
        /// </summary>
        private sealed class MeasuringTextBlock : TextBlock
        {
            private RectTransform _rectTransform;

            /// <summary>
            /// Truncates the preferred height and adds 1: 13.6 gives 14, and 14.0 gives 15.
            /// </summary>
            public int Height => (int)LayoutUtility.GetPreferredHeight(_rectTransform) + 1;

            /// <summary>
            /// Halves the preferred width before truncating and adding 1: a preferred width of 41
            /// gives (int)20.5 + 1 = 21.
            /// </summary>
            public int Width => (int)(LayoutUtility.GetPreferredWidth(_rectTransform) / 2) + 1;

            /// <summary>
            /// Builds the base TextBlock with empty white text in the requested font.
            /// </summary>
            public MeasuringTextBlock(GameFontType font) :
                base(-1000, -1000, 0, string.Empty, Color.white, font)
            {
                DoNotLocalize = true;
                // Cached so each Width or Height read can query LayoutUtility without another
                // GetComponent call.
                _rectTransform = TextElement.GetComponent<RectTransform>();
            }

            /// <summary>
            /// Replaces the base SetText so that only the string changes between measurements, with
            /// no color or parameter handling.
            /// </summary>
            public override void SetText(string text, Color color, params string[] parameters)
            {
                TextElementUIIText.text = text;
            }
        }
    }
}
