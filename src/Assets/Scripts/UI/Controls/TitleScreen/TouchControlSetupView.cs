/*
 * Runs the touch setup as four pages in order: the language tap page, a page that unhides and
 * enables the touch controls, a page with checkboxes to hide them, and a closing note. A
 * full-screen white overlay hides each page change. When a page finishes, the overlay fades to
 * opaque over FADE_TIME, the old page is disposed and the next one shown while covered, and then
 * the overlay fades back out. Input reaches the current page only while no fade is running.
 */
using System.Collections.Generic;
using Assets.Scripts.Config;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.TitleScreen
{
	public class TouchControlSetupView
	{
		private const float FADE_TIME = 0.3f;
		
		public TouchControlSetupView()
		{
			// Touch controls stay off during the language page; the second page's on-show action
			// turns them back on.
			GameInput.Instance.InputManager.DisableTouchControls();
			_fade = TransitionManager.CreateTransition("Touch Settings Fade", new Color(1, 1, 1, 1));
			// The overlay starts fully transparent, matching the adjuster's starting color.
			SpriteUtility.SetSpriteColor(_fade, 1, 1, 1, 0);
			
			_fadeAdjuster = new ColorAdjuster();
			_fadeAdjuster.SetColor(new Color(1, 1, 1, 0), 0);
			
			_pages = new List<TouchControlInstructionsPage>();
			_pages.Add(new LanguageSelectionTouchControlPage());
			
			_pages.Add(new TouchControlInstructionsPage("These are the controls.  Joystick on the left, buttons on the right.", true, null, () =>
			{
				CustomSettings.HideTouchJoystick = false;
				CustomSettings.HideTouchButtons = false;
				GameInput.Instance.InputManager.EnableTouchControls();
			}));
			
			_pages.Add(new TouchControlInstructionsPage("The controls often get in the way.  We recommend hiding them.", true, (x, y, z) =>
			{
				var controls = new List<ISelectableUIElement>();
				var labelXOffset = GameFont.MeasureStringWidth("Touch Joystick Position:", GameFontType.MenuText, true) + 4;
				var hideTouchButtons = new Checkbox(x, y, CustomSettings.HideTouchButtons, "Hide Touch Buttons:", labelXOffset, z + 1, Color.black);
				// These checkboxes report changes through OnChanged, which writes the setting and
				// refreshes touch input at once.
				hideTouchButtons.OnChanged = () =>
				{
					CustomSettings.HideTouchButtons = hideTouchButtons.Value;
					GameInput.Instance.InputManager.UpdateTouchSettings();
				};
				controls.Add(hideTouchButtons);
				hideTouchButtons.Visible = true;
				y += 18;
				
				var hideTouchJoystick = new Checkbox(x, y, CustomSettings.HideTouchJoystick, "Hide Touch Joystick:", labelXOffset, z + 1, Color.black);
				hideTouchJoystick.OnChanged = () =>
				{
					CustomSettings.HideTouchJoystick = hideTouchJoystick.Value;
					GameInput.Instance.InputManager.UpdateTouchSettings();
				};
				controls.Add(hideTouchJoystick);
				hideTouchJoystick.Visible = true;
				
				return controls;
			}, null));
			
			_pages.Add(new TouchControlInstructionsPage("The controls can be changed at any time in the settings menu.", true, null, null));
			
			_pages[0].Show();
		}
		
		public void Update()
		{
			if (_fadeAdjuster.IsChangingColor)
			{
				// Alpha is copied before the adjuster advances, so the overlay trails the adjuster
				// by one frame.
				SpriteUtility.SetSpriteColor(_fade, 1, 1, 1, _fadeAdjuster.CurrentColor.a);
				_fadeAdjuster.Update();
				
				// if fading in the next overlay and the fade is done, switch to the new overlay and fade out
				if (!_fadeAdjuster.IsChangingColor && _overlayFadingIn)
				{
					// Reached only at the end of a fade to opaque, so the finished page is
					// released while it is hidden.
					_pages[_pageIndex].Dispose();
					_pageIndex++;
					if (_pageIndex >= _pages.Count)
					{
						// After the last page the overlay is left opaque; Dispose removes it.
						IsDone = true;
						return;
					}
					_pages[_pageIndex].Show();
					_overlayFadingIn = false;
					_fadeAdjuster.SetColor(new Color(1, 1, 1, 0), FADE_TIME);
				}
				return;
			}
			
			_pages[_pageIndex].Update();
			
			if (_pages[_pageIndex].IsDone)
			{
				_fadeAdjuster.SetColor(new Color(1, 1, 1, 1), FADE_TIME);
				// Marks this fade as covering a page change, so its end advances to the next page.
				_overlayFadingIn = true;
			}
		}
		
		public void Dispose()
		{
			UnityEngine.Object.Destroy(_fade);
		}
		
		public bool IsDone { get; private set; }
		
		private List<TouchControlInstructionsPage> _pages;
		private int _pageIndex;
		private GameObject _fade;
		private ColorAdjuster _fadeAdjuster;
		private bool _overlayFadingIn;
	}
}
