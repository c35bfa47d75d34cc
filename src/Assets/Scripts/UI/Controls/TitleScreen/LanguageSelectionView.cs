/*
 * Builds the language screen. On touch platforms it is a column of rows for language, joystick
 * position, tap for OK, hide buttons and hide joystick, plus a Continue entry; otherwise it is a
 * centered prompt over a single language selector. The selectable controls sit in _controls in
 * vertical order, and Update moves the one Active flag between neighbours on Up or Down. Language
 * and joystick changes are applied at once through selector callbacks, and checkbox changes are
 * found by comparing values around each Update. Pressing Action with the last entry active saves
 * the configuration and finishes the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Config;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.TitleScreen
{
	public class LanguageSelectionView
	{
		public LanguageSelectionView(Language defaultSelection, int z)
		{
			_controls = new List<ISelectableUIElement>();
			var labelColor = Color.black;
			var selectableLabelColor = SystemColor.ColorDefault;
			
			if (PlatformSettings.IncludeTouchSettings)
			{
				// Every row puts its selector or checkbox at this offset, the width of the "Touch
				// Joystick Position:" label plus 4 pixels, so all values line up in one column.
				var labelXOffset = GameFont.MeasureStringWidth("Touch Joystick Position:", GameFontType.MenuText, true) + 4;
				var x = 70;
				var y = 70;
				const int rowHeight = 18;
				
				var options = new List<UsableOption<Language>>();
				// Options follow the enum's declared order, leaving out the two skipped values.
				foreach (var value in Enum.GetValues(typeof(Language)))
				{
					// skip RawText and Unspecified
					if ((Language)value == Language.Unspecified || (Language)value == Language.RawText)
					{
						continue;
					}
					
					options.Add(new UsableOption<Language>((Language)value, selectableLabelColor, ((Language)value).GetDescription()));
				}
				
				_languageLabel = new TextBlock(x, y, z + 1, "Language:", labelColor, GameFontType.MenuText, true);
				// The callback applies the new language right away and marks the choice as made,
				// before Continue is ever pressed.
				_languageSelector = new SideScrollSelector<Language>(x + labelXOffset, y - 1, z + 1, options, labelColor, false, true, () =>
				{
					CustomSettings.Language = _languageSelector.SelectedValue;
					Text.Localization.SetLanguage(CustomSettings.Language);
					CustomSettings.HasSelectedLanguage = true;
				});
				_languageSelector.SetSelectedValue(defaultSelection, true);
				_controls.Add(_languageSelector);
				y += rowHeight;
				
				_touchJoystickPositionLabel = new TextBlock(x, y, z + 1, "Touch Joystick Position:", labelColor, GameFontType.MenuText, true);
				var touchJoystickPositionOptions = new []
				{
					new UsableOption<string>("Anchored", selectableLabelColor, "Anchored"),
					new UsableOption<string>("Follow Finger", selectableLabelColor, "Follow Finger")
				};
				_touchJoystickPositionSelector = new SideScrollSelector<string>(x + labelXOffset, y - 1, z + 1, touchJoystickPositionOptions, labelColor, false, true, () =>
				{
					// Any value other than "Anchored" means the joystick follows the finger, and
					// the input manager is refreshed so the change shows at once.
					CustomSettings.AnchorTouchJoystick = _touchJoystickPositionSelector.SelectedValue == "Anchored";
					GameInput.Instance.InputManager.UpdateTouchSettings();
				});
				_touchJoystickPositionSelector.SetSelectedValue(CustomSettings.AnchorTouchJoystick ? "Anchored" : "Follow Finger", true);
				_controls.Add(_touchJoystickPositionSelector);
				y += rowHeight;
				// Checkboxes get no change callback here; Update detects a toggle by comparing the
				// value before and after each checkbox's Update.
				_enableTapForOk = new Checkbox(x, y, CustomSettings.EnableTouchForOk, "Enable Tap for OK:", labelXOffset, z + 1, labelColor);
				_controls.Add(_enableTapForOk);
				_enableTapForOk.Visible = true;
				y += rowHeight;
				
				_hideTouchButtons = new Checkbox(x, y, CustomSettings.HideTouchButtons, "Hide Touch Buttons:", labelXOffset, z + 1, labelColor);
				_controls.Add(_hideTouchButtons);
				_hideTouchButtons.Visible = true;
				y += rowHeight;
				
				_hideTouchJoystick = new Checkbox(x, y, CustomSettings.HideTouchJoystick, "Hide Touch Joystick:", labelXOffset, z + 1, labelColor);
				_controls.Add(_hideTouchJoystick);
				_hideTouchJoystick.Visible = true;
				y += rowHeight;
				
				// Continue is added last to _controls, which is the position Update checks before
				// it accepts Action.
				_confirmLabel = new SelectableTextBlock(x, y, z, "Continue", labelColor, GameFontType.MenuHeader, true);
				_controls.Add(_confirmLabel);
				
				GameInput.Instance.InputManager.DisplayTouchControls(3);
			}
			else
			{
				var y = 94;
				const string selectLanguageInstructionsKey = "SelectLanguagePrompt";
				
				var options = new List<UsableOption<Language>>();
				var textColor = Color.black;
				foreach (var value in Enum.GetValues(typeof(Language)))
				{
					// skip RawText and Unspecified
					if ((Language)value == Language.Unspecified || (Language)value == Language.RawText)
					{
						continue;
					}
					
					options.Add(new UsableOption<Language>((Language)value, selectableLabelColor, ((Language)value).GetDescription()));
				}

				// The prompt is centered on x 160 by subtracting half its measured width, and the
				// selector goes 24 pixels lower.
				_languageLabel = new TextBlock((s) => 160 - GameFont.MeasureStringWidth(s) / 2, y, z + 1, selectLanguageInstructionsKey, textColor, GameFontType.MenuText, true);
				y += 24;
				_languageSelector = new SideScrollSelector<Language>(160, y, z + 1, options, textColor, true, true, () =>
				{
					CustomSettings.Language = _languageSelector.SelectedValue;
					Text.Localization.SetLanguage(CustomSettings.Language);
					CustomSettings.HasSelectedLanguage = true;
				});
				_languageSelector.SetSelectedValue(defaultSelection, true);
				// In this layout the selector is the only control and so also the last, so Action
				// while it is active finishes the screen.
				_controls.Add(_languageSelector);
			}
			
			// Index 0 is the language selector in both layouts, so it starts with focus.
			_controls[0].Active = true;
		}
		
		public void Update()
		{
			if (IsDone)
			{
				return;
			}
			
			_languageSelector.Update();
			
			if (PlatformSettings.IncludeTouchSettings)
			{
				_touchJoystickPositionSelector.Update();
				// Takes a snapshot of the value and lets the checkbox handle input, then writes
				// the setting and refreshes touch input only if the value changed.
				var currentSetEnableTouchForOk = _enableTapForOk.Value;
				_enableTapForOk.Update();
				if (_enableTapForOk.Value != currentSetEnableTouchForOk)
				{
					CustomSettings.EnableTouchForOk = _enableTapForOk.Value;
					GameInput.Instance.InputManager.UpdateTouchSettings();
				}
				
				var currentSetHideTouchButtons = _hideTouchButtons.Value;
				_hideTouchButtons.Update();
				if (_hideTouchButtons.Value != currentSetHideTouchButtons)
				{
					CustomSettings.HideTouchButtons = _hideTouchButtons.Value;
					GameInput.Instance.InputManager.UpdateTouchSettings();
				}
				
				var currentSetHideTouchJoystick = _hideTouchJoystick.Value;
				_hideTouchJoystick.Update();
				if (_hideTouchJoystick.Value != currentSetHideTouchJoystick)
				{
					CustomSettings.HideTouchJoystick = _hideTouchJoystick.Value;
					GameInput.Instance.InputManager.UpdateTouchSettings();
				}
			}
			
			if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsTriggered(GameButton.Down))
			{
				// Example with the six touch controls: from index 5 (Continue), Down gives 6,
				// which is out of range, so nothing moves; Up gives 4 and plays the cursor sound.
				var currentIndex = _controls.IndexOf(_controls.FirstOrDefault(x => x.Active));
				var targetIndex = currentIndex + (GameInput.Instance.IsTriggered(GameButton.Up) ? -1 : 1);
				if (targetIndex >= 0 && targetIndex < _controls.Count)
				{
					SoundEffects.PlayCursor();
					_controls[currentIndex].Active = false;
					_controls[targetIndex].Active = true;
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Action) && _controls[_controls.Count - 1].Active)
			{
				SoundEffects.PlayDecision();
				
				// done making selections
				CustomSettings.HasSelectedLanguage = true;
				CustomSettings.Language = _languageSelector.SelectedValue;
				// The language is written again from the selector before saving, so the saved
				// value matches what is shown.
				CustomSettings.SaveCurrentConfigSettings();
				IsDone = true;
			}
		}
		
		public void Dispose()
		{
			_languageLabel.Dispose();
			// Only the touch layout creates this label. Every other control, Continue included, is
			// disposed through _controls.
			if (_touchJoystickPositionLabel != null)
			{
				_touchJoystickPositionLabel.Dispose();
			}
			_controls.ForEach((x) => x.Dispose());
		}
		
		private SideScrollSelector<Language> _languageSelector;
		private TextBlock _languageLabel;
		private TextBlock _touchJoystickPositionLabel;
		private SelectableTextBlock _confirmLabel;
		private Checkbox _enableTapForOk;
		private SideScrollSelector<string> _touchJoystickPositionSelector;
		private Checkbox _hideTouchJoystick;
		private Checkbox _hideTouchButtons;

		/// <summary>
		/// Selectable controls in navigation order; the last one is the entry that accepts Action.
		/// </summary>
		private List<ISelectableUIElement> _controls;
		
		/// <summary>
		/// Set once Continue is accepted; after that Update returns at once.
		/// </summary>
		public bool IsDone { get; private set; }
	}
}
