/*
 * Wraps one SpriteRenderer GameObject together with a layout function that maps a window rectangle
 * (x, y, width, height) to a pixel region relative to that window. UpdatePositionAndBounds turns
 * the region into a world position at 16 pixels per unit, with layout y counting downward. Unless
 * DoNotScaleWithWindow is set, it also stretches the sprite to fill the region. One constructor
 * cuts a new sprite from a windowskin texture; the other adopts an existing object as fixed-size
 * content.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.UI.Windows
{
	public class WindowSprite
	{
		public GameObject GameObject;
		private Func<int, int, int, int, Rect> _updatePositionAndBounds;

		public bool DoNotScaleWithWindow { get; set; }

		private float _baseScale;

		public int XOffset { get; set; }
		public int YOffset { get; set; }

		private int _opacity;

		public virtual int Opacity
		{
			get { return _opacity; }
			set
			{
				// Keeps the renderer's RGB and sets only alpha, mapping 0–255 to 0–1; 200 gives
				// about 0.78.
				_opacity = value;
				var spriteRenderer = GameObject.GetComponent<SpriteRenderer>();
				spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, _opacity / 255f);
			}
		}

		private bool _visible;

		public bool Visible
		{
			get { return _visible; }
			set
			{
				// The GameObject is touched only when the cached flag changes, so the flag must
				// match the object's real state; each constructor sets it to match.
				if (_visible != value)
				{
					GameObject.SetActive(value);
					_visible = value;
				}
			}
		}

		/// <summary>
		/// Adopts an existing object: only its sorting order is set, it is never stretched, and it
		/// is taken as already visible.
		/// </summary>
		public WindowSprite(GameObject parentWindow, GameObject sprite, Func<int, int, int, int, Rect> updatePositionAndBounds, int z)
		{
			GameObject = sprite;
			_updatePositionAndBounds = updatePositionAndBounds;
			GameObject.GetComponent<SpriteRenderer>().sortingOrder = z;
			DoNotScaleWithWindow = true;
			_visible = true;
		}

		/// <summary>
		/// Sprite.Create uses a bottom-left pivot and 16 pixels per unit, matching the 1/16 scale
		/// in UpdatePositionAndBounds. The object starts inactive with Visible false until a caller
		/// shows it.
		/// </summary>
		public WindowSprite(string name, GameObject parentWindow, Texture2D windowskin, Rect spriteRect, int z, Func<int, int, int, int, Rect> updatePositionAndBounds, float scale = 1)
		{
			_updatePositionAndBounds = updatePositionAndBounds;

			GameObject = new GameObject { name = name };
			GameObject.AddComponent<SpriteRenderer>();
			GameObject.transform.parent = parentWindow.transform;
			_baseScale = scale;
			GameObject.transform.localScale = new Vector3(scale, scale, scale);
			var spriteRenderer = GameObject.GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = Sprite.Create(windowskin, new Rect(spriteRect.x, spriteRect.y, spriteRect.width, spriteRect.height), Vector2.zero, 16);
			spriteRenderer.sortingOrder = z;
			GameObject.SetActive(false);
		}

		public void UpdatePositionAndBounds(int x, int y, int width, int height)
		{
			var region = _updatePositionAndBounds(x, y, width, height);
			var newX = region.x + x + XOffset;
			// Region height is added because the pivot is the sprite's bottom-left corner while
			// layout Y counts down from the top, so the pivot must sit at the region's lower edge.
			var newY = region.y + y + YOffset + region.height;

			var spriteRenderer = GameObject.GetComponent<SpriteRenderer>();
			var spriteRect = spriteRenderer.sprite.rect;
			if (!DoNotScaleWithWindow)
			{

				// Example: a 12-pixel-wide source slice laid out 96 wide with base scale 1 gets an
				// X scale of 8.
				GameObject.transform.localScale = new Vector2(region.width / spriteRect.width * _baseScale, region.height / spriteRect.height * _baseScale);
			}
			const float pixelScale = 1f / 16;
			// Pixel coordinates become world units by dividing by 16; Y is negated and then offset
			// by 15 units.
			GameObject.transform.position = new Vector3(newX * pixelScale, newY * -pixelScale + 15, 1);
		}

		public virtual void Destroy()
		{
			UnityEngine.Object.Destroy(GameObject);
		}
	}
}
