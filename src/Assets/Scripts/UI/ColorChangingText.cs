/*
 * Wraps a TextBlock and blends its colour linearly from a starting colour to a target colour over
 * 0.25 seconds, advanced by Update each frame. SetColor always starts from the colour currently
 * shown, so a change requested mid-blend continues from the partial colour.
 */
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using System;
using UnityEngine;

namespace Assets.Scripts.UI
{
	// Helper class for text that fades smoothly between colors
	public class ColorChangingText
	{
		public bool Visible
		{
			get
			{
				return _text.Visible;
			}
			set
			{
				_text.Visible = value;
			}
		}

		private TextBlock _text;

		private const float COLOR_CHANGE_SPEED = 0.25f; // time to change colors in seconds

		private Color _currentColor;
		private Color _startingColor;
		private Color _targetColor;

		private bool _isChangingColor;
		private float _timeRemaining;

		public ColorChangingText(Func<string, int> x, int y, int z, GameFontType font, string text, Color color, bool noTextShadow=false)
		{
			_startingColor = color;
			_currentColor = color;
			_text = new TextBlock(x, y, z, text, color, font, noTextShadow);

			UpdateColor(_currentColor);
		}

		public void SetColor(Color color)
		{
			_isChangingColor = true;
			_startingColor = _currentColor;
			_targetColor = color;
			// From rest the remaining time is 0, which gives the full 0.25 seconds. If 0.1 seconds
			// were still left, the new blend runs for 0.15 seconds.
			_timeRemaining = COLOR_CHANGE_SPEED - _timeRemaining;
		}

		private void UpdateColor(Color color)
		{
			_text.SetColor(_currentColor);
		}

		public void Update()
		{
			if (!_isChangingColor)
			{
				return;
			}

			_timeRemaining -= GameTime.DeltaTime;
			if (_timeRemaining <= 0)
			{
				_timeRemaining = 0;
				_isChangingColor = false;
			}

			// The blend factor is 1 minus remaining/0.25. For example, 0.125 seconds left gives
			// halfway. On the last frame the remaining time is clamped to 0, so the target colour
			// is reached exactly.
			float r = _startingColor.r + (_targetColor.r - _startingColor.r) * (1f - (_timeRemaining / COLOR_CHANGE_SPEED));
			float g = _startingColor.g + (_targetColor.g - _startingColor.g) * (1f - (_timeRemaining / COLOR_CHANGE_SPEED));
			float b = _startingColor.b + (_targetColor.b - _startingColor.b) * (1f - (_timeRemaining / COLOR_CHANGE_SPEED));
			float a = _startingColor.a + (_targetColor.a - _startingColor.a) * (1f - (_timeRemaining / COLOR_CHANGE_SPEED));
			_currentColor = new Color(r, g, b, a);
			UpdateColor(_currentColor);
		}

		public void Dispose()
		{
			_text.Dispose();
		}
	}
}
