/*
 * Wraps Rewired player 0 and the on-screen touch joystick and four touch buttons found under the
 * GameManager's input canvas. It turns GamepadButton queries into Rewired action reads and decides
 * when the touch controls are shown. The constructor looks up the canvas objects and components
 * once. The Hide and Anchor properties hold the user's preferences, while TriggerDisplay calls
 * open a timed display window that Update counts down each frame with GameTime.DeltaTime. When a
 * window expires, a control is hidden only if its hide preference is set; after that, Update keeps
 * each button image in step with its TouchButton visibility. EnableTouchControls and
 * DisableTouchControls switch the whole canvas and push preferences back into the components.
 */
using Assets.Scripts.Config;
using Assets.Scripts.Game;
using static Assets.Scripts.Input.GameMapping;
using static Assets.Scripts.Input.GamepadMapping;
using UnityEngine;
using Rewired;
using Rewired.ComponentControls;
using Rewired.Data;

namespace Assets.Scripts.Input
{
    public class RewiredInputDevice
    {
        public bool WasTouchButtonPressed { get; private set; }

        /// <summary>
        /// Rewired action ids passed to the player by GetButton. The pairing with GamepadButton
        /// lives only in the switch there, and the ids are not in enum order, so match each id to
        /// its case by name, not by position.
        /// </summary>
        const int
            BUTTON_ID_TRIANGLE = 0,
            BUTTON_ID_CIRCLE = 1,
            BUTTON_ID_X = 2,
            BUTTON_ID_SQUARE = 3,
            BUTTON_ID_DPAD_LEFT = 4,
            BUTTON_ID_DPAD_RIGHT = 7,
            BUTTON_ID_DPAD_UP = 9,
            BUTTON_ID_DPAD_DOWN = 10,
            BUTTON_ID_LEFTSTICK_LEFT = 12,
            BUTTON_ID_LEFTSTICK_RIGHT = 17,
            BUTTON_ID_LEFTSTICK_UP = 15,
            BUTTON_ID_LEFTSTICK_DOWN = 14,
            BUTTON_ID_LEFTSTICK = 20,
            BUTTON_ID_RIGHTSTICK_LEFT = 16,
            BUTTON_ID_RIGHTSTICK_RIGHT = 13,
            BUTTON_ID_RIGHTSTICK_UP = 19,
            BUTTON_ID_RIGHTSTICK_DOWN = 18,
            BUTTON_ID_RIGHTSTICK = 21,
            BUTTON_ID_LEFTTRIGGER = 22,
            BUTTON_ID_LEFTBUMP = 23,
            BUTTON_ID_RIGHTTRIGGER = 24,
            BUTTON_ID_RIGHTBUMP = 25,
            BUTTON_ID_SELECT = 26,
            BUTTON_ID_START = 27;

        /// <summary>
        /// Rewired player 0. It stays null when Rewired is off or ReInput has no players; GetButton
        /// reads it only after checking UseRewired.
        /// </summary>
        Rewired.Player _player;
        bool _anchorTouchJoystick;

        bool _hideTouchJoystick;
        bool _hideTouchButtons;

        GameObject _inputCanvas;
        GameObject _touchJoystickObject;
        TouchJoystick _touchJoystick;

        GameObject _xButton;
        GameObject _squareButton;
        GameObject _circleButton;
        GameObject _triangleButton;

        TouchButton _xTouchButton;
        TouchButton _squareTouchButton;
        TouchButton _circleTouchButton;
        TouchButton _triangleTouchButton;

        GameObject _xButtonImage;
        GameObject _squareButtonImage;
        GameObject _circleButtonImage;
        GameObject _triangleButtonImage;

        /// <summary>
        /// Seconds left in the joystick's forced-display window; zero or below means no window is
        /// open.
        /// </summary>
        float _timeToDisplayJoystick;
        private const float JOYSTICK_DISPLAY_TIME = 1; // seconds that the touch joystick is displayed
        /// <summary>
        /// Seconds left in the buttons' forced-display window; while it is positive, Update skips
        /// the image sync.
        /// </summary>
        float _timeToDisplayButtons;
        private const float BUTTON_DISPLAY_TIME = 2; // seconds that the touch buttons are displayed
        /// <summary>
        /// Set by DisableTouchControls. While true, Update does nothing and the AnchorTouchJoystick
        /// setter only stores its value.
        /// </summary>
        bool _touchControlsDisabled;

