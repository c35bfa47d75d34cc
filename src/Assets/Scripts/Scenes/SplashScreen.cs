/*
 * Plays a fixed sequence of logo splashes, then hands off to the title screen, or goes straight
 * there when constructed with skip set. Start builds the splash list and sets a five-frame warmup.
 * Update first uses up warmup frames, then drives the current splash's fade timeline. When that
 * splash reports done, Update disposes it and takes the next one off the front of the list, or
 * shows the title screen once the list is empty. A splash's begin callback can reset the shared
 * warmup counter, which pauses the sequence for more frames.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Audio;
using UnityEngine;

namespace Assets.Scripts.Scenes
{
	public class SplashScreen : GameScene
	{
		private int _warmupFramesRemaining;
		private readonly bool _skip;
		private List<Splash> _splashes;
		private Splash _currentSplash;

		protected override string[] RequiredAssetPacks
		{
			get { return new string[0]; }
		}
		public SplashScreen(bool skip)
		{
			_skip = skip;
		}
		public override void Start()
		{
			base.Start();
			if (!CanStart)
			{
				return;
			}
			_splashes = new List<Splash>();
			_splashes.Add(new Splash(.3f, 1.3f, .3f, ResourceUtility.LoadTexture("Splash", "TorreviaSplash"), (new Color(1, 1, 1, 1)), .5f));
			_splashes.Add(new Splash(.3f, 0, 2f, ResourceUtility.LoadTexture("Splash", "ValdavexSplash"), (new Color(1, 1, 1, 1)), 1, () =>
			{
				AudioInterface.PlaySound("Magic Whoosh 1 (0.05)", 70, 100, 50);
				// Reusing the warmup counter holds the sequence for eight frames after the whoosh
				// starts.
				_warmupFramesRemaining = 8;
			}));
			_warmupFramesRemaining = 5;
			_currentSplash = _splashes[0];
			if (_skip)
			{
				ShowTitleScreen();
			}
		}
		private void ShowTitleScreen()
		{
			PlayerSettings.ShowTitleScreen(false);
		}

		protected override void Update()
		{
			base.Update();
			// While warmup frames remain, the splash timeline does not advance, so those frames'
			// GameTime.DeltaTime is never counted.
			if (_warmupFramesRemaining > 0)
			{
				_warmupFramesRemaining--;
				return;
			}
			if (_currentSplash == null)
			{
				return;
			}
			_currentSplash.Update();
			if (!_currentSplash.IsDone)
			{
				return;
			}
			_currentSplash.Dispose();
			if (_splashes.Count > 0)
			{
				_currentSplash = _splashes[0];
				_splashes.RemoveAt(0);
				_currentSplash.Begin();
			}
			else
			{
				_currentSplash = null;
				ShowTitleScreen();
			}
		}

		public override void Dispose()
		{
			foreach (var splash in _splashes)
			{
				splash.Dispose();
			}
		}

		/// <summary>
		/// One logo over a background, stepped through fade-in, idle and fade-out phases, each
		/// timed by _timeRemaining counting down by GameTime.DeltaTime.
		/// </summary>
		private sealed class Splash
		{
			private GameObject _logo;
			private GameObject _background;
			private bool _fadingIn;
			private bool _idling;
			private readonly float _fadeInTime;
			private readonly float _idleTime;
			private readonly float _fadeOutTime;
			private float _logoOpacity;
			private float _timeRemaining;
			private readonly Action _onBegin;
			public bool IsDone { get; private set; }

			public Splash(float fadeInTime, float idleTime, float fadeOutTime, Texture2D logoTexture, Color backgroundColor, float logoScale = 1f, Action onBegin = null)
			{
				_fadingIn = true;
				_idleTime = idleTime;
				_fadeInTime = fadeInTime;
				_fadeOutTime = fadeOutTime;
				_timeRemaining = _fadeInTime;
				_onBegin = onBegin;
				_background = TransitionManager.CreateTransition("Alpha - white background", backgroundColor);
				_background.GetComponent<SpriteRenderer>().color = backgroundColor;
				_background.GetComponent<SpriteRenderer>().sortingOrder = 0;
				_logo = SpriteUtility.CreateSprite(0,
					0,
					logoTexture,
					null,
					1, string.Empty, logoScale);
				// The logo starts fully transparent, and Update raises its alpha during fade-in.
				_logo.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			}
			public void Begin()
			{
				if (_onBegin != null)
				{
					_onBegin();
				}
			}
			public void Update()
			{
				if (IsDone)
				{
					return;
				}
				_timeRemaining -= GameTime.DeltaTime;
				// When a phase ends, any leftover negative time is dropped and the next phase
				// starts with its full duration.
				if (_timeRemaining <= 0)
				{
					if (_fadingIn)
					{
						_fadingIn = false;
						_timeRemaining = _idleTime;
						_idling = true;
						_logoOpacity = 1;
					}
					else if (_idling)
					{
						_idling = false;
						_timeRemaining = _fadeOutTime;
					}
					else
					{
						IsDone = true;
						return;
					}
				}
				else if (!_idling)
				{
					// Worked example: a 0.3 fade-in with 0.15 left gives 1 - 0.5 = 0.5, and a 2
					// fade-out with 0.5 left gives 0.25. During idle the opacity stays at 1.
					_logoOpacity = _fadingIn ? 1 - (_timeRemaining / _fadeInTime) : _timeRemaining / _fadeOutTime;
				}
				_logo.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, _logoOpacity);
			}
			public void Dispose()
			{
				UnityEngine.Object.Destroy(_logo);
				UnityEngine.Object.Destroy(_background);
			}
		}
	}
}
