/*
 * A row in the hotkey settings list that shows a command name and its bound button, and lets the
 * user rebind it. BeginWaitingForInput arms capture for either keyboard or gamepad and starts a
 * four-second window. Update, called each frame, first runs a post-bind cooldown, then an input
 * cooldown, then the binding timeout. It then takes the first key or pad button that is down,
 * writes the mapping, saves the config and refreshes all button tooltips. The SetText overloads do
 * nothing.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Config;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Utilities;
using System;
using System.Linq;

namespace Assets.Scripts.UI.Controls
{
    public class HotkeyListItem : IListItemDisplay
    {
        public int Opacity { get; set; }

        public UnityEngine.GameObject TextGameObject { get; private set; }

        private Func<string, int> _x;
        public void SetX(Func<string, int> x)
        {
            _x = x;
        }

        private float _y;
        public float Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
                _commandText.Y = value;
                // The button tooltip sits 3 pixels above the text line, the same offset the
                // constructor uses.
                _boundButton.Y = (int)value - 3;
            }
        }

        public int Width { get; private set; }
        public int TextHeight { get; private set; }

        private TextBlock _commandText;
        private GameButton _gameButton { get; set; }
        private ButtonTooltip _boundButton;
        private UnityEngine.KeyCode _keyboardKey { get; set; }
        private Input.GamepadMapping.GamepadButton _gamepadButton { get; set; }

        /// <summary>
        /// Counted down in seconds by GameTime.DeltaTime in Update.
        /// </summary>
        private const float BUTTON_BINDING_TIME_ALLOWED = 4; // 4 seconds

        private bool _waitingForKeyboardKey = false;
        private bool _waitingForGamepadButton = false;
        /// <summary>
        /// While positive, Update reads no input. It is set to 0.1 when capture is armed and to
        /// 0.25 after a bind.
        /// </summary>
        private float _inputCooldown = 0;
        /// <summary>
        /// After a bind, this keeps the waiting flags set, and so WaitingForInput true, for 0.25
        /// seconds before clearing them.
        /// </summary>
        private float _postBindCooldown;
        private float _buttonBindingTimeRemaining = 0;

        public bool WaitingForInput
        {
            get
            {
                return _waitingForGamepadButton || _waitingForKeyboardKey;
            }
        }

        public bool Active { get; set; }
        public bool Readonly { get; private set; }
        private Windows.HotkeyListWindow _parentList;

        public bool Visible
        {
            get
            {
                return _commandText.Visible;
            }
            set
            {
                _commandText.Visible = value;
                _boundButton.Visible = value;
            }
        }

        public HotkeyListItem(int x, int y, Windows.HotkeyListWindow parentList, GameButton button, UnityEngine.Color color, bool cannotEdit)
        {
            _x = (s) => x;
            _y = y;
            _gameButton = button;
            _parentList = parentList;
            Readonly = cannotEdit;

            int z = 32503;
            _commandText = new TextBlock(x, y, z, button.GetDescription(), color);

            // The bound-button column starts 80 pixels to the right of the command name.
            x += 80;
            _boundButton = new ButtonTooltip(x, y - 3, z, _gameButton, string.Empty);
        }

        public void SetColor(UnityEngine.Color color)
        {
            _commandText.SetColor(color);

            // use this as a proxy for "Am I highlighted?"
            bool highlighted = color == GameFont.GetColor(SystemColor.Highlight) || color == GameFont.GetColor(SystemColor.DisabledAndHighlighted);
            // Any color other than the two highlight colors clears the tooltip's highlight.
            _boundButton.Highlighted = highlighted;
        }

        public void SetText(string text, SystemColor color, params string[] parameters)
        {
            // not applicable
        }

        public void SetText(string text, UnityEngine.Color color, params string[] parameters)
        {
            // not applicable
        }

        public void RefreshButton()
        {
            ButtonTooltip.RefreshAllTooltips();
        }

        public void BeginWaitingForInput(bool isKeyboard)
        {
            // The timeout restarts even when the cooldown below blocks arming, so a call made
            // during the cooldown only resets the timer and leaves the waiting flags unchanged.
            _buttonBindingTimeRemaining = BUTTON_BINDING_TIME_ALLOWED;

            if (_inputCooldown > 0)
            {
                return;
            }

            _inputCooldown = 0.1f;

            // Only one device is listened to at a time. The tooltip stays hidden until a binding
            // lands or the timeout runs out.
            _waitingForKeyboardKey = isKeyboard;
            _waitingForGamepadButton = !isKeyboard;
            _boundButton.Visible = false;
        }

        public void Update()
        {
            // The post-bind cooldown blocks all other work, including the input cooldown's
            // countdown. For this reason, after a bind, input is not read again for 0.25 + 0.25 =
            // 0.5 seconds.
            if (_postBindCooldown > 0)
            {
                _postBindCooldown -= GameTime.DeltaTime;

                if (_postBindCooldown <= 0)
                {
                    _waitingForKeyboardKey = false;
                    _waitingForGamepadButton = false;
                }

                return;
            }

            if (_inputCooldown > 0)
            {
                _inputCooldown -= GameTime.DeltaTime;

                return;
            }

            // If the four seconds run out with no input, waiting ends and the old binding's
            // tooltip is shown again.
            if (_buttonBindingTimeRemaining > 0)
            {
                _buttonBindingTimeRemaining -= GameTime.DeltaTime;

                if (_buttonBindingTimeRemaining <= 0)
                {
                    _waitingForKeyboardKey = false;
                    _waitingForGamepadButton = false;
                    _boundButton.Visible = true;
                }
            }

            bool haveNewKeyMapping = false;
            if (_waitingForKeyboardKey)
            {
                var keysTriggered = GameInput.Instance.GetAllKeysDown();

                if (keysTriggered.Any())
                {
                    // When several keys are down in the same frame, only the first one reported is
                    // bound.
                    _keyboardKey = keysTriggered.First();
                    GameInput.Instance.InputManager.SetGameButtonMapping(_gameButton, _keyboardKey, null);
                    haveNewKeyMapping = true;
                }
            }
            else if (_waitingForGamepadButton)
            {
                System.Collections.Generic.IList<Input.GamepadMapping.GamepadButton> padButtonsTriggered = GameInput.Instance.GetAllGamepadButtonsDown();

                if (padButtonsTriggered.Any())
                {
                    _gamepadButton = padButtonsTriggered.First();
                    GameInput.Instance.InputManager.SetGameButtonMapping(_gameButton, null, _gamepadButton);
                    haveNewKeyMapping = true;
                }
            }

            // After a bind, the config is saved, this row's tooltip is shown again and every
            // tooltip is refreshed so that others showing this button update. Both cooldowns then
            // restart.
            if (haveNewKeyMapping)
            {
                CustomSettings.SaveCurrentConfigSettings();
                _boundButton.Visible = true;
                ButtonTooltip.RefreshAllTooltips();
                _inputCooldown = 0.25f;
                _postBindCooldown = 0.25f;
            }
        }

        public void Dispose()
        {
            _commandText.Dispose();
            _boundButton.Dispose();
        }
    }
}
