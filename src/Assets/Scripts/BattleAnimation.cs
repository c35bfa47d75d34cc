/*
 * Plays a cell-based battle animation in which each frame lists cells cut from a texture laid out
 * five cells per row, and each cell is shown as its own sprite GameObject. NextFrame recycles the
 * previous frame's GameObjects through a cache, fires the frame's sound, flash and shake timings,
 * and builds the new cells. When the texture has a light layer, a parallel set of cells is built
 * from it in lockstep and drawn at a higher sort order. Update drives the target flash fade and
 * advances frames, and Dispose destroys every cell.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Assets.Scripts.Graphics;
using Assets.Scripts.Audio;
using Assets.Scripts.Data;

namespace Assets.Scripts
{
	public class BattleAnimation : IAnimation, IColorable
	{
		private static Dictionary<string, Sprite> _cachedAnimationCells;
		private const float FLASH_FADE_IN_TIME = 0.083f;
		private const float FLASH_FADE_OUT_TIME = 0.3f;

		private bool _muteAudio;

		public bool IsDone
		{
			// The animation counts as done only after the last frame has passed and any target
			// flash fade started by its timings has also finished.
			get { return _animation == null || _disposed || (_frame >= _animation.Frames.Length && (_targetFlashColorAdjuster == null || !_targetFlashColorAdjuster.IsChangingColor)); }
		}

		private int _width;
		public int Width
		{
			get { return _width; }
		}

		private int _height;
		public int Height
		{
			get { return _height; }
		}

		public bool Loop { get; set; }

		private bool _disposed;
		private bool _visible;

		public bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				for (int i = 0; i < ActiveCells.Count; i++)
				{
					if (ActiveCells[i] != null)
					{
						ActiveCells[i].SetActive(value);
					}
				}
				for (int i = 0; i < _activeLightCells.Count; i++)
				{
					if (_activeLightCells[i] != null)
					{
						_activeLightCells[i].SetActive(value);
					}
				}
				_visible = value;
			}
		}

		private bool _hasColorOverride;
		private Color _color;

		public Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				if (_color == value)
				{
					return;
				}
				_color = value;
				SetColor();
				// Mid gray 0.5 with full alpha is the neutral tint that Reset restores; any other
				// color counts as an override, which SetColor applies even when the screen
				// saturation is 1.
				_hasColorOverride = value != new Color(0.5f, 0.5f, 0.5f, 1f);
			}
		}

		protected Data.Animation _animation;
		protected int _frame;
		protected bool _updateFrame;
		private bool _animate;

		public int Frame
		{
			get { return _frame; }
		}

		public bool Animate
		{
			get { return _animate; }
			set { _animate = value; }
		}

		/// <summary>
		/// Hidden cell GameObjects are kept here for reuse by the next frame; the light lists
		/// mirror the main lists index by index.
		/// </summary>
		private List<GameObject> _cachedCells;
		private List<GameObject> _activeLightCells, _cachedLightCells;

		public List<GameObject> ActiveCells { get; private set; }

		private int _x;
		private int _y;
		private int _z;
		private Texture2D _animationTexture, _lightAnimationTexture;
		private GameObject _parent;

		private List<IColorable> _targetSprites;
		private bool _flashPendingFadeOut;
		private ColorAdjuster _targetFlashColorAdjuster;
		private Color _startingColor;
		private GameScreen _screen;
		private bool _fastAnimations;

		public BattleAnimation(
			GameScreen screen,
			Data.Animation animation,
			int x = 0,
			int y = 0,
			int z = 27700,
			GameObject parent = null,
			int customWidth = 0,
			int customHeight = 0,
			IEnumerable<IColorable> targetSprites = null,
			int zOffset = 0,
			bool muteAudio = false,
			bool fastAnimations = false)
		{
			_screen = screen;

			_visible = true;
			_animate = true;
			_muteAudio = muteAudio;
			_fastAnimations = fastAnimations;

			_x = x;
			_y = y;
			_z = z + zOffset;
			_parent = parent;
			_animation = animation;
			_targetSprites = targetSprites == null ? new List<IColorable>() : targetSprites.ToList();

			if (customWidth > 0)
			{
				_width = customWidth;
			}
			else
			{
				// The default size is 128 pixels for large-cell animations and 96 otherwise, the
				// same size CreateFrame uses to slice the texture.
				_width = animation.HasLargeCellSize ? 128 : 96;
			}

			if (customHeight > 0)
			{
				_height = customHeight;
			}
			else
			{
				_height = animation.HasLargeCellSize ? 128 : 96;
			}

			ActiveCells = new List<GameObject>();
			_cachedCells = new List<GameObject>();
			_activeLightCells = new List<GameObject>();
			_cachedLightCells = new List<GameObject>();

			string textureName = _animation.TextureName;

			if (!string.IsNullOrEmpty(textureName))
			{
				_animationTexture = ResourceUtility.LoadTexture("Battle", textureName);
				// No-tint textures raise the sort order to at least 28899 plus the offset and get
				// no light layer; other textures may load a separate light-layer texture.
				if (NoTintTextures.IsNoTintAnimation(_animationTexture.name))
				{
					_z = Mathf.Max(z, 28899 + zOffset);
				}
				else if (NoTintTextures.AnimationHasLightLayer(_animationTexture.name))
				{
					_lightAnimationTexture = ResourceUtility.LoadTexture("Battle", NoTintTextures.GetLightLayerTextureName(_animationTexture.name));
				}
			}

			Reset();
		}

		public virtual void Reset()
		{
			if (_disposed)
			{
				return;
			}

			// Starting at -1 lets NextFrame's increment land on frame 0, and clearing _updateFrame
			// makes the first Update call wait instead of advancing again.
			_frame = -1;
			_updateFrame = false;
			NextFrame();
			_color = new Color(0.5f, 0.5f, 0.5f, 1f);
			_hasColorOverride = false;
		}

		protected void NextFrame()
		{
			if (_disposed)
			{
				return;
			}

			// Past the end, a looping animation wraps to 0; otherwise the cells are hidden and
			// _frame stays at or beyond the frame count, which IsDone and SetPosition check.
			_frame++;

			if (_animation != null && _frame >= _animation.Frames.Length)
			{
				if (Loop)
				{
					_frame = 0;
				}
				else
				{
					ActiveCells.ForEach(x => x.SetActive(false));
					if (_lightAnimationTexture != null)
					{
						_activeLightCells.ForEach(x => x.SetActive(false));
					}
					return;
				}
			}

			// Timings run before the texture check, so sounds and flashes still fire for an
			// animation that has no texture.
			RunTimedSfx();

			if (_animationTexture == null)
			{
				return;
			}

			// Move current cells to cached cells.
			// Generally, each animation frame only contains a certain amount of cells.
			// This means that if the cells to display in the next frame are less than
			// the ones we currently have positioned (displays), we move a cell to a
			// "cache" (queue), simply discarding the GameObject to insert in the next frame.
			while (ActiveCells.Count > 0)
			{
				var cell = ActiveCells.First();
				cell.SetActive(false);
				ActiveCells.Remove(cell);
				_cachedCells.Add(cell);

				// One light cell is moved for each main cell, because both lists were filled from
				// the same frame and hold the same count.
				if (_lightAnimationTexture != null)
				{
					var lightCell = _activeLightCells.First();
					lightCell.SetActive(false);
					_activeLightCells.Remove(lightCell);
					_cachedLightCells.Add(lightCell);
				}
			}

			var frame = _animation.Frames[_frame];
			CreateFrame(frame, _cachedCells, ActiveCells, _animationTexture, _z);
			if (_lightAnimationTexture != null)
			{
				// The light layer is drawn at a sort order of at least 28899, so it is never below
				// that order.
				CreateFrame(frame, _cachedLightCells, _activeLightCells, _lightAnimationTexture, Mathf.Max(_z, 28899));
			}

			SetColor();
		}

		private void CreateFrame(AnimationFrame frame, List<GameObject> cachedCells, List<GameObject> activeCells, Texture2D texture, int z)
		{
			int currentXCellCount = 0;
			foreach (var cell in frame.Cells)
			{
				int cellSize = _animation.HasLargeCellSize ? 128 : 96;
				// CellId indexes a grid five cells wide counted from the top left, while texture
				// rects count y from the bottom; for CellId 7, 96-pixel cells and a 480-pixel-high
				// texture, rectX = 2, rectY = 1, and the rect starts at (192, 480 - 192 = 288).
				int rectX = cell.CellId % 5;
				int rectY = cell.CellId / 5;

				Rect rect = new Rect(rectX * cellSize, (texture.height - ((rectY + 1) * cellSize)), cellSize, cellSize);

				GameObject animationCell;

				if (cachedCells.Count > 0)
				{
					animationCell = cachedCells[0];
					cachedCells.Remove(animationCell);

					try
					{
						animationCell.GetComponent<SpriteRenderer>().sprite = CreateCellSprite(texture, rect);
					}
					catch (Exception e)
					{
						// If the sprite cannot be made, the error is logged and the reused
						// GameObject is still placed, keeping its previous sprite.
						Logging.LogError("Animation failed to create frame.  Cell ID: " + cell.CellId + ", rect x: " + rectX + ", rect y: " + rectY + ". Anim ID: " + _animation.Id + ", Frame: " + _frame + ", Cell: " + currentXCellCount + ", Error: " + e.Message);
					}
				}
				else
				{
					animationCell = CreateCell(0, 0, texture, rect);
				}

				// Subtracting half the width and adding half the height means a full-size cell
				// with offset (0, 0) is centered on _x, _y; world y is flipped and offset by 15 at
				// 16 pixels per unit.
				int actualX = _x + cell.X - Width / 2;
				int actualY = _y + cell.Y + Height / 2;

				//getting the sprite to center in the cell... where cell should be the
				//metaphorical representation of the dimensions of the screen.
				//as determined by CANVAS WIDTH AND HEIGHT...

				animationCell.transform.position = new Vector3((actualX) * 0.0625f, (actualY) * -0.0625f + 15, 1);

				var spriteRenderer = animationCell.GetComponent<SpriteRenderer>();
				spriteRenderer.material = _screen.AlphaBlendMaterial;

				// Tones are scaled so that 100 maps to the 0.5 neutral and 200 maps to 1; alpha is
				// 1 - Opacity / 100, so Opacity 25 gives alpha 0.75.
				Color tintColor = new Color(cell.ToneRed / 200f, cell.ToneGreen / 200f, cell.ToneBlue / 200f, 1f - cell.Opacity / 100f);
				float tintSaturation = Mathf.Clamp01(cell.ToneGray / 100f);
				SpriteUtility.SetSpriteColor(spriteRenderer, tintColor.r, tintColor.g, tintColor.b, tintColor.a, tintSaturation);
				spriteRenderer.sortingOrder = z + currentXCellCount;

				animationCell.SetActive(_visible);

				activeCells.Add(animationCell);
				currentXCellCount++;
			}
		}

		/// <summary>
		/// Creates a cell sprite and returns the created GameObject.
		/// </summary>
		/// <param name="x">The X coordinate (in battle space) where the cell should be positioned.</param>
		/// <param name="y">The Y coordinate (in battle space) where the cell should be positioned.</param>
		/// <param name="texture">The texture the cell is taken from.</param>
		/// <param name="sourceRect">The area of the texture that holds the cell.</param>
		/// <returns>The cell sprite GameObject, placed at the animation's Z value.</returns>
		private GameObject CreateCell(int x, int y, Texture2D texture, Rect sourceRect)
		{
			// Create a cell with no position initially, because it will be set during the loop in CreateFrame.
			var sprite = SpriteUtility.CreateSprite(x, y, _z, CreateCellSprite(texture, sourceRect), "Animation Cell");
			if (_parent != null)
			{
				sprite.transform.parent = _parent.transform;
			}

			return sprite;
		}

		private Sprite CreateCellSprite(Texture2D texture, Rect sourceRect)
		{
			// The sprite cache is static, so every BattleAnimation shares it and Dispose leaves it
			// intact; entries are keyed by texture name and the rect's x and y.
			if (_cachedAnimationCells == null)
			{
				_cachedAnimationCells = new Dictionary<string, Sprite>();
			}

			string name = string.Format("{0}{1}{2}", texture.name, (int)sourceRect.x, (int)sourceRect.y);

			if (!_cachedAnimationCells.ContainsKey(name))
			{
				_cachedAnimationCells[name] = Sprite.Create(texture, sourceRect, Vector2.zero, 16f);
			}

			return _cachedAnimationCells[name];
		}

		private void SetColor()
		{
			// With no override and full screen saturation, the per-cell tint set by CreateFrame is
			// left as it is.
			if (_disposed || (!_hasColorOverride && _screen.TintSaturation == 1f))
			{
				return;
			}

			for (int x = 0; x < ActiveCells.Count; x++)
			{
				var data = _animation != null && _animation.Frames.Length > _frame && x < _animation.Frames[_frame].Cells.Length
					? _animation.Frames[_frame].Cells[x]
					: null;
				// Each cell uses the lower of its own gray tone and the screen saturation; a cell
				// with no matching frame data uses the screen value alone.
				float tintSaturation = Mathf.Min(data != null ? Mathf.Clamp01(data.ToneGray / 100f) : 1f, _screen.TintSaturation);
				SpriteUtility.SetSpriteColor(ActiveCells[x], Color.r, Color.g, Color.b, Color.a, tintSaturation);

				if (_lightAnimationTexture != null)
				{
					SpriteUtility.SetSpriteColor(_activeLightCells[x], Color.r, Color.g, Color.b, Color.a, tintSaturation);
				}
			}
		}

		public void SetPosition(int x, int y)
		{
			if (_disposed)
			{
				return;
			}

			if (_animation == null)
			{
				return;
			}

			// The new position is stored even after the animation has ended, so a later Reset
			// builds its cells there.
			_x = x;
			_y = y;

			if (_frame >= _animation.Frames.Length)
			{
				return;
			}

			for (int i = 0; i < _animation.Frames[_frame].Cells.Length; i++)
			{
				var cell = _animation.Frames[_frame].Cells[i];
				var animationCell = ActiveCells[i];

				int actualX = _x + cell.X;
				int actualY = _y + cell.Y;

				animationCell.transform.position = new Vector3((actualX - Width / 2) * 0.0625f, (actualY + Height / 2) * -0.0625f + 15, 1);

				if (_lightAnimationTexture != null)
				{
					_activeLightCells[i].transform.position = new Vector3((actualX - Width / 2) * 0.0625f, (actualY + Height / 2) * -0.0625f + 15, 1);
				}
			}
		}

		protected void RunTimedSfx()
		{
			if (_animation == null)
			{
				return;
			}

			foreach (AnimationTiming timing in _animation.FrameTimings)
			{
				// Timing frame indexes are one-based against the zero-based _frame, so a timing
				// with FrameIndex 1 fires when frame 0 is shown.
				if (timing.FrameIndex == _frame + 1)
				{
					ProcessAnimationEvent(timing);
				}
			}
		}

		protected void ProcessAnimationEvent(AnimationTiming timing)
		{
			if (!_muteAudio && timing.SoundEffect != null && timing.SoundEffect.name != "(OFF)")
			{
				AudioInterface.PlaySound(timing.SoundEffect);
			}

			if (timing.FlashScope == FlashScope.Target)
			{
				for (int i = 0; i < _targetSprites.Count; i++)
				{
					IColorable targetSprite = _targetSprites[i];

					if (targetSprite != null)
					{
						// One color adjuster serves every target, and the starting color is
						// captured only when no fade is running; a flash that interrupts another
						// therefore still fades back to the color from before the first flash.
						if (_targetFlashColorAdjuster == null)
						{
							_targetFlashColorAdjuster = new ColorAdjuster();
						}
						if (!_targetFlashColorAdjuster.IsChangingColor)
						{
							_startingColor = targetSprite.Color;
						}
						// Snapping to the target's current color with zero time makes the fade-in
						// start from where the target is now.
						_targetFlashColorAdjuster.SetColor(targetSprite.Color, 0);
						_flashPendingFadeOut = true;

						// Each channel moves from the 0.5 neutral toward its value out of 31,
						// scaled by power / 31; FlashRed 31 with green and blue 0 at power 31
						// gives (1, 0, 0), while power 0 leaves 0.5 gray.
						float flashMultiplier = (timing.FlashPower / 31f);
						float r = 0.5f + ((timing.FlashRed / 31f) - 0.5f) * flashMultiplier;
						float g = 0.5f + ((timing.FlashGreen / 31f) - 0.5f) * flashMultiplier;
						float b = 0.5f + ((timing.FlashBlue / 31f) - 0.5f) * flashMultiplier;
						var flashColor = new Color(r, g, b, 1f);
						_targetFlashColorAdjuster.SetColor(flashColor, FLASH_FADE_IN_TIME); //0.083f; 5 frames / 60 fps = 0.083
					}
				}
			}
			else if (timing.FlashScope == FlashScope.Screen)
			{
				_screen.NewFlashOnce(timing.FlashRed, timing.FlashGreen, timing.FlashBlue, timing.FlashPower, FLASH_FADE_IN_TIME);
			}

			// A shake is requested only for ScreenShake value 2, and only while the battle scene
			// is current.
			if (timing.ScreenShake == 2 && GameScene.CurrentSceneType == GameSceneType.Battle)
			{
				_screen.ShakeScreen(1, 5, false, 0.5f);
			}
		}

		public virtual void Update()
		{
			if (_disposed)
			{
				// It can happen - animations occasionally change targets (e.g. colors) for destroyed units
				return;
			}

			// The flash fade runs before the Animate check, so an animation that is not animating
			// still finishes fading its targets.
			if (_targetFlashColorAdjuster != null && _targetFlashColorAdjuster.IsChangingColor)
			{
				_targetFlashColorAdjuster.Update();

				for (int i = 0; i < _targetSprites.Count; i++)
				{
					IColorable targetSprite = _targetSprites[i];
					if (targetSprite != null)
					{
						targetSprite.Color = new Color(_targetFlashColorAdjuster.CurrentColor.r, _targetFlashColorAdjuster.CurrentColor.g, _targetFlashColorAdjuster.CurrentColor.b, targetSprite.Color.a);
					}
				}

				// When the fade-in to the flash color ends, a 0.3-second fade back to the starting
				// color begins; clearing the pending flag keeps this from repeating.
				if (!_targetFlashColorAdjuster.IsChangingColor && _flashPendingFadeOut)
				{
					_flashPendingFadeOut = false;
					_targetFlashColorAdjuster.SetColor(_startingColor, FLASH_FADE_OUT_TIME); //0.3f;
				}
			}

			if (!Animate)
				return;

			if (_updateFrame)
			{
				NextFrame();
			}
			// The flag flips on each call, so frames advance on every second Update: after Reset,
			// call 1 waits, call 2 advances and call 3 waits. With fast animations the flag stays
			// true after the first call, so frames advance on every call.
			_updateFrame = _fastAnimations || !_updateFrame; //skip every other frame
		}

		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}

			// Setting the flag first makes later calls to Reset, NextFrame, SetColor, SetPosition
			// and Update return early, and IsDone reports true.
			_disposed = true;

			ActiveCells.ForEach(x => UnityEngine.Object.Destroy(x));
			ActiveCells.Clear();
			_cachedCells.ForEach(x => UnityEngine.Object.Destroy(x));
			_cachedCells.Clear();

			_activeLightCells.ForEach(x => UnityEngine.Object.Destroy(x));
			_activeLightCells.Clear();
			_cachedLightCells.ForEach(x => UnityEngine.Object.Destroy(x));
			_cachedLightCells.Clear();

			_animationTexture = null;
			_animation = null;
		}
	}
}
