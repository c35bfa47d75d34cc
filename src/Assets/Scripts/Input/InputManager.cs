using System;
using System.Collections.Generic;
using System.Linq;
using static Assets.Scripts.Input.GameMapping;
using static Assets.Scripts.Input.GamepadMapping;
using UnityEngine;
using Assets.Scripts.Game;
using Assets.Scripts.Config;
using Rewired.ComponentControls;
using Rewired;

/// <unit>
/////This unit is responsible for abstracting low level inputs from controllers into high level inputs for the game.  That way when new controllers come out we don't have to change all of our code to support the new controllers.

/// <summary>
/// This class takes controller or keyboard inputs and maps them to High level game events that the controller system can use without worrying about device inputs
/// </summary>
/// <doc-ignore-file />
namespace Assets.Scripts.Input
{
    /// <summary>
    /// Owns the device list, the one Rewired device and the gesture handler, which exists only when
    /// touch input was enabled at construction. Gameplay asks about GameButtons here instead of
    /// reading devices directly.
    /// </summary>
    public class InputManager
    {
        protected List<IInputDevice> InputDevices;
        private RewiredInputDevice _universalInputDevice;
        private TouchGestureHandler _gestureHandler;

        private InputConfig _inputConfig;

        /* used for mapping the default touch controls to the player character */
        private Camera _camera;

        // Refreshing the device list is a slow process, so preform it as infrequently as necessary
        private float _timeUntilRefreshDeviceList;
        /// <summary>
        /// _timeUntilRefreshDeviceList starts at zero, so the first Update refreshes the device
        /// list at once. Each refresh resets it to this many seconds.
        /// </summary>
        private const float DEVICE_LIST_REFRESH_FREQUENCY = 5; // refresh every 5 seconds

        private readonly Guid _unknownControllerGuid = new Guid("00000000-0000-0000-0000-000000000000");

        public InputManager(InputConfig controlConfig)
        {
            _inputConfig = controlConfig;

            InputDevices = new List<IInputDevice>();

            // Setup default keys if we are in debug mode (easier to playtest and debug)
            if (PlatformSettings.BetaEnabled)
            {
                // double up Debug Speed for L1 so we can fastforward using the Gamepad
                _inputConfig.SetMapping(GameButton.DebugSpeed, new KeyCode[] {KeyCode.LeftAlt, KeyCode.RightAlt});
                _inputConfig.SetMapping(GameButton.DebugSpeed, new GamepadButton[] {GamepadButton.LeftTrigger});

                // Double up DebugThrough for R1 so we can safely go through walls
                _inputConfig.SetMapping(GameButton.DebugThrough, new KeyCode[] {KeyCode.T});
                _inputConfig.SetMapping(GameButton.DebugThrough, new GamepadButton[] {GamepadButton.RightTrigger});
            }

            _universalInputDevice = new RewiredInputDevice();

            if (PlatformSettings.EnableTouchInput)
            {
                _gestureHandler = new TouchGestureHandler();
            }

            // Requires a scene object named "Main Camera" with a Camera component. It converts the
            // player's position to screen space for touch gestures.
            _camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        }
       
        public void UpdateTouchSettings()
        {
            _universalInputDevice.HideTouchJoystick = CustomSettings.HideTouchJoystick;
            _universalInputDevice.HideTouchButtons = CustomSettings.HideTouchButtons;
            _universalInputDevice.AnchorTouchJoystick = CustomSettings.AnchorTouchJoystick;

            // _gestureHandler is null unless touch input was enabled at construction. Gestures
            // turn on only when platform touch and the touch-for-Ok setting are both on.
            if (_gestureHandler != null)
                _gestureHandler.Enabled = PlatformSettings.EnableTouchInput && CustomSettings.EnableTouchForOk;
        }

        public string[] GetConnectedJoysticks()
        {
            return UnityEngine.Input.GetJoystickNames();
        }

