/*
 * Shows a full-width banner with centred text that fades in, stays up for a fixed time and then
 * fades out. Update must be called each frame to advance it. ShowNotification sets the text and
 * starts or restarts the cycle. Update moves through three states in order: fading in, holding,
 * and fading out. It steps opacity by elapsed game time and pushes the result to both the text and
 * the background through UpdateOpacity. Dispose releases both objects and does nothing on later
 * calls.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using System;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class BannerNotification: IDisposableGameObject
	{
		public bool Disposed
		{
			get;
			private set;
		}

		public bool Visible
		{
			get
			{
				return _text.Visible;
			}
			set
			{
				_bannerBackground.SetActive(value);
				_text.Visible = value;
			}
		}

		private readonly GameObject _bannerBackground;
		private SpriteRenderer _bannerBackgroundRenderer;

		private readonly TextBlock _text;

		private const float DISPLAY_TIME = 2.5f;
		private const float FADE_IN_SECONDS = 0.25f;
		private const float FADE_OUT_SECONDS = 0.5f;

		private float _displayTimeRemaining;
		private bool _fadingIn;
		private bool _fadingOut;
		private float _opacity;
		private GameFontType _font;

		public BannerNotification()
		{
			_font = GameFontType.MenuText;
			int xPos = GameScreen.MinPossibleScreenX;
			const int yPos = 45;
			const int height = 40;
			const int zPos = 30390;
			// The x position is a function of the string, so every text change is re-centred: the
			// screen's left edge plus half the width, minus half the measured text width.
			_text = new TextBlock(s => GameScreen.MinPossibleScreenX + (GameScreen.MaxPossibleWidth / 2) - (GameFont.MeasureStringWidth(s, _font) / 2), yPos + (height / 2) - 3, zPos + 2, string.Empty, new Color(1, 1, 1, 1), _font, true);
            
			_bannerBackground = TransitionManager.CreateAlphaWindow(xPos, yPos, GameScreen.MaxPossibleWidth, height, null, null);
			_bannerBackgroundRenderer = _bannerBackground.GetComponent<SpriteRenderer>();
            _bannerBackgroundRenderer.sortingOrder = zPos;

			_opacity = 0f;

			UpdateOpacity();
		}

        public void ShowNotification(string text, params string[] parameters)
        {
            SetText(text, parameters);
            _fadingOut = false;
            // A banner that is already fully shown just has its hold timer reset to another 2.5
            // seconds. Otherwise it fades in, and the timer starts only once opacity reaches 1.
            if (_opacity < 1f)
            {
                _fadingIn = true;
            }
            else if (_opacity >= 1f)
            {
                _displayTimeRemaining = DISPLAY_TIME;
            }
        }

        private void SetText(string text, params string[] parameters)
		{
            _text.SetText(text, parameters);
		}

		private void UpdateOpacity()
		{
			_text.Opacity = (int)(_opacity * 255);
			const float MAX_T = 0.75f;
			// Text alpha runs from 0 to 255, while the black background is capped at 0.75 of the
			// opacity, so a fully shown banner is 75% opaque.
			_bannerBackgroundRenderer.color = new Color(0, 0, 0, (_opacity / 1) * MAX_T);
		}

		public void Update()
		{
			if (_fadingIn)
			{
				// With a 0.25-second fade, a frame of 0.05 seconds adds 0.2, so the banner is
				// fully opaque after five such frames.
				_opacity += GameTime.DeltaTime / FADE_IN_SECONDS;
				if (_opacity >= 1f)
				{
					_opacity = 1f;
					_fadingIn = false;
					_displayTimeRemaining = DISPLAY_TIME;
				}
				UpdateOpacity();
			}
			else if (_fadingOut)
			{
				_opacity -= GameTime.DeltaTime / FADE_OUT_SECONDS;
				if (_opacity <= 0f)
				{
					_opacity = 0f;
					_fadingOut = false;
				}
				UpdateOpacity();
			}
			else
			{
				// This branch also runs while the banner is idle at zero opacity; the expired
				// timer then starts a fade-out that clamps straight back to zero.
				_displayTimeRemaining -= GameTime.DeltaTime;
				if (_displayTimeRemaining <= 0f)
				{
					_fadingOut = true;
				}
			}
		}

		public void Dispose()
		{
			if (Disposed)
			{
				return;
			}
			Disposed = true;
			_text.Dispose();
			UnityEngine.Object.Destroy(_bannerBackground);
		}
	}
}
