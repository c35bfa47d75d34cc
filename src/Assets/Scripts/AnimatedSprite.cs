/*
 * Shows a sequence of sprites cut from one texture on a single GameObject. It steps to the next
 * frame each time the accumulated frame time reaches the animation speed, wrapping back to the
 * first frame. Positions are given in pixels with y growing downward and are converted to world
 * units at 16 pixels per unit, the same pixels-per-unit used to create every frame sprite.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts
{
	public class AnimatedSprite
	{
		private GameObject _gameObject;
		private SpriteRenderer _spriteRenderer;
		private List<Sprite> _frames;
		private float _timeSinceLastFrame;
		private int _animationFrame;
		private float _animationSpeed;
		private bool _animate;
		private bool _visible;

		public bool Animate
		{
			get
			{
				return _animate;
			}
			set
			{
				_animate = value;
				// Turning animation off also rewinds it through ResetAnimation, while turning it
				// on keeps the current frame.
				if (!_animate)
				{
					ResetAnimation();
				}
			}
		}

		public bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_visible = value;
				_gameObject.SetActive(value);
			}
		}

		public Color Color
		{
			get
			{
				return _spriteRenderer.color;
			}
			set
			{
				_spriteRenderer.color = value;
			}
		}

		public int Width
		{
			get
			{
				return (int)_spriteRenderer.sprite.rect.width;
			}
		}

		public int Height
		{
			get
			{
				return (int)_spriteRenderer.sprite.rect.height;
			}
		}

		public AnimatedSprite(int x, int y, int z, Texture2D texture, Rect[] frames, float animationSpeed = 0.25f, string name = "Animated sprite")
		{
			_animationSpeed = animationSpeed;

			_gameObject = new GameObject { name = name };
			_spriteRenderer = _gameObject.AddComponent<SpriteRenderer>();
			_spriteRenderer.sortingOrder = z;

			_frames = new List<Sprite>();

			foreach (var rect in frames)
			{
				_frames.Add(Sprite.Create(texture, rect, Vector2.zero, 16));
			}

			// SetPosition reads the current frame's height, so frames must hold at least one rect
			// before this call.
			SetPosition(x, y);

			UpdateSprite();

			Animate = true;
		}

		public void SetMaterial(Material material)
		{
			_spriteRenderer.material = material;
		}

		/// <summary>
		/// The pivot is the bottom-left corner, so the frame height is subtracted to put the
		/// sprite's top edge at y; for y = 0 and a 32-pixel-high frame the position is 15 - 2 = 13,
		/// and the sprite spans 13 to 15.
		/// </summary>
		public void SetPosition(int x, int y)
		{
			// 0.0625 is the size of 1 pixel in unity space
			_gameObject.transform.position = new Vector3(x * 0.0625f, y * -0.0625f + 15 - (int)_frames[_animationFrame].rect.height * 0.0625f);
		}

		public void ResetAnimation()
		{
			_animationFrame = 1;
			_timeSinceLastFrame = 0;
			UpdateSprite();
		}

		private void UpdateSprite()
		{
			_spriteRenderer.sprite = _frames[_animationFrame];
		}

		public void Update()
		{
			if (!Animate)
				return;

			_timeSinceLastFrame += GameTime.DeltaTime;

			if (_timeSinceLastFrame >= _animationSpeed)
			{
				// Time past the threshold is dropped, so at most one frame advances per call; the
				// default 0.25 caps playback at four frames per second.
				_timeSinceLastFrame = 0;
				_animationFrame++;

				if (_animationFrame >= _frames.Count)
				{
					_animationFrame = 0;
				}

				UpdateSprite();
			}
		}

		public void Dispose()
		{
			Object.Destroy(_gameObject);
		}
	}
}