        /// <summary>
        /// Overwrites the current mapping for a particular game action.
        /// </summary>
        /// <param name="gameButton">The action to map.</param>
        /// <param name="keyCode">The keyboard key code to map. Null indicates only assign a gamepad button.</param>
        /// <param name="gamepadButton">The Gamepad button code to map. Null indicates only assign a key code.</param>
        public void SetGameButtonMapping(GameButton gameButton, KeyCode? keyCode, GamepadButton? gamepadButton)
        {
            // At least one of keyCode and gamepadButton must have a value, because when keyCode is
            // null the loop reads gamepadButton.Value. The target's current bindings are captured
            // here, before SetMapping below replaces them, because displaced actions inherit its
            // first binding.
            var mappingWeAreChanging = _inputConfig.GetMapping(gameButton);
            // iterate through all the buttons in the input config.  If we find the button we want the user to be able to press, unbind it from its current use
            foreach (GameButton gb in Enum.GetValues(typeof(GameButton)).Cast<GameButton>().ToList())
            {
                // skip this one if it's the one we are changing
                if (gb.Equals(gameButton))
                    continue;

                var mappingToRemove = _inputConfig.GetMapping(gb);
                // if there is anything here at all
                if (mappingToRemove != null)
                {
                    // If we are grabbing a keyboard key
                    if (keyCode != null)
                    {
                        // locate the keycode
                        var indexesToRemove = new List<int>();
                        for(var i = 0; i < mappingToRemove.KeyboardKeyCodes.Count; i++)
                        {
                            if (mappingToRemove.KeyboardKeyCodes[i] == keyCode.Value)
                            {
                                // set to the first item in the list of the thing to replace, may leave it blank
                                if (i == 0)
                                {
                                    // A match in slot 0 is swapped rather than removed, so the
                                    // other action keeps a primary binding. For example, with
                                    // Jump=[Space] and Fire=[F], assigning F to Jump leaves
                                    // Fire=[Space] and Jump=[F]. If the target had no keys,
                                    // FirstOrDefault writes default(KeyCode).
                                    mappingToRemove.KeyboardKeyCodes[i] = mappingWeAreChanging.KeyboardKeyCodes.FirstOrDefault();
                                }
                                else
                                {
                                    // Matches outside slot 0 are dropped from the other action
                                    // instead of swapped.
                                    indexesToRemove.Add(i);
                                }
                            }
                        }
                        foreach (var index in indexesToRemove)
                        {
                            mappingToRemove.KeyboardKeyCodes.RemoveAt(index);
                        }
                    }
                    else
                    {
                        // locate the gamepic button
                        var indexesToRemove = new List<int>();
                        for (var i = 0; i < mappingToRemove.GamepadButtons.Count; i++)
                        {
                            if (mappingToRemove.GamepadButtons[i] == gamepadButton.Value)
                            {
                                // set to the first item in the list of the thing to replace, may leave it blank
                                if (i == 0)
                                {
                                    mappingToRemove.GamepadButtons[i] = mappingWeAreChanging.GamepadButtons.FirstOrDefault();
                                }
                                else
                                {
                                    indexesToRemove.Add(i);
                                }
                            }
                        }
                        foreach (var index in indexesToRemove)
                        {
                            mappingToRemove.GamepadButtons.RemoveAt(index);
                        }
                    }
                }
            }

            if (keyCode != null)
            {
                // Only one input kind is written per call. When keyCode is given, gamepadButton
                // only decides nothing, because this branch wins.
                _inputConfig.SetMapping(gameButton, new[] { keyCode.Value });
            }
            else if (gamepadButton != null)
            {
                _inputConfig.SetMapping(gameButton, new[] { gamepadButton.Value });
            }
        }

        /// <summary>
        /// Sets the current input configuration the game is using.
        /// </summary>
        /// <param name="newInputConfig">The new InputConfig to set.</param>
        public void SetInputConfig(InputConfig newInputConfig)
        {
            _inputConfig = newInputConfig;
        }

        /// <summary>
        /// Returns the current input configuration for the game.
        /// </summary>
        /// <returns>The current input configuration for the game.</returns>
        public InputConfig GetInputConfig()
        {
            return _inputConfig;
        }

