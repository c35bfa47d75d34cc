/*
 * Holds the keyboard and gamepad bindings of each game button. An InputConfig starts from built-in
 * defaults, then applies a saved config over them, and each saved entry replaces both the keys and
 * the gamepad buttons of its button. Mappings are created on their first write and returned by
 * reference, so changing a returned mapping's lists changes the config itself.
 */
using System.Collections.Generic;
using Assets.Scripts.Config;
using UnityEngine;
using static Assets.Scripts.Input.GamepadMapping;

namespace Assets.Scripts.Input
{
    public static class GameMapping
    {
        /// <summary>
        /// The keyboard keys and gamepad buttons that trigger one game button.
        /// </summary>
        public class GameButtonMapping
        {
            /// <summary>
            /// These lists are created once and afterwards only cleared and refilled, so references
            /// to them stay current after a rebinding.
            /// </summary>
            public List<KeyCode> KeyboardKeyCodes { get; } = new List<KeyCode>();
            public List<GamepadButton> GamepadButtons { get; } = new List<GamepadButton>();
        }

        /// <summary>
        /// The mapping of every game button. Buttons without a mapping (Null, the debug buttons) are never down.
        /// </summary>
        public class InputConfig
        {
            /// <summary>
            /// Holds one mapping object per button, created on its first write and never removed.
            /// </summary>
            private readonly Dictionary<GameButton, GameButtonMapping> _mappings = new Dictionary<GameButton, GameButtonMapping>();

            /// <param name="savedConfig">The user's saved bindings, applied over the defaults; null for the defaults only.</param>
            public InputConfig(SavedInputConfig savedConfig = null)
            {
                // The defaults are set first so saved entries can overwrite them; a button missing
                // from the save keeps its defaults.
                SetMapping(GameButton.Action, new[] { KeyCode.Return, KeyCode.Space, KeyCode.KeypadEnter }, new[] { GamepadButton.X });
                SetMapping(GameButton.Cancel, new[] { KeyCode.Escape }, new[] { GamepadButton.Circle });
                SetMapping(GameButton.Crawl, new[] { KeyCode.LeftShift, KeyCode.RightShift }, new[] { GamepadButton.Square });
                SetMapping(GameButton.MoreInfo, new[] { KeyCode.I }, new[] { GamepadButton.Triangle });
                SetMapping(GameButton.Menu, new[] { KeyCode.Tab }, new[] { GamepadButton.Start });
                SetMapping(GameButton.Map, new[] { KeyCode.M }, new[] { GamepadButton.Select });
                SetMapping(GameButton.PageLeft, new[] { KeyCode.Q }, new[] { GamepadButton.LeftBump });
                SetMapping(GameButton.PageRight, new[] { KeyCode.E }, new[] { GamepadButton.RightBump });
                // The direction buttons also map to the matching left stick directions.
                SetMapping(GameButton.Left, new[] { KeyCode.LeftArrow }, new[] { GamepadButton.Left, GamepadButton.LeftStickLeft });
                SetMapping(GameButton.Up, new[] { KeyCode.UpArrow }, new[] { GamepadButton.Up, GamepadButton.LeftStickUp });
                SetMapping(GameButton.Right, new[] { KeyCode.RightArrow }, new[] { GamepadButton.Right, GamepadButton.LeftStickRight });
                SetMapping(GameButton.Down, new[] { KeyCode.DownArrow }, new[] { GamepadButton.Down, GamepadButton.LeftStickDown });

                if (savedConfig == null)
                {
                    return;
                }

                // If a button is saved twice, its last entry wins, because each call replaces
                // rather than appends. Each entry's arrays must be non-null, since List.AddRange
                // throws on null.
                foreach (var saved in savedConfig.InputMappings)
                {
                    SetMapping(saved.GameButton, saved.KeyboardKeys, saved.GamepadButtons);
                }
            }

            public GameButtonMapping GetMapping(GameButton button)
            {
                // Returns null rather than an empty mapping for a button never written, and unlike
                // GetOrAddMapping it never adds an entry.
                return _mappings.TryGetValue(button, out var mapping) ? mapping : null;
            }

            /// <summary>
            /// Replaces the keyboard keys of a game button.
            /// </summary>
            public void SetMapping(GameButton button, KeyCode[] keys)
            {
                // Clears and then adds, so an empty array leaves the button with no keys while
                // keeping its gamepad buttons.
                var mapping = GetOrAddMapping(button);
                mapping.KeyboardKeyCodes.Clear();
                mapping.KeyboardKeyCodes.AddRange(keys);
            }

            /// <summary>
            /// Replaces the gamepad buttons of a game button.
            /// </summary>
            public void SetMapping(GameButton button, GamepadButton[] gamepadButtons)
            {
                // Leaves the keyboard keys alone, so an empty array unbinds only the gamepad side.
                var mapping = GetOrAddMapping(button);
                mapping.GamepadButtons.Clear();
                mapping.GamepadButtons.AddRange(gamepadButtons);
            }

            /// <summary>
            /// The constructor uses this to replace both sides of one button in one call.
            /// </summary>
            private void SetMapping(GameButton button, KeyCode[] keys, GamepadButton[] gamepadButtons)
            {
                SetMapping(button, keys);
                SetMapping(button, gamepadButtons);
            }

            private GameButtonMapping GetOrAddMapping(GameButton button)
            {
                // This is the only place a mapping entry gets created.
                if (!_mappings.TryGetValue(button, out var mapping))
                {
                    mapping = new GameButtonMapping();
                    _mappings[button] = mapping;
                }

                return mapping;
            }
        }
    }
}