        public bool AnchorTouchJoystick {
            get {
                return _anchorTouchJoystick;
            }
            set {
                _anchorTouchJoystick = value;

                // When controls are disabled, only the stored value changes; EnableTouchControls
                // reapplies it later.
                if (_touchControlsDisabled)
                    return;

                // An anchored joystick no longer moves to where the screen is touched, and it is
                // snapped back to its default position at once.
                _touchJoystick.moveToTouchPosition = !value;
                _touchJoystick.ReturnToDefaultPosition(true);
            }
        }

        public bool HideTouchJoystick {
            get {
                return _hideTouchJoystick;
            }
            set {
                // True lets the joystick hide when idle but does not hide it now; false forces it
                // visible immediately.
                _hideTouchJoystick = value;

                _touchJoystick.hideWhenIdle = value;
                if (!_hideTouchJoystick)
                {
                    _touchJoystick.visible = true;
                }
            }
        }

        public bool HideTouchButtons {
            get {
                return _hideTouchButtons;
            }
            set {
                _hideTouchButtons = value;

                _xTouchButton.hideWhenIdle = value;
                _squareTouchButton.hideWhenIdle = value;
                _circleTouchButton.hideWhenIdle = value;
                _triangleTouchButton.hideWhenIdle = value;

                if (!value)
                {
                    _xTouchButton.visible = true;
                    _squareTouchButton.visible = true;
                    _circleTouchButton.visible = true;
                    _triangleTouchButton.visible = true;
                }
                else
                {
                    // Unlike the joystick, true hides all four buttons and their images at once
                    // and cancels any open display window.
                    TriggerHideButtons();
                }
            }
        }

        /// <summary>
        /// Finds objects by fixed hierarchy names, so a renamed child makes Find return null and
        /// the next member access throw. The canvas is active only when touch input is enabled for
        /// the platform.
        /// </summary>
        public RewiredInputDevice()
        {
            if (PlatformSettings.UseRewired && ReInput.players != null)
            {
                _player = ReInput.players.GetPlayer(0);
            }

            var gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            _inputCanvas = gameManager.InputCanvas;
            _inputCanvas.SetActive(PlatformSettings.EnableTouchInput);
            _touchJoystickObject = _inputCanvas.transform.Find("Touch Controller").Find("Touch Joystick").gameObject;
            _touchJoystick = _touchJoystickObject.GetComponent<TouchJoystick>();

            var buttonsTransform = _inputCanvas.transform.Find("Touch Controller").transform.Find("Buttons");
            _xButton = buttonsTransform.transform.Find("X").gameObject;
            _squareButton = buttonsTransform.transform.Find("Square").gameObject;
            _circleButton = buttonsTransform.transform.Find("Triangle").gameObject;
            _triangleButton = buttonsTransform.transform.Find("Circle").gameObject;

            _xButtonImage = _xButton.transform.Find("Image").gameObject;
            _squareButtonImage = _squareButton.transform.Find("Image").gameObject;
            _circleButtonImage = _circleButton.transform.Find("Image").gameObject;
            _triangleButtonImage = _triangleButton.transform.Find("Image").gameObject;

            _xTouchButton = _xButton.GetComponent<TouchButton>();
            _squareTouchButton = _squareButton.GetComponent<TouchButton>();
            _circleTouchButton = _circleButton.GetComponent<TouchButton>();
            _triangleTouchButton = _triangleButton.GetComponent<TouchButton>();

            var touchRegionButtons = buttonsTransform.transform.Find("Touch Region Buttons").GetComponent<TouchRegion>();
            // A press inside the buttons' touch region reveals the buttons for the default display
            // time.
            touchRegionButtons.InteractionStateChangedToPressed += ButtonRegionMistapped;
        }

        void ButtonRegionMistapped()
        {
            TriggerDisplayButtons(BUTTON_DISPLAY_TIME);
        }

        /// <summary>
        /// The window only grows. With 1.5 s left, a call with 2 sets 2; with 2 s left, a call with
        /// 1 leaves 2. The buttons and images are shown either way.
        /// </summary>
        public void TriggerDisplayButtons(float durationInSeconds = BUTTON_DISPLAY_TIME)
        {
            if (_timeToDisplayButtons < durationInSeconds)
            {
                _timeToDisplayButtons = durationInSeconds;
            }

            _xTouchButton.visible = true;
            _xButtonImage.SetActive(true);
            _squareTouchButton.visible = true;
            _squareButtonImage.SetActive(true);
            _circleTouchButton.visible = true;
            _circleButtonImage.SetActive(true);
            _triangleTouchButton.visible = true;
            _triangleButtonImage.SetActive(true);
        }