        /// <summary>
        /// Build a list of all connected input devices.
        /// This is a very slow process and should be done infrequently.
        /// </summary>
        protected virtual void RefreshInputDevices()
        {
            // The timer is reset first so an early return below still waits the full interval
            // before the next check.
            _timeUntilRefreshDeviceList = DEVICE_LIST_REFRESH_FREQUENCY; // refresh every N seconds

            // determine if we should refresh the device list
            bool didAnyDeviceChange = false;

            // FIRST - check for new connections
            if (ReInput.controllers != null && ReInput.controllers.Controllers != null)
            {
                // Only controllers whose hardwareTypeGuid equals _unknownControllerGuid are added
                // here, with id 0. Devices are matched by name, so two controllers sharing a
                // hardwareName count as one.
                for (int i = 0; i < ReInput.controllers.Controllers.Count; i++)
                {
                    if (ReInput.controllers.Controllers[i].hardwareTypeGuid == _unknownControllerGuid)
                    {
                        // if this connected device is not known to us yet then check is true
                        bool exists = false;
                        for (int j = 0; j < InputDevices.Count; j++)
                        {
                            if (InputDevices[j].Name == ReInput.controllers.Controllers[i].hardwareName)
                            {
                                exists = true;
                                break;
                            }
                        }
                        if (!exists)
                        {
                            didAnyDeviceChange = true;
                            InputDevices.Add(new InputDevice(0, ReInput.controllers.Controllers[i].hardwareName));                        
                        }
                    }
                }
            }

            // SECOND - check for devices in our list disconnecting
            for (int i = 0; i < InputDevices.Count; i++)
            {
                // A single disconnected device is enough to force the rebuild below.
                if (!InputDevices[i].IsConnected)
                {
                    didAnyDeviceChange = true;
                    break;
                }
            }

            if (!didAnyDeviceChange)
            {
                return;
            }

            // it is time to refresh the device list

            // Save the ones we need from the last time
            var previouslyConnectedDeviceNames = new List<string>();
            // The rebuild keeps only devices that were connected before and still appear in
            // Unity's joystick names. Any other joystick name is not added. Ids become the 1-based
            // position in that array, so the third name gets id 3.
            for (int i = 0; i < InputDevices.Count; i++)
            {
                if (InputDevices[i].IsConnected)
                {
                    previouslyConnectedDeviceNames.Add(InputDevices[i].Name);
                }
            }

            // clear and rebuild from list from unity
            InputDevices.Clear();
            var names = GetConnectedJoysticks();
            for (int i = 0; i < names.Length; i++)
            {
                if (previouslyConnectedDeviceNames.Contains(names[i]))
                {
                    InputDevices.Add(new InputDevice(i + 1, names[i]));
                }
            }
        }

        /// <summary>
        /// Forces the on-screen touch controls to display for the given duration.
        /// </summary>
        /// <param name="durationInSeconds">The length of time the controls should be displayed.</param>
        public void DisplayTouchControls(float durationInSeconds)
        {
            if (!PlatformSettings.EnableTouchInput)
                return;

            _universalInputDevice.TriggerDisplayButtons(durationInSeconds);
            _universalInputDevice.TriggerDisplayJoystick(durationInSeconds);
        }

        public void EnableTouchControls()
        {
            _universalInputDevice.EnableTouchControls();
        }

        public void DisableTouchControls()
        {
            _universalInputDevice.DisableTouchControls();
        }

        public Touch[] GetTouches()
        {
            // Only valid when touch input was enabled at construction. Otherwise _gestureHandler
            // is null.
            return _gestureHandler.Touches;
        }

        public virtual void Update()
        {
            _timeUntilRefreshDeviceList -= GameTime.DeltaTime;
            if (_timeUntilRefreshDeviceList <= 0f)
            {
                RefreshInputDevices();
            }

            // Every device's status is updated before any device's Update runs.
            for (int i = 0; i < InputDevices.Count; i++)
            {
                InputDevices[i].UpdateStatus();
            }

            for (int i = 0; i < InputDevices.Count; i++)
            {
                InputDevices[i].Update();
            }

            _universalInputDevice.Update();

            if (!PlatformSettings.EnableTouchInput)
                return;

            // Reads go through the Rewired device, so a held face button counts here whether it
            // comes from the touch controls or from a pad.
            var touchButtonPressed = _universalInputDevice.GetButton(GamepadButton.Circle) ||
                _universalInputDevice.GetButton(GamepadButton.X) ||
                _universalInputDevice.GetButton(GamepadButton.Square) ||
                _universalInputDevice.GetButton(GamepadButton.Triangle);

            var joystickUsed = _universalInputDevice.GetButton(GamepadButton.Up) ||
                _universalInputDevice.GetButton(GamepadButton.Down) ||
                _universalInputDevice.GetButton(GamepadButton.Left) ||
                _universalInputDevice.GetButton(GamepadButton.Right);

            if (touchButtonPressed && _universalInputDevice.TouchButtonsVisible)
            {
                // Keeps already visible buttons shown for the default display time. The display
                // timer is only ever extended, never shortened.
                _universalInputDevice.TriggerDisplayButtons();
            }

            if (joystickUsed && _universalInputDevice.TouchJoystickVisible)
            {
                _universalInputDevice.TriggerDisplayJoystick(1f);
            }

            // Gestures are skipped on any frame a face button or direction is held, so a touch on
            // the on-screen controls is not also read as a gesture.
            if (touchButtonPressed || joystickUsed)
                return; // the user is using the on-screen touch controls

            if (_gestureHandler != null)
            {
                var playerScreenPosition = Vector2.zero;
                if (MainData.GamePlayer != null && MainData.GamePlayer.Sprite != null)
                {
                    var sprite = MainData.GamePlayer.Sprite;
                    // The screen point is offset by half the sprite size. For example, a sprite at
                    // screen (100, 200) that is 32 wide and 48 tall gives (116, 224). With no
                    // player, Vector2.zero is passed.
                    playerScreenPosition = _camera.WorldToScreenPoint(sprite.WorldPosition);
                    playerScreenPosition = new Vector2(playerScreenPosition.x + sprite.SpriteWidth / 2, playerScreenPosition.y + sprite.SpriteHeight / 2);
                }

                _gestureHandler.Update(playerScreenPosition);
            }
        }

