/*
 * A page of wrapped instruction lines, with optional input controls placed below them and an
 * optional Continue tooltip, all built hidden. Show reveals them, gives the first input control
 * focus and runs the on-show action. Update moves focus with Up and Down and finishes the page
 * when a Continue button exists and Crawl is triggered. Subclasses may override Update and Dispose
 * and set IsDone themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Input;
using Assets.Scripts.Text;

namespace Assets.Scripts.UI.Controls.TitleScreen
{
	public class TouchControlInstructionsPage
	{
		public bool IsDone { get; protected set; }
		
		public TouchControlInstructionsPage(string rawInstructionsText, bool showContinueButton, Func<int, int, int, List<ISelectableUIElement>> createInputControls, Action onShow, bool centerInstructions = false)
		{
			_controls = new List<IUIElement>();
			
			var x = 8;
			var y = 40;
			const int textZ = 32701;
			const int rowHeight = 18;
			
			// instructions
			
			var textLines = WindowUtility.SplitStringIntoLines(Text.Localization.Localize(rawInstructionsText), GameFontType.MenuText, 320 - x, 0);
			// Lines are wrapped to 312 pixels (320 minus the margin of 8). The projection advances
			// y as a side effect, and ToList runs it at once, so y already points past the last
			// line when the input controls are placed.
			var labels = textLines.Select((s) =>
			{
				// Centered lines sit at 160 minus half their width; other lines sit at the left
				// margin.
				var textBlock = new TextBlock((t) => centerInstructions ? 160 - GameFont.MeasureStringWidth(t) / 2 : x, y, textZ, s, UnityEngine.Color.black, GameFontType.MenuText, true);
				y += rowHeight;
				return textBlock;
			}).ToList();
			_controls.AddRange(labels);
			
			y += 4;
			
			// input controls
			
			_inputControls = new List<ISelectableUIElement>();
			if (createInputControls != null)
			{
				_inputControls.AddRange(createInputControls(x, y, textZ));
				// Each input control is assumed to take one 18-pixel row.
				y += rowHeight * _inputControls.Count;
				y += 4;
			}
			
			_controls.ForEach(s => s.Visible = false);
			_inputControls.ForEach(s => s.Visible = false);
			
			// continue
			
			if (showContinueButton)
			{
				_continueButton = new ButtonTooltip(x, y, textZ, GameButton.Crawl, "Continue", UnityEngine.Color.black);
				_continueButton.Visible = false;
			}
			
			_onShow = onShow;
		}
		
		public virtual void Show()
		{
			_controls.ForEach(x => x.Visible = true);
			_inputControls.ForEach(x => x.Visible = true);
			if (_continueButton != null)
			{
				_continueButton.Visible = true;
			}
			if (_inputControls.Count > 0)
			{
				_inputControls[0].Active = true;
			}
			if (_onShow != null)
			{
				_onShow();
			}
		}
		
		public virtual void Update()
		{
			foreach (var element in _inputControls)
			{
				// Focus stays within the list: Down stops at the last control and Up stops at the
				// first.
				if (_inputControlIndex + 1 < _inputControls.Count && GameInput.Instance.IsTriggered(GameButton.Down))
				{
					SoundEffects.PlayCursor();
					_inputControls[_inputControlIndex].Active = false;
					_inputControlIndex++;
					_inputControls[_inputControlIndex].Active = true;
				}
				else if (_inputControlIndex > 0 && GameInput.Instance.IsTriggered(GameButton.Up))
				{
					SoundEffects.PlayCursor();
					_inputControls[_inputControlIndex].Active = false;
					_inputControlIndex--;
					_inputControls[_inputControlIndex].Active = true;
				}
				element.Update();
			}
			
			// Without a Continue button this check never fires, so such pages must set IsDone some
			// other way.
			if (_continueButton != null && GameInput.Instance.IsTriggered(GameButton.Crawl))
			{
				IsDone = true;
			}
		}
		
		public virtual void Dispose()
		{
			_controls.ForEach(x => x.Dispose());
			_inputControls.ForEach(x => x.Dispose());
			if (_continueButton != null)
			{
				_continueButton.Dispose();
			}
		}

		private List<IUIElement> _controls;
		private List<ISelectableUIElement> _inputControls;
		private ButtonTooltip _continueButton;
		
		private Action _onShow;
		/// <summary>
		/// Index of the focused input control; it starts at 0, matching the control Show activates.
		/// </summary>
		private int _inputControlIndex;
	}
}
