/*
 * Drives a countdown shown as purple MM:SS text near the top-right corner of the screen. SetTime
 * loads the seconds, Start shows the text and lets Update subtract frame time, and Update redraws
 * only when the rounded-up whole second changes. Stop zeroes the time and hides the text; Dispose
 * releases the text block once.
 */
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using UnityEngine;

namespace Assets.Scripts
{
	public class GameTimer
	{
		const GameFontType FONT = GameFontType.ChatText;

		float _timeRemaining;
		TextBlock _timeDisplay;
		bool _running;
		bool _disposed;
		bool _visible;

		public bool Visible {
			get { return _visible; }
			set {
				// Visibility is forced off while no time remains, so calling Start with zero
				// seconds keeps the text hidden.
				_visible = value && _timeRemaining > 0;
				_timeDisplay.Visible = _visible;
			}
		}

		public GameTimer()
		{
			// The x position is computed per string so the text stays right-aligned 4 pixels from
			// the screen's right edge.
			_timeDisplay = new TextBlock(
				(string s) => GameScreen.MaxScreenX - GameFont.MeasureStringWidth(s, FONT) - 4,
				4,
				28900,
				string.Empty,
				GameFont.GetColor(Graphics.SystemColor.Purple),
				FONT);
			_timeDisplay.Visible = false;
		}

		public void SetTime(float seconds)
		{
			_timeRemaining = seconds;
			UpdateDisplay();
		}

		public void Start()
		{
			_running = true;
			Visible = true;
			UpdateDisplay();
		}

		public void Stop()
		{
			_running = false;
			_timeRemaining = 0;
			Visible = false;
		}

		public void Update()
		{
			if (!_running || _timeRemaining <= 0)
				return;
			// Redraw only on a whole-second change: 3.2 seconds rounds up to 4, and after 0.3
			// seconds 2.9 rounds up to 3, so the text is refreshed.
			int start = Mathf.CeilToInt(_timeRemaining);
			_timeRemaining -= GameTime.DeltaTime;
			int end = Mathf.CeilToInt(_timeRemaining);
			if (start == end)
				return;
			UpdateDisplay();
		}

		void UpdateDisplay()
		{
			int ceilTimeRemaining = Mathf.CeilToInt(_timeRemaining);
			// For example 125.4 seconds rounds up to 126, giving 2 minutes and 6 seconds and the
			// text "02:06".
			int minutes = Mathf.FloorToInt(ceilTimeRemaining / 60f);
			int seconds = ceilTimeRemaining - (minutes * 60);
			_timeDisplay.SetText(
				$"{(minutes < 10 ? "0" : string.Empty)}{minutes}:{(seconds < 10 ? "0" : string.Empty)}{seconds}"
			);
		}

		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			_timeDisplay.Dispose();
		}
	}
}
