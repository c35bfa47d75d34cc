/*
 * Builds a modal notice about the playthrough limit: a 75% black backdrop over the screen, a
 * centered framed window with two or three text lines, and an OK button hint under its right edge.
 * It starts hidden; setting Visible to true shows it. While it is visible, Update hides it when
 * Action or Cancel is pressed.
 */
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using UnityEngine;

namespace Assets.Scripts.UI.Windows
{
	public class PlaythroughMaxWarningWindow
	{
		private Window _window;
		private GameObject _backgroundAlpha;

		private TextBlock _textLine1;
		private TextBlock _textLine2;
		private TextBlock _textLine3;
		private ButtonTooltip _okTooltip;

		private bool _visible;

		public bool Visible {
			get { return _visible; }
			set
			{
				_visible = value;
				// The null checks are needed because the third line may never be created.
				if (_textLine1 != null) _textLine1.Visible = value;
				if (_textLine2 != null) _textLine2.Visible = value;
				if (_textLine3 != null) _textLine3.Visible = value;
				_backgroundAlpha.SetActive(value);
				_window.Visible = value;
				_okTooltip.Visible = value;
			}
		}

		public PlaythroughMaxWarningWindow()
		{
			// The backdrop sits at this depth and the window, text and button hint one above it;
			// the Window is given that depth relative to 32501.
			var z = 32501 + 200;
			_backgroundAlpha = TransitionManager.CreateAlphaWindow(GameScreen.MinPossibleScreenX, 0, GameScreen.MaxPossibleWidth, 240, new Color(0, 0, 0, 0.75f), z);
			z++;

			var lineHeight = 11;
			var border = 4;
			var winWidth = 240;
			var textLines = new []{ "PlaythroughLimitLine1", "PlaythroughLimitLine2", "PlaythroughLimitLine3"};
			// The height is computed for all three lines even when the third is skipped: 11 + 33 +
			// 4 = 48. On a 320 by 240 layout this centers the window at (40, 96).
			var winHeight = lineHeight + lineHeight*textLines.Length + border;
			var winX = 160 - winWidth / 2;
			var winY = 120 - winHeight/2;
			_window = new Window("Confirmation Window", z - 32501, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain)
			{
				ShowFrameAndBackground = true
			};
			_window.UpdatePositionAndBounds(winX, winY, winWidth, winHeight);
			_window.Visible = true;

			winX += 8;
			winY += 8;

			_textLine1 = new TextBlock(winX, winY, z, textLines[0]);
			winY += lineHeight;
			_textLine2 = new TextBlock(winX, winY, z, textLines[1]);
			winY += lineHeight;
			// The third line is only created when its localized text is not empty, so a language
			// can use two lines.
			if (Localization.Localize(textLines[2]).Length > 0)
			{
				_textLine3 = new TextBlock(winX, winY, z, textLines[2]);
				winY += lineHeight;
			}

			// Placed 2 pixels under the window's bottom edge (96 + 48 + 2 = 146), then
			// right-aligned with the window's right edge at 280 once its width is known.
			_okTooltip = new ButtonTooltip(0, 120 - winHeight / 2 + winHeight + 2, z, GameButton.Action, "OK", false);
			_okTooltip.X = 160 - winWidth/2 + winWidth - _okTooltip.Width;

			Visible = false;
		}

		public void Update()
		{
			if (!_visible) return;

			if (GameInput.Instance.IsTriggered(GameButton.Action) || GameInput.Instance.IsTriggered(GameButton.Cancel))
			{
				// Hiding is the only close action, so the owner must check Visible to learn that
				// the notice was dismissed.
				Visible = false;
				Audio.SoundEffects.PlayDecision();
			}
		}

		public void Dispose()
		{
			if (_textLine1 != null) _textLine1.Dispose();
			if (_textLine2 != null) _textLine2.Dispose();
			if (_textLine3 != null) _textLine3.Dispose();
			UnityEngine.Object.Destroy(_backgroundAlpha);
			_okTooltip.Dispose();
			_window.Dispose();
		}
	}
}
