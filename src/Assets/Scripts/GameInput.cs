/*
 * Turns the raw button state reported by InputManager into per-frame flags for each GameButton
 * value: held-frame counts, first-frame triggers, auto-repeat pulses and releases. Update must run
 * once per frame before the Is* queries. It counts consecutive held frames per button, then
 * derives every flag from those counts. It also folds the four direction buttons into a
 * keypad-style array to pick one cardinal direction. Construction stores the newest instance in
 * the static Instance field and loads the custom input config from a JSON file, falling back to
 * defaults when the file is absent or unreadable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Config;
using Assets.Scripts.Input;
using UnityEngine;

namespace Assets.Scripts
{
	public class GameInput
	{
		/// <summary>
		/// Counted in Update calls: repeats start once a button has been held past 20 frames, then
		/// fire on every second frame.
		/// </summary>
		private const int DELAY_BEFORE_REPEATING = 20;
		private const int DELAY_PER_REPEAT_TRIGGER = 2;
		public static GameInput Instance;

		public InputManager InputManager { get; private set; }
		/// <summary>
		/// Indexed like a numeric keypad: 2 down, 4 left, 6 right, 8 up, and the odd slots are
		/// diagonals. Slots 0 and 5 always stay 0.
		/// </summary>
		private int[] _pressedDirections;
		private Dictionary<GameButton, int> _buttonPressedTimes;
		private Dictionary<GameButton, bool> _triggeredButtons;
		private Dictionary<GameButton, bool> _repeatedButtons;
		private Dictionary<GameButton, bool> _releasedButtons;
		/// <summary>
		/// Only slots 2, 4, 6 and 8 get arrays; the null slots are skipped in Update.
		/// </summary>
		private GameButton[][] _directionButtons;
		private GameButton[] _inputButtons;

		public int CardinalDirection { get; private set; }
		public int TotalConnectedGamepads => InputManager.GetConnectedJoysticks().Length;
		/// <summary>
		/// Reset at the start of each Update and handed by ref to InputManager for every button
		/// polled that frame.
		/// </summary>
		public bool TriggeredButtonsConatinsKeyboardKeys;

		public GameInput()
		{
			Instance = this;
			// Every value of the GameButton enum is polled on each Update.
			_inputButtons = Enumerable.Cast<GameButton>(Enum.GetValues(typeof(GameButton))).ToArray();
			InputManager = new InputManager(LoadInputConfig());
			_pressedDirections = new int[10];
			_buttonPressedTimes = new Dictionary<GameButton, int>();
			_triggeredButtons = new Dictionary<GameButton, bool>();
			_repeatedButtons = new Dictionary<GameButton, bool>();
			_releasedButtons = new Dictionary<GameButton, bool>();
			_directionButtons = new GameButton[10][];
			_directionButtons[2] = new[] { GameButton.Down };
			_directionButtons[4] = new[] { GameButton.Left };
			_directionButtons[6] = new[] { GameButton.Right };
			_directionButtons[8] = new[] { GameButton.Up };
		}

		public void SetInputConfig(GameMapping.InputConfig config)
		{
			InputManager.SetInputConfig(config);
		}

		public GameMapping.GameButtonMapping GetGameButtonMapping(GameButton button)
		{
			return InputManager.GetGameButtonMapping(button);
		}

		public void ReloadConfigFile()
		{
			var config = LoadConfigFile();
			if (config != null)
			{
				CustomSettings.LoadFromSavedConfig(config);
			}
		}

		private SavedInputConfig LoadConfigFile()
		{
			SavedInputConfig config = null;
			try
			{
				string path = IOWrapper.CombinePaths(IOWrapper.GetConfigFilePath(), "/Custom Input Config.json");
				if (IOWrapper.FileExists(path))
				{
					var json = IOWrapper.GetFileContents(path);
					// Any exception while reading or parsing is logged below and yields null,
					// which callers treat as no saved config.
					config = JsonUtility.FromJson<SavedInputConfig>(json);
				}
			}
			catch (Exception e)
			{
				Logging.LogError(e.ToString());
			}

			return config;
		}

		private GameMapping.InputConfig LoadInputConfig()
		{
			IOWrapper.BeginOperation();
			var config = LoadConfigFile();

			GameMapping.InputConfig result = null;
			if (config != null)
			{
				result = new GameMapping.InputConfig(config);
				CustomSettings.LoadFromSavedConfig(config);
			}
			else
			{
				// Without a saved file, CustomSettings is seeded from a default config.
				result = new GameMapping.InputConfig(null);
				CustomSettings.SetInitialSettings(result);
			}

			// A platform default other than Keyboard overrides whatever display buttons the saved
			// config set.
			if (PlatformSettings.DefaultDisplayButtons != GamepadLayoutType.Keyboard)
			{
				CustomSettings.DisplayButtons = PlatformSettings.DefaultDisplayButtons;
			}

			IOWrapper.EndOperation();
			return result;
		}

		public bool KeyDown(KeyCode key)
		{
			return UnityEngine.Input.GetKeyDown(key);
		}

		public IList<GamepadMapping.GamepadButton> GetAllGamepadButtonsDown()
		{
			return InputManager.GetAllGamepadButtonsDown();
		}

		public IEnumerable<KeyCode> GetAllKeysDown()
		{
			// Checks every KeyCode value on each call.
			return Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>().Where(x => UnityEngine.Input.GetKeyDown(x)).ToList();
		}

		private bool GetButtonDown(GameButton inputButton)
		{
			return InputManager.ButtonCurrentlyDown(inputButton, ref TriggeredButtonsConatinsKeyboardKeys);
		}

		public bool IsPressed(GameButton button)
		{
			if (!_buttonPressedTimes.ContainsKey(button))
			{
				return false;
			}
			return _buttonPressedTimes[button] > 0;
		}

		public bool IsTriggered(GameButton button)
		{
			if (!_triggeredButtons.ContainsKey(button))
			{
				return false;
			}
			return _triggeredButtons[button];
		}

		public bool IsRepeated(GameButton button)
		{
			if (!_repeatedButtons.ContainsKey(button))
			{
				return false;
			}
			return _repeatedButtons[button];
		}

		public bool IsReleased(GameButton button)
		{
			if (!_releasedButtons.ContainsKey(button))
			{
				return false;
			}
			return _releasedButtons[button];
		}

		public void Update()
		{
			TriggeredButtonsConatinsKeyboardKeys = false;
			InputManager.Update();
			for (int i = 0; i < _inputButtons.Length; i++)
			{
				var inputButton = _inputButtons[i];
				// A held button adds one per frame; e.g. after three held frames its count is 3.
				if (GetButtonDown(_inputButtons[i]))
				{
					_releasedButtons[inputButton] = false;
					if (_buttonPressedTimes.ContainsKey(inputButton))
					{
						_buttonPressedTimes[inputButton]++;
					}
					else
					{
						_buttonPressedTimes[inputButton] = 1;
					}
				}
				else
				{
					// The release flag is true only on the first frame after a positive count
					// drops back to 0.
					if (_buttonPressedTimes.ContainsKey(inputButton) && _buttonPressedTimes[inputButton] > 0)
					{
						_releasedButtons[inputButton] = true;
						_buttonPressedTimes[inputButton] = 0;
					}
					else
					{
						_releasedButtons[inputButton] = false;
					}
				}

				if (_buttonPressedTimes.ContainsKey(inputButton) && _buttonPressedTimes[inputButton] > 0)
				{
					// A trigger is true only on the frame the count reaches 1.
					_triggeredButtons[inputButton] = _buttonPressedTimes[inputButton] == 1;
					// With a count of 21 the first test passes but 21 is odd, so it gives false;
					// repeats fire at counts 22, 24, 26 and so on.
					_repeatedButtons[inputButton] = _buttonPressedTimes[inputButton] - DELAY_BEFORE_REPEATING > 0 && (_buttonPressedTimes[inputButton] % DELAY_PER_REPEAT_TRIGGER == 0);
				}
				else
				{
					_triggeredButtons[inputButton] = false;
					_repeatedButtons[inputButton] = false;
				}
			}

			for (int i = 1; i < 10; i++)
			{
				_pressedDirections[i] = 0;
				if (_directionButtons[i] != null)
				{
					for (int j = 0; j < _directionButtons[i].Length; j++)
					{
						// When several buttons map to one direction, the longest-held count is
						// kept.
						if (_buttonPressedTimes.ContainsKey(_directionButtons[i][j]) && _pressedDirections[i] < _buttonPressedTimes[_directionButtons[i][j]])
						{
							_pressedDirections[i] = _buttonPressedTimes[_directionButtons[i][j]];
						}
					}
				}
			}

			// Each diagonal gets the sum of its two axes when both are held; e.g. down at 5 and
			// left at 3 put 8 in slot 1. CardinalDirection below does not read these slots.
			_pressedDirections[1] += _pressedDirections[2] > 0 && _pressedDirections[4] > 0 ? _pressedDirections[2] + _pressedDirections[4] : 0;
			_pressedDirections[3] += _pressedDirections[2] > 0 && _pressedDirections[6] > 0 ? _pressedDirections[2] + _pressedDirections[6] : 0;
			_pressedDirections[7] += _pressedDirections[8] > 0 && _pressedDirections[4] > 0 ? _pressedDirections[8] + _pressedDirections[4] : 0;
			_pressedDirections[9] += _pressedDirections[8] > 0 && _pressedDirections[6] > 0 ? _pressedDirections[8] + _pressedDirections[6] : 0;

			CardinalDirection = 0;
			// Holding both down and up, or both left and right, leaves CardinalDirection at 0.
			if (_pressedDirections[2] <= 0 || _pressedDirections[8] <= 0)
			{
				if (_pressedDirections[4] <= 0 || _pressedDirections[6] <= 0)
				{
					int pressedTime = 0;
					for (int i = 2; i <= 8; i += 2)
					{
						if (_pressedDirections[i] > 0)
						{
							// The smallest positive count wins, so the most recently pressed
							// direction is chosen; e.g. down at 10 and right at 2 gives 6. On a
							// tie the lower index wins because the test is strict.
							if (pressedTime == 0 || _pressedDirections[i] < pressedTime)
							{
								CardinalDirection = i;
								pressedTime = _pressedDirections[i];
							}
						}
					}
				}
			}
		}
	}
}