        public void TriggerHideButtons()
        {
            _timeToDisplayButtons = 0;

            _xTouchButton.visible = false;
            _xButtonImage.SetActive(false);
            _squareTouchButton.visible = false;
            _squareButtonImage.SetActive(false);
            _circleTouchButton.visible = false;
            _circleButtonImage.SetActive(false);
            _triangleTouchButton.visible = false;
            _triangleButtonImage.SetActive(false);
        }

        /// <summary>
        /// Same only-grow rule as the buttons. hideWhenIdle is cleared so the joystick stays up for
        /// the window, and TriggerHideJoystick restores it.
        /// </summary>
        public void TriggerDisplayJoystick(float durationInSeconds = JOYSTICK_DISPLAY_TIME)
        {
            if (_timeToDisplayJoystick < durationInSeconds)
            {
                _timeToDisplayJoystick = durationInSeconds;
            }

            _touchJoystick.hideWhenIdle = false;
            _touchJoystick.visible = true;
        }

        /// <summary>
        /// Puts idle hiding back to the user's preference and hides the joystick now only when that
        /// preference is on.
        /// </summary>
        public void TriggerHideJoystick()
        {
            _timeToDisplayJoystick = 0;

            _touchJoystick.hideWhenIdle = _hideTouchJoystick;
            if (_hideTouchJoystick)
            {
                _touchJoystick.visible = false;
            }
        }

        /// <summary>
        /// The flag is cleared before the properties are set, so the AnchorTouchJoystick setter
        /// applies its value instead of returning early.
        /// </summary>
        public void EnableTouchControls()
        {
            _touchControlsDisabled = false;
            _inputCanvas.SetActive(PlatformSettings.EnableTouchInput);

            HideTouchJoystick = CustomSettings.HideTouchJoystick;
            HideTouchButtons = CustomSettings.HideTouchButtons;
            AnchorTouchJoystick = CustomSettings.AnchorTouchJoystick;
        }

        /// <summary>
        /// Setting both Hide properties to true overwrites the stored preferences;
        /// EnableTouchControls restores them from CustomSettings.
        /// </summary>
        public void DisableTouchControls()
        {
            _touchControlsDisabled = true;
            _inputCanvas.SetActive(false);

            HideTouchJoystick = true;
            HideTouchButtons = true;
        }

        public bool GetButton(GamepadButton button)
        {
            return GetButton(button, false);
        }

