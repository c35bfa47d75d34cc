/*
 * Polls one Unity joystick by numeric id, keeping current and previous-frame snapshots of 25 raw
 * button codes and 25 raw axes, and translates logical GamepadButton queries into them through a
 * GamepadConfig. UpdateInputMappings chooses that mapping: a per-device custom JSON file when the
 * custom settings list the name, else a bundled per-name resource, then a built-in Xbox or
 * PlayStation config whenever the name contains those words, and last a default picked by layout
 * type. It also samples every button and axis at rest, and the edge and axis-change checks measure
 * against those resting values. Update must run once per frame before queries, because it shifts
 * current readings into the previous-frame arrays.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Config;
using static Assets.Scripts.Input.GamepadMapping;
using UnityEngine;

namespace Assets.Scripts.Input
{
	public class InputDevice : IInputDevice
	{
		/// <summary>
		/// Both sizes bound the Unity input names built in the constructor, so any mapped button or
		/// axis code must be below 25.
		/// </summary>
		protected const int TOTAL_BUTTON_CODES = 25;
		protected const int TOTAL_AXIS = 25;
		public int Id { get; private set; }

		public string Name { get; private set; }

		/// <summary>
		/// Connected means a joystick Unity currently reports has exactly this name, so two pads
		/// sharing a name both report connected.
		/// </summary>
		public virtual bool IsConnected => UnityEngine.Input.GetJoystickNames().Any(x => x == Name);

		/// <summary>
		/// Stays null when no mapping has ever loaded, in which case GetButton and GetButtonDown
		/// return false.
		/// </summary>
		private GamepadConfig _gamepadConfig;
		private readonly string[] _buttonCodeNames;
		private readonly string[] _axisNames;

		private bool[] _currentButtonCodes;
		private bool[] _previousFrameButtons;
		private float[] _currentAxisValues;
		private float[] _previousFrameAxisValues;
		/// <summary>
		/// Values read when mappings were last updated; GetButtonDown treats the opposite of a
		/// button's resting value as pressed.
		/// </summary>
		private float[] _defaultAxisValues;
		private bool[] _defaultButtonValues;

		public InputDevice(int id, string name)
		{
			Id = id;
			Name = name;
			_previousFrameButtons = new bool[TOTAL_BUTTON_CODES];
			_currentButtonCodes = new bool[TOTAL_BUTTON_CODES];
			_currentAxisValues = new float[TOTAL_AXIS];
			_previousFrameAxisValues = new float[TOTAL_AXIS];

			_buttonCodeNames = new string[TOTAL_BUTTON_CODES];
			for (int i = 0; i < _buttonCodeNames.Length; i++)
			{
				// For id 2 and index 3 this gives "joystick 2 button 3".
				_buttonCodeNames[i] = $"joystick {Id} button {i}";
			}

			_axisNames = new string[TOTAL_AXIS];
			for (int i = 0; i < _axisNames.Length; i++)
			{
				_axisNames[i] = $"joystick {Id} axis {i}";
			}

			// Called after both name arrays are filled because it samples resting values through
			// them.
			UpdateInputMappings();
		}

		/// <summary>
		/// Empty here; subclasses may override it.
		/// </summary>
		public virtual void UpdateStatus()
		{

		}

		public void UpdateInputMappings()
		{
			SavedGamepadConfig savedConfig = null;
			// Layout used for the final fallback when neither settings list names this device.
			GamepadLayoutType layoutType = GamepadLayoutType.Playstation;
			var customConfig = CustomSettings.GamepadConfigurations.FirstOrDefault(x => x.GamepadName == Name);
			if (customConfig != null)
			{
				layoutType = customConfig.LayoutType;

				// The custom file is named after the device inside the config folder.
				var configPath = IOWrapper.CombinePaths(IOWrapper.GetConfigFilePath(), $"/Custom Config {Name}.json");
				if (IOWrapper.FileExists(configPath))
				{
					savedConfig =
						JsonUtility.FromJson<SavedGamepadConfig>(
							IOWrapper.GetFileContents(configPath));
				}
			}

			// The bundled per-device resource is only tried when no custom file was loaded.
			if (savedConfig == null
			    && CustomSettings.DefaultGamepadConfigurations.Any(x => x.GamepadName == Name))
			{
				// A layout from the custom list wins over the one in the default list.
				if (customConfig == null)
				{
					layoutType = CustomSettings.DefaultGamepadConfigurations.First(x => x.GamepadName == Name).LayoutType;
				}

				var defaultConfiguration =
					ResourceUtility.Load<TextAsset>($"Input/Configs/{Name}");

				if (defaultConfiguration != null)
				{
					savedConfig =
						JsonUtility.FromJson<SavedGamepadConfig>(
							defaultConfiguration.text);
				}
			}

			// This check replaces whatever was loaded above, even a custom file; Xbox is tested
			// first, so a name containing both "xbox" and "ps4" gets the Xbox config.
			if (Name.ToLower(PlayerSettings.CultureInfo).Contains("xbox"))
			{
				var defaultConfiguration =
					Resources.Load<TextAsset>("Input/Configs/Default Xbox Gamepad Config");
				if (defaultConfiguration != null)
				{
					savedConfig =
						JsonUtility.FromJson<SavedGamepadConfig>(
							defaultConfiguration.text);
				}
			}
			else if (Name.ToLower(PlayerSettings.CultureInfo).Contains("playstation")
			         || Name.ToLower(PlayerSettings.CultureInfo).Contains("ps3")
			         || Name.ToLower(PlayerSettings.CultureInfo).Contains("ps4")
			         || Name.ToLower(PlayerSettings.CultureInfo).Contains("dualshock"))
			{
				var defaultConfiguration =
					Resources.Load<TextAsset>("Input/Configs/Default Playstation Gamepad Config");
				if (defaultConfiguration != null)
				{
					savedConfig =
						JsonUtility.FromJson<SavedGamepadConfig>(
							defaultConfiguration.text);
				}
			}

			// Last fallback by layout type: Switch, Playstation, otherwise Xbox.
			if (savedConfig == null)
			{
				var configResourceName = layoutType == GamepadLayoutType.Switch
					? "Default Switch Gamepad Config"
					: layoutType == GamepadLayoutType.Playstation
						? "Default Playstation Gamepad Config"
						: "Default Xbox Gamepad Config";
				var defaultConfiguration =
					Resources.Load<TextAsset>($"Input/Configs/{configResourceName}");
				if (defaultConfiguration != null)
				{
					savedConfig =
						JsonUtility.FromJson<SavedGamepadConfig>(
							defaultConfiguration.text);
				}
			}

			// When nothing loads, _gamepadConfig keeps its earlier value, which is null on the
			// first call.
			if (savedConfig == null)
			{
				Logging.LogWarning($"Unable to load custom or default raw gamepad mappings.  Unable to use gamepads without mappings!");
			}
			else
			{
				// A fresh config is built so entries from an earlier mapping do not carry over.
				_gamepadConfig = new GamepadConfig();
				foreach (var saveButton in savedConfig.ButtonMappings)
				{
					_gamepadConfig.SetButtonMapping(saveButton.Button, saveButton.ButtonCode);
				}
				foreach (var saveAxis in savedConfig.AxisMappings)
				{
					_gamepadConfig.SetAxisMapping(saveAxis.Button, saveAxis.AxisCode, saveAxis.AxisActiveValueMin, saveAxis.AxisActiveValueMax);
				}
			}

			// Sampled at call time, so a button held or a stick tilted while this runs becomes its
			// resting value.
			_defaultButtonValues = new bool[TOTAL_BUTTON_CODES];
			for (int i = 0; i < _defaultButtonValues.Length; i++)
			{
				_defaultButtonValues[i] = UnityEngine.Input.GetButton(_buttonCodeNames[i]);
			}

			_defaultAxisValues = new float[TOTAL_AXIS];
			for (int i = 0; i < _defaultAxisValues.Length; i++)
			{
				_defaultAxisValues[i] = UnityEngine.Input.GetAxisRaw(_axisNames[i]);
			}
		}

		/// <summary>
		/// Directions on the d-pad and both sticks are read as an axis range rather than a button
		/// code.
		/// </summary>
		private bool IsAxis(GamepadButton button)
		{
			return button == GamepadButton.Left
			       || button == GamepadButton.Up
			       || button == GamepadButton.Right
			       || button == GamepadButton.Down
			       || button == GamepadButton.LeftStickLeft
			       || button == GamepadButton.LeftStickUp
			       || button == GamepadButton.LeftStickRight
			       || button == GamepadButton.LeftStickDown
			       || button == GamepadButton.RightStickLeft
			       || button == GamepadButton.RightStickUp
			       || button == GamepadButton.RightStickRight
			       || button == GamepadButton.RightStickDown;
		}

		/// <summary>
		/// Replaces the mapping directly; the resting snapshots are left unchanged.
		/// </summary>
		public void SetButtonConfig(GamepadConfig config)
		{
			_gamepadConfig = config;
		}

		/// <summary>
		/// Returns raw button codes from 0 to 24 whose state moved away from rest this frame.
		/// </summary>
		public virtual IEnumerable<int> GetAllButtonsDown()
		{
			var buttons = new List<int>();
			for (int i = 0; i < _currentButtonCodes.Length; i++)
			{
				if (GetButtonDown(i))
				{
					buttons.Add(i);
				}
			}

			return buttons;
		}

		/// <summary>
		/// An axis is reported when it changed since last frame, its magnitude exceeds 0.45, and
		/// its magnitude differs from the resting magnitude by more than 0.45; a trigger resting at
		/// -1 passes at 0.5 (1 - 0.5 = 0.5) but fails at 0.6 (difference 0.4).
		/// </summary>
		public virtual IEnumerable<AxisValue> GetAllAxisDown(GamepadButton button)
		{
			var axisValues = new List<AxisValue>();
			for (int i = 0; i < _currentAxisValues.Length; i++)
			{
				if (_currentAxisValues[i] != _previousFrameAxisValues[i]
				    && Mathf.Abs(_currentAxisValues[i]) > 0.45f
				    && Mathf.Abs(Mathf.Abs(_defaultAxisValues[i]) - Mathf.Abs(_currentAxisValues[i])) > 0.45f)
				{
					axisValues.Add(new AxisValue { AxisCode = i, Value = _currentAxisValues[i] });
				}
			}

			return axisValues;
		}

		public virtual bool GetButton(GamepadButton button)
		{
			if (_gamepadConfig == null)
			{
				return false;
			}

			// A direction counts as held while the raw axis lies within the inclusive min..max, so
			// a mapping of 0.5 to 1 treats 0.7 as held and 0.4 as released.
			if (IsAxis(button))
			{
				var axisMapping = _gamepadConfig.GetAxisMapping(button);
				return _currentAxisValues[axisMapping.AxisCode] >= axisMapping.AxisActiveValueMin
				       && _currentAxisValues[axisMapping.AxisCode] <= axisMapping.AxisActiveValueMax;
			}

			var buttonCode = _gamepadConfig.GetButtonMapping(button);
			// -1 marks a button with no mapping.
			if (buttonCode == -1)
			{
				return false;
			}

			return _currentButtonCodes[buttonCode];
		}

		/// <summary>
		/// Unlike GetButton this does not check IsAxis, so it always resolves through the
		/// button-code mapping.
		/// </summary>
		public virtual bool GetButtonDown(GamepadButton button)
		{
			if (_gamepadConfig == null)
			{
				return false;
			}
			var buttonCode = _gamepadConfig.GetButtonMapping(button);
			if (buttonCode == -1)
			{
				return false;
			}
			return GetButtonDown(buttonCode);
		}

		protected virtual bool GetButtonDown(int buttonCode)
		{
			// With a resting value of false, a press is true this frame after false last frame;
			// with a resting value of true the roles swap.
			var expectedButtonValue = !_defaultButtonValues[buttonCode];
			return _currentButtonCodes[buttonCode] == expectedButtonValue
			       && _previousFrameButtons[buttonCode] != expectedButtonValue;
		}

		/// <summary>
		/// Current values are copied into previous before sampling so Down checks compare
		/// consecutive frames; calling this twice in one frame makes both snapshots equal and hides
		/// every edge.
		/// </summary>
		public virtual void Update()
		{
			for (int i = 0; i < _previousFrameButtons.Length; i++)
			{
				_previousFrameButtons[i] = _currentButtonCodes[i];
			}
			for (int i = 0; i < _currentButtonCodes.Length; i++)
			{
				_currentButtonCodes[i] = UnityEngine.Input.GetButton(_buttonCodeNames[i]);
			}

			for (int i = 0; i < _previousFrameAxisValues.Length; i++)
			{
				_previousFrameAxisValues[i] = _currentAxisValues[i];
			}
			for (int i = 0; i < _currentAxisValues.Length; i++)
			{
				_currentAxisValues[i] = UnityEngine.Input.GetAxisRaw(_axisNames[i]);
			}
		}
	}
}
