/*
 * Builds an on-screen button prompt for a GameButton. It has an icon sprite for the input
 * currently bound to the button, a MenuText label beside it, and two overlay text blocks that
 * print a key name over the blank keyboard icon. The constructor creates the label first, then
 * loads the icon texture, which also records Button and the texture height. It then fills the
 * overlays and positions everything, because IconX and UpdatePosition depend on those earlier
 * steps. Every instance adds itself to a static list, so RefreshAllTooltips can re-read
 * CustomSettings.DisplayButtons and the current bindings for all tooltips at once. Dispose takes
 * an instance off that list and destroys its parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Config;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using static Assets.Scripts.Input.GameMapping;
using static Assets.Scripts.Input.GamepadMapping;
using Assets.Scripts.Text;
using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    /// <summary>
    /// _x and _y are screen pixels with y growing downward; only the icon sprite needs converting
    /// to world units, which UpdatePosition does.
    /// </summary>
    public class ButtonTooltip
    {
        /// <summary>
        /// Registry of live tooltips, created lazily by the constructor or by RefreshAllTooltips.
        /// Entries leave only through Dispose, so a tooltip that is never disposed stays referenced
        /// and keeps being refreshed.
        /// </summary>
        private static List<ButtonTooltip> _instantiatedTooltips;

        /// <summary>
        /// Set once by Dispose. It makes a second Dispose return at once and turns Refresh into a
        /// no-op afterwards.
        /// </summary>
        private bool _disposed;
        private GameObject _buttonIcon;
        private TextBlock _buttonIconTextOverlay;
        private TextBlock _buttonIconSmallTextOverlay;
        /// <summary>
        /// GetTextureForButton reassigns this too, so after construction or Refresh it names the
        /// button whose icon was loaded.
        /// </summary>
        public GameButton Button { get; private set; }
        private TextBlock _label;
        /// <summary>
        /// Label and overlay offsets assume this fixed width whatever sprite is loaded; IconWidth
        /// reports the real sprite width instead.
        /// </summary>
        public const int TOOLTIP_ICON_WIDTH = 16;
        public const int TOOLTIP_ICON_HEIGHT = 12;
        public const int TOOLTIP_ICON_PADDING = 1;
        public const int HORIZONTAL_SCREEN_PADDING = 6;
        public const int VERTICAL_SCREEN_PADDING = 2;
        public const int SPACING_BETWEEN_TOOLTIPS = 16;
        /// <summary>
        /// Pixel height of the last loaded icon texture. UpdatePosition adds it to _y to place the
        /// icon's lower edge, since Refresh anchors the sprite at its bottom-left corner.
        /// </summary>
        private int _textureHeight;
        /// <summary>
        /// True when the overlay key name has two or more characters; the Visible setter uses it to
        /// pick which overlay to show.
        /// </summary>
        private bool _showingSmallTextLabel;
        private bool _highlighted;

        public bool Highlighted
        {
            get { return _highlighted; }
            set
            {
                _highlighted = value;
                // Every assignment re-applies the alpha-blend material before tinting. Highlighted
                // gives the tint (0, 0.62, 0.69); otherwise all three channels are 0.5 grey.
                _buttonIcon.GetComponent<SpriteRenderer>().material = GameScreen.Instance.AlphaBlendMaterial;
                _buttonIcon.SetSpriteColor(_highlighted ? 0f : 0.5f, _highlighted ? 0.62f : 0.5f, _highlighted ? 0.69f : 0.5f, 1f);

                if (_label != null)
                {
                    // Both states overwrite the label colour, so a fontColor passed to the
                    // constructor is replaced the first time Highlighted is assigned.
                    _label.SetColor(GameFont.GetColor(_highlighted ? SystemColor.ColorFriendly : SystemColor.ColorDefault));
                }
                if (_buttonIconTextOverlay != null)
                {
                    _buttonIconTextOverlay.SetColor(GameFont.GetColor(_highlighted ? SystemColor.ColorFriendly : SystemColor.ColorDefault));
                }
                if (_buttonIconSmallTextOverlay != null)
                {
                    _buttonIconSmallTextOverlay.SetColor(GameFont.GetColor(_highlighted ? SystemColor.ColorFriendly : SystemColor.ColorDefault));
                }
            }
        }

        private bool _rightAligned;
        private int _x;
        public int X
        {
            get { return _x; }
            set
            {
                _x = value;
                UpdatePosition();
            }
        }
        private int _y;
        public int Y
        {
            get { return _y; }
            set
            {
                _y = value;
                UpdatePosition();
            }
        }

        /// <summary>
        /// Right-aligned, the icon sits left of the label with a 1-pixel gap. For example, _x 320
        /// and label width 40 give 320 - 40 - 1 - 16 = 263, so the icon spans 263–278 and the label
        /// starts at 280. Left-aligned, the icon starts at _x.
        /// </summary>
        private int IconX => _rightAligned ? _x - _label.TextWidth - TOOLTIP_ICON_PADDING - TOOLTIP_ICON_WIDTH : _x;

        /// <summary>
        /// Keyboard mode lowers the icon one extra pixel in UpdatePosition. It is also the only
        /// mode in which SetButtonTextOverlay writes key text.
        /// </summary>
        protected bool IsKeyboardMode => CustomSettings.DisplayButtons == GamepadLayoutType.Keyboard;

        /// <summary>
        /// Width in pixels of the sprite's rect, read from the current sprite.
        /// </summary>
        public int IconWidth => (int)_buttonIcon.GetComponent<SpriteRenderer>().sprite.rect.width;
        /// <summary>
        /// Sum of label and icon width only; the 1-pixel gap between them is not counted, so a
        /// 40-pixel label with a 16-pixel icon reports 56.
        /// </summary>
        public int Width => _label.TextWidth + IconWidth;

        public bool Visible
        {
            // Reads only the label's state; the setter is what keeps the other parts in line with
            // it.
            get { return _label.Visible; }
            set
            {
                if (_label != null)
                {
                    _label.Visible = value;
                }
                if (_buttonIcon != null)
                {
                    _buttonIcon.SetActive(value);
                }
                if (_buttonIconTextOverlay != null)
                {
                    // At most one overlay is shown. The small one is used for names of two or more
                    // characters, the large one otherwise, and neither is shown while the tooltip
                    // is hidden.
                    _buttonIconTextOverlay.Visible = value && !_showingSmallTextLabel;
                }
                if (_buttonIconSmallTextOverlay != null)
                {
                    _buttonIconSmallTextOverlay.Visible = value && _showingSmallTextLabel;
                }
            }
        }

        /// <summary>
        /// Set only by the alignment constructor. Tooltips built from coordinates keep the enum's
        /// default value, and ChangeLabel reads that value to decide whether to move X.
        /// </summary>
        private HorizontalAlignment _horizontalAlignment;

        public ButtonTooltip(
            HorizontalAlignment horizontalAlignment,
            VerticalAlignment verticalAlignment,
            int z,
            GameButton button,
            string label)
            : this(horizontalAlignment, verticalAlignment, z, button, label, null, false)
        {
        }

        /// <summary>
        /// Any value but Left maps to x 320 and any value but Bottom maps to y 226; Top and the
        /// rest use VERTICAL_SCREEN_PADDING, which is 2. Only Right makes the tooltip
        /// right-aligned, so a Right tooltip's label ends at x 320 with the icon to its left.
        /// </summary>
        public ButtonTooltip(
            HorizontalAlignment horizontalAlignment,
            VerticalAlignment verticalAlignment,
            int z,
            GameButton button,
            string label,
            Color? fontColor,
            bool noTextShadow)
            : this(
                horizontalAlignment == HorizontalAlignment.Left ? 0 : 320,
                verticalAlignment == VerticalAlignment.Bottom ? 226 : VERTICAL_SCREEN_PADDING,
                z,
                button,
                label,
                fontColor,
                noTextShadow,
                horizontalAlignment == HorizontalAlignment.Right)
        {
            // Assigned after the chained constructor has already positioned everything, so nothing
            // during construction sees this value.
            _horizontalAlignment = horizontalAlignment;
        }

        /// <summary>
        /// Default colour with text shadow on (noTextShadow false); rightAligned is optional.
        /// </summary>
        public ButtonTooltip(
            int x,
            int y,
            int z,
            GameButton button,
            string label,
            bool rightAligned = false)
            : this(x, y, z, button, label, null, false, rightAligned)
        {
        }

        /// <summary>
        /// Custom colour, always left-aligned, with noTextShadow false.
        /// </summary>
        public ButtonTooltip(
            int x,
            int y,
            int z,
            GameButton button,
            string label,
            Color? fontColor)
            : this(x, y, z, button, label, fontColor, false, false)
        {
        }

        /// <summary>
        /// Order matters here: the label must exist before anything reads IconX, and the texture
        /// must be loaded before UpdatePosition reads _textureHeight.
        /// </summary>
        public ButtonTooltip(
            int x,
            int y,
            int z,
            GameButton button,
            string label,
            Color? fontColor,
            bool noTextShadow,
            bool rightAligned = false)
        {
            // Registration happens before any part is built, so a constructor that throws still
            // leaves this instance in the list.
            if (_instantiatedTooltips == null) _instantiatedTooltips = new List<ButtonTooltip>();
            _instantiatedTooltips.Add(this);
            _x = x;
            _y = y;
            _rightAligned = rightAligned;

            // A null fontColor becomes the system default colour.
            if (!fontColor.HasValue) fontColor = GameFont.GetColor(SystemColor.ColorDefault);

            // The x function receives the label text. Right-aligned, the text ends at _x: with _x
            // 320 and a measured width of 40 it starts at 280. Otherwise it starts 17 pixels right
            // of _x, past the 16-pixel icon and the 1-pixel gap. The y of 0 is replaced by
            // UpdatePosition.
            _label = new TextBlock(
                s => _rightAligned ? _x - GameFont.MeasureStringWidth(s, false) : _x + TOOLTIP_ICON_PADDING + TOOLTIP_ICON_WIDTH,
                0,
                z,
                label,
                fontColor.Value,
                GameFontType.MenuText,
                noTextShadow
            );

            // Besides returning the texture, this sets Button and _textureHeight.
            Texture2D texture = GetTextureForButton(button);
            // Created at 0,0 and moved into place by UpdatePosition.
            _buttonIcon = SpriteUtility.CreateSprite(
                0,
                0,
                z,
                texture,
                null,
                "ButtonIcons"
            );
            // Large overlay for single-character key names, 5 pixels into the icon and one layer
            // above it; empty until SetButtonTextOverlay fills it.
            _buttonIconTextOverlay = new TextBlock(
                s => IconX + 5,
                0,
                z + 1,
                string.Empty,
                GameFont.GetColor(SystemColor.ColorDefault),
                GameFontType.MenuText,
                true
            );
            // Small mono overlay for key names of two or more characters, 2 pixels into the icon.
            _buttonIconSmallTextOverlay = new TextBlock(
                s => IconX + 2,
                0,
                z + 1,
                string.Empty,
                GameFont.GetColor(SystemColor.ColorDefault),
                GameFontType.SmallMono,
                true
            );
            _buttonIconTextOverlay.DoNotLocalize = true;
            _buttonIconSmallTextOverlay.DoNotLocalize = true;
            // Fills the overlay text and picks the visible overlay before UpdatePosition sets
            // their Y.
            SetButtonTextOverlay();
            UpdatePosition();
        }

        /// <summary>
        /// Produces the short name printed on the blank keyboard icon. Keypad digits and operators
        /// reuse the main-row symbols, and left and right modifiers share one name.
        /// </summary>
        private string GetDisplayNameForKeyCode(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.Alpha0: return "0";
                case KeyCode.Alpha1: return "1";
                case KeyCode.Alpha2: return "2";
                case KeyCode.Alpha3: return "3";
                case KeyCode.Alpha4: return "4";
                case KeyCode.Alpha5: return "5";
                case KeyCode.Alpha6: return "6";
                case KeyCode.Alpha7: return "7";
                case KeyCode.Alpha8: return "8";
                case KeyCode.Alpha9: return "9";
                case KeyCode.Ampersand: return "&";
                case KeyCode.Asterisk: return "*";
                case KeyCode.At: return "@";
                case KeyCode.BackQuote: return "`";
                case KeyCode.Backslash: return @"\";
                case KeyCode.CapsLock: return "Caps";
                case KeyCode.Caret: return "^";
                case KeyCode.Colon: return ":";
                case KeyCode.Comma: return ",";
                case KeyCode.Dollar: return "$";
                case KeyCode.DoubleQuote: return "\"";
                case KeyCode.DownArrow: return "Down";
                case KeyCode.Equals: return "=";
                case KeyCode.Escape: return "Esc";
                case KeyCode.Exclaim: return "!";
                case KeyCode.Greater: return ">";
                case KeyCode.Hash: return "#";
                case KeyCode.Keypad0: return "0";
                case KeyCode.Keypad1: return "1";
                case KeyCode.Keypad2: return "2";
                case KeyCode.Keypad3: return "3";
                case KeyCode.Keypad4: return "4";
                case KeyCode.Keypad5: return "5";
                case KeyCode.Keypad6: return "6";
                case KeyCode.Keypad7: return "7";
                case KeyCode.Keypad8: return "8";
                case KeyCode.Keypad9: return "9";
                case KeyCode.KeypadDivide: return "/";
                case KeyCode.KeypadEnter: return "Enter";
                case KeyCode.KeypadEquals: return "=";
                case KeyCode.KeypadMinus: return "-";
                case KeyCode.KeypadMultiply: return "*";
                case KeyCode.KeypadPeriod: return ".";
                case KeyCode.KeypadPlus: return "+";
                case KeyCode.LeftAlt: return "Alt";
                case KeyCode.LeftArrow: return "Left";
                case KeyCode.LeftBracket: return "[";
                case KeyCode.LeftControl: return "Ctrl";
                case KeyCode.LeftParen: return "(";
                case KeyCode.LeftShift: return "Shift";
                case KeyCode.Less: return "<";
                case KeyCode.Period: return ".";
                case KeyCode.Plus: return "+";
                case KeyCode.Question: return "?";
                case KeyCode.Quote: return "'";
                case KeyCode.RightAlt: return "Alt";
                case KeyCode.RightArrow: return "Right";
                case KeyCode.RightBracket: return "]";
                case KeyCode.RightControl: return "Ctrl";
                case KeyCode.RightParen: return ")";
                case KeyCode.RightShift: return "Shift";
                case KeyCode.Semicolon: return ";";
                case KeyCode.Slash: return "/";
                case KeyCode.Underscore: return "_";
                case KeyCode.UpArrow: return "Up";
                case KeyCode.Return:
                    return "Enter";
                // Any unlisted key shows its enum name cut to three characters: Tab stays "Tab",
                // F12 stays "F12", and Backspace becomes "Bac".
                default:
                    string result = key.ToString();
                    if (result.Length > 3)
                    {
                        result = result.Substring(0, 3);
                    }
                    return result;
            }
        }

        /// <summary>
        /// Each part is null-checked before use, and the X and Y setters run this on every change.
        /// It reads IconX, so the label must already exist.
        /// </summary>
        private void UpdatePosition()
        {
            if (_label != null)
            {
                // Label and large overlay sit 3 pixels below _y, the small overlay 4 pixels below.
                _label.Y = _y + 3;
            }
            if (_buttonIcon != null)
            {
                int padding = IsKeyboardMode ? 2 : TOOLTIP_ICON_PADDING;
                // Pixels become world units at 16 per unit, and y is measured down from 15. For
                // example, IconX 263 gives x 16.4375; _y 2 with texture height 12 and padding 1
                // gives 15 - 15 × 0.0625 = 14.0625.
                Vector2 targetPosition = new Vector2(IconX * 0.0625f, (_y + _textureHeight + padding) * -0.0625f + 15f);
                _buttonIcon.transform.position = targetPosition;
            }
            if (_buttonIconTextOverlay != null)
            {
                _buttonIconTextOverlay.Y = _y + 3;
            }
            if (_buttonIconSmallTextOverlay != null)
            {
                _buttonIconSmallTextOverlay.Y = _y + 4;
            }
        }

        /// <summary>
        /// Chooses a sprite name from the first binding for the current display layout and loads it
        /// from Icons/Buttons. As side effects it stores the button and the texture height, so
        /// every caller gets those updated too.
        /// </summary>
        private Texture2D GetTextureForButton(GameButton button)
        {
            Button = button;
            string sprite = "";
            GamepadLayoutType layoutType = CustomSettings.DisplayButtons;

            var mapping = GameInput.Instance.InputManager.GetGameButtonMapping(button);
            // A button with no mapping shows the spacebar icon in every layout.
            if (mapping == null)
            {
                sprite = "KeyboardIcon_Spacebar";
            }
            else
            {
                // Only the first key code counts. Keys without a dedicated icon get the blank
                // icon, which SetButtonTextOverlay then labels with the key name.
                if (layoutType == GamepadLayoutType.Keyboard)
                {
                    // display keyboard
                    switch (mapping.KeyboardKeyCodes.FirstOrDefault())
                    {
                        case KeyCode.LeftShift:
                        case KeyCode.RightShift:
                            sprite = "KeyboardIcon_Shift";
                            break;
                        case KeyCode.LeftAlt:
                        case KeyCode.RightAlt:
                            sprite = "KeyboardIcon_Alt";
                            break;
                        case KeyCode.Space:
                            sprite = "KeyboardIcon_Spacebar";
                            break;
                        case KeyCode.UpArrow:
                            sprite = "KeyboardIcon_UpArrow";
                            break;
                        case KeyCode.DownArrow:
                            sprite = "KeyboardIcon_DownArrow";
                            break;
                        case KeyCode.LeftArrow:
                            sprite = "KeyboardIcon_LeftArrow";
                            break;
                        case KeyCode.RightArrow:
                            sprite = "KeyboardIcon_RightArrow";
                            break;
                        case KeyCode.KeypadEnter:
                        case KeyCode.Return:
                            sprite = "KeyboardIcon_Enter";
                            break;
                        default:
                            sprite = "KeyboardIcon_Blank";
                            break;
                    }
                }
                else
                {
                    // display buttons
                    switch (mapping.GamepadButtons.FirstOrDefault())
                    {
                        // Face buttons are matched by position across layouts: PlayStation X, Xbox
                        // A and Switch B share a case, as do Square/X/Y, Triangle/Y/X and
                        // Circle/B/A.
                        case GamepadButton.X:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Playstation_X";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_A";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_B";
                            break;
                        case GamepadButton.Square:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Playstation_Square";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_X";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_Y";
                            break;
                        case GamepadButton.Triangle:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Playstation_Triangle";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_Y";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_X";
                            break;
                        case GamepadButton.Circle:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Playstation_Circle";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_B";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_A";
                            break;
                        case GamepadButton.LeftBump:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_LeftBump";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_LeftBump";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_LeftBump";
                            break;
                        case GamepadButton.RightBump:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_RightBump";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_RightBump";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_RightBump";
                            break;
                        case GamepadButton.LeftTrigger:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_LeftTrigger";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_LeftTrigger";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_LeftTrigger";
                            break;
                        case GamepadButton.RightTrigger:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_RightTrigger";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_RightTrigger";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_RightTrigger";
                            break;
                        case GamepadButton.Select:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Playstation_Select";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_Select";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_Select";
                            break;
                        case GamepadButton.Start:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Playstation_Start";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_Start";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_Start";
                            break;
                        // Stick directions and stick presses use the same joystick icons in all
                        // three layouts, and left and right sticks are not told apart.
                        case GamepadButton.LeftStickDown:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Joystick_Down";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Joystick_Down";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Joystick_Down";
                            break;
                        case GamepadButton.LeftStickLeft:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Joystick_Left";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Joystick_Left";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Joystick_Left";
                            break;
                        case GamepadButton.LeftStickUp:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Joystick_Up";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Joystick_Up";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Joystick_Up";
                            break;
                        case GamepadButton.LeftStickRight:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Joystick_Right";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Joystick_Right";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Joystick_Right";
                            break;
                        case GamepadButton.RightStickDown:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Joystick_Down";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Joystick_Down";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Joystick_Down";
                            break;
                        case GamepadButton.RightStickLeft:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Joystick_Left";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Joystick_Left";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Joystick_Left";
                            break;
                        case GamepadButton.RightStickUp:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Joystick_Up";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Joystick_Up";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Joystick_Up";
                            break;
                        case GamepadButton.RightStickRight:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Joystick_Right";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Joystick_Right";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Joystick_Right";
                            break;
                        case GamepadButton.LeftStick:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Joystick_Press";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Joystick_Press";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Joystick_Press";
                            break;
                        case GamepadButton.RightStick:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Joystick_Press";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Joystick_Press";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Joystick_Press";
                            break;
                        case GamepadButton.Left:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Playstation_Left";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_Left";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_Left";
                            break;
                        case GamepadButton.Right:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Playstation_Right";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_Right";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_Right";
                            break;
                        case GamepadButton.Up:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Playstation_Up";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_Up";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_Up";
                            break;
                        case GamepadButton.Down:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Playstation_Down";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_Down";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_Down";
                            break;
                        // Unlisted gamepad buttons fall back to the same icons as GamepadButton.X.
                        default:
                            if (layoutType == GamepadLayoutType.Playstation) sprite = "ButtonIcon_Playstation_X";
                            if (layoutType == GamepadLayoutType.Xbox) sprite = "ButtonIcon_Xbox_A";
                            if (layoutType == GamepadLayoutType.Switch) sprite = "ButtonIcon_Switch_B";
                            break;
                    }
                }
            }

            Texture2D texture = ResourceUtility.LoadTexture("Icons/Buttons", sprite);

            // Stored so the next UpdatePosition offsets by the new icon's height.
            _textureHeight = texture.height;
            return texture;
        }

        /// <summary>
        /// Rebuilds the icon for Button under the current settings, then the overlay text, position
        /// and visibility. UpdatePosition comes after the reload because it reads the new
        /// _textureHeight.
        /// </summary>
        private void Refresh()
        {
            if (_disposed) return;
            Texture2D texture = GetTextureForButton(Button);
            // Anchored at its bottom-left (Vector2.zero) at 16 pixels per unit, which matches the
            // 0.0625 factor UpdatePosition applies to pixel coordinates.
            _buttonIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(
                texture,
                new Rect(0, 0, texture.width, texture.height),
                Vector2.zero,
                16.0f
            );

            SetButtonTextOverlay();
            UpdatePosition();
            // SetButtonTextOverlay switches one overlay on regardless of the tooltip's state.
            // Reassigning Visible hides that overlay again if the tooltip was hidden.
            Visible = Visible; // Calls the setter to ensure consistency of values.
        }

        /// <summary>
        /// Writes key text only in keyboard mode and only for keys without a dedicated icon. The
        /// skipped keys match the ones GetTextureForButton gives their own sprite, so the text
        /// lands on the blank icon.
        /// </summary>
        private void SetButtonTextOverlay()
        {
            GameButtonMapping mapping = GameInput.Instance.InputManager.GetGameButtonMapping(Button);

            string text = string.Empty;
            if (mapping != null && CustomSettings.DisplayButtons == GamepadLayoutType.Keyboard)
            {
                // An empty key list yields default(KeyCode), which is not among the skipped cases
                // and so goes through the name lookup.
                KeyCode key = mapping.KeyboardKeyCodes.FirstOrDefault();
                switch (key)
                {
                    case KeyCode.Space:
                    case KeyCode.UpArrow:
                    case KeyCode.DownArrow:
                    case KeyCode.LeftArrow:
                    case KeyCode.RightArrow:
                    case KeyCode.Return:
                    case KeyCode.KeypadEnter:
                    case KeyCode.LeftShift:
                    case KeyCode.RightShift:
                    case KeyCode.LeftAlt:
                    case KeyCode.RightAlt:
                        break;
                    default:
                        text = GetDisplayNameForKeyCode(key);
                        break;
                }
            }

            _buttonIconTextOverlay.SetText(text);
            _buttonIconSmallTextOverlay.SetText(text);
            // Text length decides the overlay: "Q" uses the large one and "Esc" the small one.
            // Empty text, in gamepad mode or for keys with an icon, leaves the large overlay
            // visible but blank.
            _showingSmallTextLabel = text.Length > 1;
            _buttonIconTextOverlay.Visible = text.Length <= 1;
            _buttonIconSmallTextOverlay.Visible = text.Length > 1;
        }

        /// <summary>
        /// Refresh returns early after Dispose, so on a disposed tooltip only Button changes.
        /// </summary>
        public void ChangeButton(GameButton button)
        {
            Button = button;
            Refresh();
        }

        public void ChangeLabel(string text)
        {
            if (_label == null) return;

            _label.SetText(text);

            // Both leaves positioning to the caller; the label's x function still re-measures the
            // new text.
            if (_horizontalAlignment == HorizontalAlignment.Both) return;

            // Right moves X to 297 minus the new text's width, so a 50-pixel label gives X 247.
            // Any other alignment moves X to -2. Setting X re-runs UpdatePosition.
            X = _horizontalAlignment == HorizontalAlignment.Right ? 
                297 - GameFont.MeasureStringWidth(text, GameFontType.MenuText, true) : 
                -VERTICAL_SCREEN_PADDING;
        }

        /// <summary>
        /// Re-reads bindings and CustomSettings.DisplayButtons for every registered tooltip.
        /// Disposed tooltips are already off the list, and Refresh does not change it, so indexing
        /// is stable.
        /// </summary>
        public static void RefreshAllTooltips()
        {
            if (_instantiatedTooltips == null) _instantiatedTooltips = new List<ButtonTooltip>();
            for (int i = 0; i < _instantiatedTooltips.Count; i++)
            {
                _instantiatedTooltips[i].Refresh();
            }
        }

        /// <summary>
        /// Tears down all parts once; later calls return at once.
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;

            _disposed = true;

            // Removed before the parts are destroyed, so RefreshAllTooltips cannot reach an icon
            // that is being destroyed.
            _instantiatedTooltips.Remove(this);
            if (_buttonIcon != null)
            {
                UnityEngine.Object.Destroy(_buttonIcon);
            }

            if (_buttonIconTextOverlay != null)
            {
                _buttonIconTextOverlay.Dispose();
            }

            if (_buttonIconSmallTextOverlay != null)
            {
                _buttonIconSmallTextOverlay.Dispose();
            }

            if (_label != null)
            {
                _label.Dispose();
            }
        }
    }
}