        /// <summary>
        /// Returns false before touching _player when Rewired is off. The down argument chooses
        /// GetButtonDown, which is true only on the frame the action is pressed, over GetButton,
        /// which is true while it is held.
        /// </summary>
        private bool GetButton(GamepadButton button, bool down)
        {
            if (!PlatformSettings.UseRewired)
                return false;

            int buttonId;

            switch (button)
            {
                case GamepadButton.Triangle:
                    buttonId = BUTTON_ID_TRIANGLE;
                    break;
                case GamepadButton.Circle:
                    buttonId = BUTTON_ID_CIRCLE;
                    break;
                case GamepadButton.X:
                    buttonId = BUTTON_ID_X;
                    break;
                case GamepadButton.Square:
                    buttonId = BUTTON_ID_SQUARE;
                    break;
                case GamepadButton.Up:
                    buttonId = BUTTON_ID_DPAD_UP;
                    break;
                case GamepadButton.Right:
                    buttonId = BUTTON_ID_DPAD_RIGHT;
                    break;
                case GamepadButton.Left:
                    buttonId = BUTTON_ID_DPAD_LEFT;
                    break;
                case GamepadButton.LeftStickUp:
                    buttonId = BUTTON_ID_LEFTSTICK_UP;
                    break;
                case GamepadButton.LeftStickRight:
                    buttonId = BUTTON_ID_LEFTSTICK_RIGHT;
                    break;
                case GamepadButton.LeftStickLeft:
                    buttonId = BUTTON_ID_LEFTSTICK_LEFT;
                    break;
                case GamepadButton.Down:
                    buttonId = BUTTON_ID_DPAD_DOWN;
                    break;
                case GamepadButton.RightStickUp:
                    buttonId = BUTTON_ID_RIGHTSTICK_UP;
                    break;
                case GamepadButton.RightStickRight:
                    buttonId = BUTTON_ID_RIGHTSTICK_RIGHT;
                    break;
                case GamepadButton.RightStickLeft:
                    buttonId = BUTTON_ID_RIGHTSTICK_LEFT;
                    break;
                case GamepadButton.LeftStick:
                    buttonId = BUTTON_ID_LEFTSTICK;
                    break;
                case GamepadButton.LeftStickDown:
                    buttonId = BUTTON_ID_LEFTSTICK_DOWN;
                    break;
                case GamepadButton.LeftTrigger:
                    buttonId = BUTTON_ID_LEFTTRIGGER;
                    break;
                case GamepadButton.RightStick:
                    buttonId = BUTTON_ID_RIGHTSTICK;
                    break;
                case GamepadButton.RightStickDown:
                    buttonId = BUTTON_ID_RIGHTSTICK_DOWN;
                    break;
                case GamepadButton.RightTrigger:
                    buttonId = BUTTON_ID_RIGHTTRIGGER;
                    break;
                case GamepadButton.LeftBump:
                    buttonId = BUTTON_ID_LEFTBUMP;
                    break;
                case GamepadButton.Start:
                    buttonId = BUTTON_ID_START;
                    break;
                case GamepadButton.Select:
                    buttonId = BUTTON_ID_SELECT;
                    break;
                case GamepadButton.RightBump:
                    buttonId = BUTTON_ID_RIGHTBUMP;
                    break;
                // Any GamepadButton not listed above reads the triangle action.
                default:
                    buttonId = BUTTON_ID_TRIANGLE;
                    break;
            }

            // The chosen id is read from Rewired player 0 in the mode that down selects.
            return down ? _player.GetButtonDown(buttonId) : _player.GetButton(buttonId);
        }

        public bool GetButtonDown(GamepadButton button)
        {
            return GetButton(button, true);
        }

        /// <summary>
        /// True if any of the four buttons is visible. InputManager uses it to decide whether a
        /// touch press extends the buttons' display window.
        /// </summary>
        public bool TouchButtonsVisible => _xTouchButton.visible || _squareTouchButton.visible || _circleTouchButton.visible || _triangleTouchButton.visible;

        public bool TouchJoystickVisible => _touchJoystick.visible;

        public void Update()
        {
            // Nothing counts down while touch is off for the platform or the controls are
            // disabled, so an open window resumes where it stopped once they are enabled again.
            if (!PlatformSettings.EnableTouchInput || _touchControlsDisabled)
                return;

            if (_timeToDisplayJoystick > 0)
            {
                // Counts the joystick window down. When it runs out, the joystick is hidden only
                // if the user chose hiding; otherwise the window simply closes.
                _timeToDisplayJoystick -= GameTime.DeltaTime;
                if (_timeToDisplayJoystick <= 0f)
                {
                    if (_hideTouchJoystick)
                        TriggerHideJoystick();
                }
            }

            // While the button window still has time, return before the image sync below so the
            // images stay forced on. Example: 0.5 s left with 0.2 s frames gives 0.3, then 0.1
            // (both return), then -0.1. That frame hides the buttons if the preference is set and
            // falls through to the sync.
            if (_timeToDisplayButtons > 0)
            {
                _timeToDisplayButtons -= GameTime.DeltaTime;
                if (_timeToDisplayButtons <= 0f)
                {
                    if (_hideTouchButtons)
                        TriggerHideButtons();
                }
                else
                {
                    return;
                }
            }

            // Outside a window, each button's Image follows its TouchButton.visible flag, and
            // SetActive is called only when they differ.
            if (_xTouchButton.visible != _xButtonImage.activeSelf)
            {
                _xButtonImage.SetActive(_xTouchButton.visible);
            }
            if (_squareTouchButton.visible != _squareButtonImage.activeSelf)
            {
                _squareButtonImage.SetActive(_squareTouchButton.visible);
            }
            if (_circleTouchButton.visible != _circleButtonImage.activeSelf)
            {
                _circleButtonImage.SetActive(_circleTouchButton.visible);
            }
            if (_triangleTouchButton.visible != _triangleButtonImage.activeSelf)
            {
                _triangleButtonImage.SetActive(_triangleTouchButton.visible);
            }
        }
    }
}
