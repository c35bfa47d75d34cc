using System;
using System.Linq;
using Assets.Scripts.Graphics;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts
{
	#region TransitionManager

	/// <summary>
	/// Responsible for transitioning the game from one state to another.
	/// Examples include fading the screen out black and back in (e.g. - going into a battle).
	/// </summary>
	public static class TransitionManager
	{
		#region Class Variables

		/// <summary>
		/// The time a map transition takes.
		/// </summary>
		public const float MAP_TRANSITION_TIME = 0.3f;

		/// <summary>
		/// THe time an erase screen transition takes.
		/// </summary>
		public const float ERASE_SCREEN_TRANSITION_TIME = 0.65f;

		/// <summary>
		/// The time any transition normally takes.
		/// </summary>
		public const float TRANSITION_TIME = 0.65f;

		/// <summary>
		/// The game object that houses all sprite renderers used for straight black 
		/// transition screens.
		/// </summary>
		private static GameObject _transitionGameObject;

		/// <summary>
		/// The time that the fade in should last for, in seconds.
		/// </summary>
		private static float _fadeInDuration;

		/// <summary>
		/// The time that the fade out should last for, in seconds.
		/// </summary>
		private static float _fadeOutDuration;

		/// <summary>
		/// The amount of time to pause between fade in and fade out.
		/// </summary>
		private static float _pauseTimeBetweenFades;

		/// <summary>
		/// Whether or not the transition is currently fading in (vs. fading out).
		/// </summary>
		private static bool _fadingIn;

		/// <summary>
		/// The time remaining until the end of this transition.  Update moves this 
		/// variable closer to 0 over time.
		/// </summary>
		private static float _fadeTimeRemaining;

		// ------------------------------------

		/// <summary>
		/// If true, ALL transition screens will not be shown and will 
		/// instead show instantly.
		/// To be used for debugging and in paricular for Automated Tests, where the transition
		/// screens get in the way.
		/// </summary>
		public static bool InstantTransitions { get; set; }

		/// <summary>
		/// Returns whether or not the transition screen is currently visible.
		/// </summary>
		public static bool ScreenVisible { get; private set; }

		/// <summary>
		/// Returns whether or not the transition screen is currently entirely black.
		/// </summary>
		public static bool ScreenInvisible { get; private set; }

		// ------------------------------------

		/// <summary>
		/// The game object that houses all sprite renderers used for erasing the screen.
		/// </summary>
		private static GameObject _eraseScreenGameObject;

		private static bool _isRestoreScreenQueued;

		/// <summary>
		/// The color adjuster handling the fade out of the screen for the erase screening.
		/// </summary>
		private static ColorAdjuster _eraseScreenColorAdjuster;

		/// <summary>
		/// The sprite renderer used for the erase screening.
		/// </summary>
		private static SpriteRenderer _eraseScreenSpriteRenderer;

		/// <summary>
		/// Returns whether or not the screen is currently erased.
		/// </summary>
		public static bool ScreenErased { get; private set; }

		/// <summary>
		/// Returns whether or not the screen is currently in the middle of erasing.
		/// </summary>
		public static bool IsErasingScreen { get; private set; }

		/// <summary>
		/// Returns whether or not the screen is currently restoring itself after erasing.
		/// The Restoration is not true immediately after erasing; only while in the middle
		/// of restoring.
		/// </summary>
		public static bool IsRestoringScreen { get; private set; }

		// ------------------------------------

		/// <summary>
		/// Returns whether or not the game is currently in the middle of a transition.
		/// </summary>
		public static bool IsTransitioning => _transitionActive || IsErasingScreen || IsRestoringScreen;

		/// <summary>
		/// Returns whether or not a transition is supposed to occur, but hasn't actually yet
		/// due to the pause time between transitiopns.
		/// </summary>
		public static bool IsTransitionPending => _fadeTimeRemaining > 0;

		/// <summary>
		/// Whether or not a fade transition is currently active.
		/// </summary>
		private static bool _transitionActive;

		/// <summary>
		/// The Action to call after the current transition is complete.
		/// </summary>
		private static Action _postTransitionCallback;

		/// <summary>
		/// Certain transitions wait for the next Update cycle to actually update, due to the 
		/// logic that should happen because of the call in GameManager.
		/// </summary>
		private static bool _skipNextTransitionUpdate;

		/// <summary>
		/// Whether the post transition callback should wait until the fade in has finished: the call only fades in.
		/// </summary>
		private static bool _callbackAfterFadeIn;

		#endregion

		#region Constructor

		/// <summary>
		/// The erase overlay starts fully transparent. Its order of 31402 is below the 32730 of the
		/// fade overlay, so a fade to black covers it.
		/// </summary>
		static TransitionManager()
		{
			_eraseScreenGameObject = CreateTransition("Transition - erase screen", new Color(0, 0, 0, 0));
			_eraseScreenSpriteRenderer = _eraseScreenGameObject.GetComponent<SpriteRenderer>();
			_eraseScreenSpriteRenderer.sortingOrder = 31402;
			_eraseScreenColorAdjuster = new ColorAdjuster();
            _eraseScreenColorAdjuster.SetColor(new Color(0, 0, 0, 0), 0.0f);
        }

		#endregion

		#region Black Transitions

		/// <summary>
		/// Calls a transition where the game just fades out.
		/// </summary>
		/// <param name="callbackAfterFadeOut">Method to call after the game is faded out (black).</param>
		/// <param name="transitionTime">The length of time the screen should fade out.</param>
		public static void FadeOut(Action callbackAfterFadeOut = null, float transitionTime = MAP_TRANSITION_TIME, bool dontCountAsTransitioning = true)
		{
			// When the screen is already black, the callback runs at once and no transition
			// starts.
			if (ScreenInvisible)
			{
				if (callbackAfterFadeOut != null)
				{
					callbackAfterFadeOut();
				}

				return;
			}

			// The fade-in time is 0, so the screen stays black after the callback.
			Transition(true, 0, transitionTime, callbackAfterFadeOut, .01f, dontCountAsTransitioning);
		}

		/// <summary>
		/// Calls a transition where the game just fades in.
		/// </summary>
		/// <param name="callbackAfterFadeIn">Method to call after the game is faded back in.</param>
		/// <param name="transitionTime">The length of time the screen should fade in.</param>
		public static void FadeIn(Action callbackAfterFadeIn = null, float transitionTime = MAP_TRANSITION_TIME, bool dontCountAsTransitioning = true)
		{
			if (ScreenVisible)
			{
				if (callbackAfterFadeIn != null)
				{
					callbackAfterFadeIn();
				}

				return;
			}

			// The fade-out time is 0, which makes _callbackAfterFadeIn true, so the callback waits
			// until the screen is fully visible.
			Transition(false, transitionTime, 0, callbackAfterFadeIn, .01f, dontCountAsTransitioning);
		}

		/// <summary>
		/// Calls a transition for the game to use that fades out to black and then
		/// back in after calling the given callback method to do something in the
		/// game.  If the game is already faded out, will only fade back in.
		/// </summary>
		/// <param name="callbackAfterFadeOut">Method to call after the game is faded out (black).</param>
		/// <param name="transitionInTime">The length of time the screen should fade in.</param>
		/// <param name="transitionOutTime">The length of time the screen should fade out.</param>
		/// <param name="pauseTimeBetweenFades">The length of time to pause at full black between fade in and out.</param>
		public static void Transition(Action callbackAfterFadeOut = null, float transitionInTime = TRANSITION_TIME, float transitionOutTime = TRANSITION_TIME, float pauseTimeBetweenFades = .01f)
		{
			// When the screen is already black, only the fade-in runs. With a non-zero out time,
			// the callback then fires while still black, as the fade-in begins.
			Transition(!ScreenInvisible, transitionInTime, transitionOutTime, callbackAfterFadeOut, pauseTimeBetweenFades);
		}

		/// <summary>
		/// Calls a transition for the game to use.
		/// </summary>
		/// <param name="fadeOut">If true, the screen should fade out to black.  Otherwise, it should fade in.</param>
		/// <param name="transitionInTime">The length of time the screen should fade in.</param>
		/// <param name="transitionOutTime">The length of time the screen should fade out.</param>
		/// <param name="callback">Method to call after the game is faded black or back in.</param>
		/// <param name="pauseTimeBetweenFades">The length of time to pause at full black between fade in and out.</param>
		private static void Transition(bool fadeOut, float transitionInTime, float transitionOutTime, Action callback, float pauseTimeBetweenFades = .01f, bool dontCountAsTransitioning = false)
		{
			// With both times at 0, Update forces opacity to 0 and ends the transition within this
			// call. The screen is left visible, even for FadeOut, and the callback runs before
			// this method returns.
			if (InstantTransitions)
			{
				transitionInTime = 0;
				transitionOutTime = 0;
			}

			_transitionActive = true;

			_fadingIn = false;
			_pauseTimeBetweenFades = pauseTimeBetweenFades;
			_fadeOutDuration = transitionOutTime;
			if (!fadeOut)
			{
				_fadeOutDuration = 0;
			}

			_fadeInDuration = transitionInTime;
			_postTransitionCallback = callback;
			_callbackAfterFadeIn = !fadeOut && transitionOutTime == 0;

			// A single fade object is created on first use and reused by every later transition.
			if (_transitionGameObject == null)
			{
				_transitionGameObject = CreateTransition("Transition - transition game object");
			}

			// Fade time remaining here will actually get decremented by GameTime.DeltaTime 
			// more after calling Update, so just add that on now to prevent it from coming 
			// out too short.
			_fadeTimeRemaining = _fadeOutDuration + GameTime.DeltaTime;
			// When an erase is animating, Update handles only the erase, so the fade's first step
			// waits until the erase ends.
			Update();
		}

		#endregion

		#region Erase Screen Transition

		/// <summary>
		/// Erases the screen.  When set to full speed, fades the screen black in a pixelated,
		/// jagged way.
		/// Since this erases the screen, there will need to be a way to restore the screen
		/// later, possibly through a RestoreScreen call.
		/// </summary>
		public static void EraseScreen()
		{
			// Repeated calls during an erase are ignored. Calling during a restore sends the
			// overlay back toward black.
			if (IsErasingScreen)
			{
				return;
			}

            IsErasingScreen = true;
			IsRestoringScreen = false;
            _eraseScreenColorAdjuster.SetColor(new Color(0, 0, 0, 1), ERASE_SCREEN_TRANSITION_TIME);
        }

		/// <summary>
		/// Restores the screen after it has been erased.
		/// </summary>
		public static void RestoreScreen()
		{
			if (IsRestoringScreen)
			{
				return;
			}

			IsErasingScreen = false;
			IsRestoringScreen = true;
            _eraseScreenColorAdjuster.SetColor(new Color(0, 0, 0, 0), ERASE_SCREEN_TRANSITION_TIME);
        }

		/// <summary>
		/// Instantly changes the screen to an erased state.
		/// </summary>
		public static void InstantlyShowErasedScreen()
		{
			// The renderer is written here as well because UpdateErase copies the color only while
			// IsChangingColor is true. Neither instant method changes the erase flags.
			_eraseScreenColorAdjuster.SetColor(new Color(0, 0, 0, 1), 0);
			_eraseScreenSpriteRenderer.color = _eraseScreenColorAdjuster.CurrentColor;
		}

		/// <summary>
		/// Instantly changes the screen to a restored state after being erased.
		/// </summary>
		public static void InstantlyHideErasedScreen()
		{
			_eraseScreenColorAdjuster.SetColor(new Color(0, 0, 0, 0), 0);
			_eraseScreenSpriteRenderer.color = _eraseScreenColorAdjuster.CurrentColor;
		}

		#endregion

		#region Update

		/// <summary>
		/// Updates any transition that might be happening.
		/// </summary>
		public static void Update()
		{
			// An animating erase takes priority, so fade transitions do not advance until it stops
			// changing color.
			if (_eraseScreenColorAdjuster.IsChangingColor)
			{
				UpdateErase();
				return;
			}

			if (_transitionActive)
			{
				UpdateTransition();
			}
		}

		/// <summary>
		/// Updates the erasing or restoring of the screen.
		/// </summary>
		private static void UpdateErase()
		{
			_eraseScreenColorAdjuster.Update();
			_eraseScreenSpriteRenderer.color = _eraseScreenColorAdjuster.CurrentColor;
			// The screen counts as erased only once alpha reaches 1.
			ScreenErased = _eraseScreenColorAdjuster.CurrentColor.a >= 1;

			if ((IsErasingScreen || IsRestoringScreen) && !_eraseScreenColorAdjuster.IsChangingColor)
			{
				IsErasingScreen = false;
				IsRestoringScreen = false;
			}
		}

		/// <summary>
		/// Updates the black screen transition if it's currently active.
		/// </summary>
		private static void UpdateTransition()
		{
			// This is set when switching to the fade-in, so the full fade-in duration starts
			// counting on the next frame.
			if (_skipNextTransitionUpdate)
			{
				_skipNextTransitionUpdate = false;
				return;
			}

			_fadeTimeRemaining -= GameTime.DeltaTime;

			float timeLengthRatio = 0;
			// A phase with zero length keeps the ratio at 0, so a zero fade-out phase shows full
			// black. For example, a 0.3 s fade-out is at opacity 0.5 after 0.15 s.
			if ((_fadingIn && _fadeInDuration > 0) || (!_fadingIn && _fadeOutDuration > 0))
			{
				timeLengthRatio = Mathf.Clamp((_fadeTimeRemaining / (_fadingIn ? _fadeInDuration : _fadeOutDuration)), 0, 1);
			}

			float opacity = _fadingIn ? timeLengthRatio : 1 - timeLengthRatio;

			if (_fadeInDuration == 0 && _fadeOutDuration == 0)
			{
				opacity = 0;
			}

			_transitionGameObject.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, opacity);

			ScreenVisible = opacity <= 0;
			ScreenInvisible = opacity >= 1;

			if (_fadeTimeRemaining <= 0)
			{
				// If there's a pause between fade out and fade in, handle it.
				if (!_fadingIn && _fadeInDuration > 0)
				{
					// During the pause the opacity stays at 1. The pause is counted down only
					// after the fade-out time has run out.
					if (_pauseTimeBetweenFades > 0)
					{
						_pauseTimeBetweenFades -= GameTime.DeltaTime;
						return;
					}

					// After the pause, handle the fade in.
					_fadingIn = true;
					_fadeTimeRemaining = _fadeInDuration;
					_skipNextTransitionUpdate = true;
					// When _callbackAfterFadeIn is set, the callback is held until the fade-in
					// ends, in the branch that clears _transitionActive.
					if (_callbackAfterFadeIn)
					{
						return;
					}
				}
				else
				{
					// Consider outselves out of a transition if we're not fading back in.
					_transitionActive = false;
				}

				if (_postTransitionCallback != null)
				{
					Action tempCopyOfCallback = _postTransitionCallback;
					_postTransitionCallback();

					// Note: If in the middle of the callback above there was another transition
					// queued up, the _postTransitionCallback will not be null and thus we
					// should be safe from wiping out the new transition callback.
					if (tempCopyOfCallback == _postTransitionCallback)
					{
						_postTransitionCallback = null;
					}
				}
			}
		}

		#endregion

		#region Transition Creation

		/// <summary>
		/// Used for creating a black window that blocks background objects.  The
		/// width and height are in pixels.
		/// </summary>
		public static GameObject CreateAlphaWindow(int x, int y, int width, int height, Color? color = null, int? z = null)
		{
			if (color == null)
			{
				color = new Color(0, 0, 0, 1);
			}

			var spriteRendererObject = new GameObject();
			spriteRendererObject.name = "Alpha Window";
			var pixel = ResourceUtility.LoadTexture("Splash", "Pixel");

			// Set the created window to Image5 on the top level.
			var spriteRenderer = spriteRendererObject.AddComponent<SpriteRenderer>();
			// Without z, the order is 32730, the same as the fade overlay.
			spriteRenderer.sortingOrder = z == null ? 32730 : (int)z;

			// Create the sprite and set its values.
			spriteRenderer.sprite = Sprite.Create(pixel, new Rect(0, 0, 1, 1), Vector2.zero, 16);
			spriteRenderer.color = (Color)color;

			// Scale each pixel to match the customized width and height of the
			// alpha window, and then set the scaled window to take up exactly the
			// pixels we want it to take up on the screen.
			spriteRendererObject.transform.position = new Vector3(x * .0625f, (y + height) * -.0625f + 15f);
			// The 1-pixel sprite at 16 pixels per unit is 0.0625 units wide, so scaling by width
			// and height makes it exactly that many pixels.
			spriteRendererObject.transform.localScale = new Vector3(width, height, 1);

			return spriteRendererObject;
		}

		public static GameObject CreateTransition(string name, Color? color = null)
		{
			if (color == null)
			{
				color = new Color(0, 0, 0, 1);
			}

			var spriteRendererObject = new GameObject();
			spriteRendererObject.name = name;
			var pixel = ResourceUtility.LoadTexture("Splash", "Pixel");

			// Set the created window to Image5 on the top level.
			var spriteRenderer = spriteRendererObject.AddComponent<SpriteRenderer>();
			spriteRenderer.sortingOrder = 32730;

			// Create the sprite and set its values.
			spriteRenderer.sprite = Sprite.Create(pixel, new Rect(0, 0, 1, 1), Vector2.zero, 16);
			spriteRenderer.color = (Color)color;

			spriteRendererObject.transform.position = new Vector3((float)GameScreen.MinPossibleScreenX * .0625f, GameScreen.CameraStartY);
			// The overlay is two wider than MaxPossibleWidth and starts at MinPossibleScreenX.
			spriteRendererObject.transform.localScale = new Vector3(GameScreen.MaxPossibleWidth + 2, GameScreen.Height, 1);

			return spriteRendererObject;
		}

		#endregion
	}

	#endregion
}