        /// <summary>
        /// This method saves on calculations by simultaneously fetching all buttons on a gamepad that are currently being pressed
        /// </summary>
        public IList<GamepadButton> GetAllGamepadButtonsDown()
        {
            var gamepadButtonsDown = new List<GamepadButton>();

            foreach (var button in Enum.GetValues(typeof(GamepadButton)))
            {
                var gamepadButton = (GamepadButton)button;
                // && binds tighter than ||, so the Rewired device is queried only when UseRewired
                // is set. Each button is listed once, however many devices press it.
                if (InputDevices.Any(x => x.GetButton(gamepadButton)) || PlatformSettings.UseRewired && _universalInputDevice.GetButton(gamepadButton))
                {
                    gamepadButtonsDown.Add((GamepadButton)button);
                }
            }

            return gamepadButtonsDown;
        }

        public GameButtonMapping GetGameButtonMapping(GameButton button) {
            return _inputConfig.GetMapping(button);
        }

        /// <summary>
        /// Determines whether a game button is currently pressed on any device.
        /// </summary>
        /// <param name="button">The game action to query.</param>
        /// <param name="triggeredButtonsConatinsKeyboardKeys">Set to true if a keyboard key of the mapping is pressed.</param>
        /// <returns>True if the button is down on the keyboard, a gamepad or the touch screen.</returns>
        public bool ButtonCurrentlyDown(GameButton button, ref bool triggeredButtonsConatinsKeyboardKeys)
        {
            // The ref flag is only ever set to true, never cleared, so callers must reset it
            // before each call.
            var mapping = _inputConfig.GetMapping(button);
            if (mapping == null)
            {
                return false;
            }

            // Check keyboard
            bool keyDown = false;
            if (PlatformSettings.CanUseKeyboard)
            {
                // There is no break, so every mapped key is polled even after one is found down.
                for (int i = 0; i < mapping.KeyboardKeyCodes.Count; i++)
                {
                    if (UnityEngine.Input.GetKey(mapping.KeyboardKeyCodes[i]))
                    {
                        triggeredButtonsConatinsKeyboardKeys = true;
                        keyDown = true;
                    }
                }
            }

            // Include gamepad
            bool gamepadDown = false;
            for (int i = 0; i < mapping.GamepadButtons.Count; i++)
            {
                try
                {
                    // Legacy devices are consulted for a button only when Rewired is off or does
                    // not report that button as down.
                    if (PlatformSettings.UseRewired && _universalInputDevice.GetButton(mapping.GamepadButtons[i]))
                    {
                        gamepadDown = true;
                    }
                    else // Fall back on old input system
                    {
                        for (int j = 0; j < InputDevices.Count; j++)
                        {
                            if (InputDevices[j].GetButton(mapping.GamepadButtons[i]))
                            {
                                gamepadDown = true;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A device that throws is logged and treated as not pressed for this button.
                    // The remaining mapped buttons are still checked.
                    Logging.LogMessage("Failed to get button from device.  Device likely disconnected.  Details: " + ex.Message);
                }
            }

            // Include touch
            bool touchDown = _gestureHandler != null ? _gestureHandler.GetButton(button) : false;

            return (keyDown || gamepadDown || touchDown);
        }
    }
}
