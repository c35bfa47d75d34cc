/*
 * Builds and drives a framed UI window out of WindowSprite pieces parented to one root GameObject:
 * a background, four stretched border strips, four corner pieces (plain, gem or joint variants)
 * and a blinking pause arrow, plus content objects that subclasses add. Each piece carries a
 * layout function, and UpdatePositionAndBounds stores the window rectangle and hands it to every
 * piece so each places itself. SetOpenAnimation and SetCloseAnimation seed a short height tween
 * that Update advances each frame. Contents stay hidden until an open finishes, and a finished
 * close hides and deactivates the window. The visibility and opacity setters cascade to the
 * pieces.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.UI.Controls;
using UnityEngine;

namespace Assets.Scripts.UI.Windows
{
	public class Window : IUIElement
	{
		/// <summary>
		/// Default background alpha on a 0–255 scale, applied through BackgroundOpacity when the
		/// components are built.
		/// </summary>
		public const int WINDOW_OPACITY = 200;
		public const int BATTLE_WINDOW_OPACITY = 255 - 30;

		public const int TOP_VERTICAL_PADDING = 8;
		public const int BOTTOM_VERTICAL_PADDING = 3;

		public const int HORIZONTAL_PADDING = 8;
		public const int TOOLTIP_CLEARANCE = 15;

		private int _x;
		private int _y;
		/// <summary>
		/// Base sorting order that every piece is layered from: background at _z, contents at _z +
		/// 2, borders at _z + 3, corners at _z + 4 or _z + 5, and the pause arrow at _z + 7.
		/// </summary>
		private int _z;
		private int _width;
		private int _height;

		/// <summary>
		/// Blink counter for the pause arrow, cycling 0–39 in Update; the arrow shows only on
		/// values 20–39.
		/// </summary>
		private int _pauseArrowCurrentFrame;

		/// <summary>
		/// Tween state: the window's Y and height at the start, the target height, and the time
		/// left out of the total interval. Update counts the time down and UpdateOpenCloseAnimation
		/// maps it to a height.
		/// </summary>
		private float _animationStartingY;
		private float _animationStartingHeight;
		private float _animationEndingHeight;
		private float _displayAnimationTimeRemaining;
		private float _displayAnimationInterval;

		private Texture2D _windowskin;

		private List<WindowSprite> _frameSprites;
		private WindowSprite _backgroundSprite;
		private WindowSprite _pauseArrowSprite;

		/// <summary>
		/// Content objects added through AddContent; Clear destroys them, while the frame,
		/// background and arrow live until Dispose.
		/// </summary>
		private List<WindowSprite> _contents;

		private bool _showFrameAndBackground = true;

		/// <summary>
		/// Subclasses set this to request the arrow; Clear resets it to false.
		/// </summary>
		protected bool ShowPauseArrow;
		private int _opacity;
		/// <summary>
		/// Acts as a fraction of Opacity when the Opacity setter recomputes the background alpha.
		/// </summary>
		private int _backgroundOpacity;

		public int X
		{
			get { return _x; }
		}

		public int Y
		{
			get { return _y; }
		}

		public int Z
		{
			get { return _z; }
		}

		public int Width
		{
			get { return _width; }
		}

		public int Height
		{
			get { return _height; }
		}

		/// <summary>
		/// Each animation start clears the opposite flag, and UpdateOpenCloseAnimation clears both
		/// on completion, so at most one is true at a time.
		/// </summary>
		protected bool IsClosing { get; private set; }
		protected bool IsOpening { get; private set; }

		public GameObject WindowGameObject { get; set; }

		/// <summary>
		/// Unchanged values return early; only the frame pieces and background are toggled, not the
		/// contents or the pause arrow.
		/// </summary>
		public virtual bool ShowFrameAndBackground
		{
			get { return _showFrameAndBackground; }
			set
			{
				if (_showFrameAndBackground == value)
				{
					return;
				}
				_showFrameAndBackground = value;
				_frameSprites.ForEach(x => x.Visible = _showFrameAndBackground);
				if (_backgroundSprite != null)
				{
					_backgroundSprite.Visible = _showFrameAndBackground;
				}
			}
		}

		/// <summary>
		/// Gates the pause-arrow blink in Update and is cleared when a close animation finishes.
		/// </summary>
		public virtual bool Active { get; set; }

		public virtual bool Visible
		{
			// Reads the root object's own active flag, so a window under an inactive parent still
			// reports true.
			get { return WindowGameObject.activeSelf; }
			set
			{
				WindowGameObject.SetActive(value);
				// Content sprites are toggled one by one so that each WindowSprite's cached
				// Visible flag stays in step.
				_contents.ForEach(x => x.Visible = value);
			}
		}

		public int Opacity
		{
			get { return _opacity; }
			set
			{
				_opacity = value;
				_contents.ForEach(x => x.Opacity = _opacity);
				_frameSprites.ForEach(x => x.Opacity = _opacity);
				if (_backgroundSprite != null)
				{
					// The background keeps its own alpha as a fraction of the overall opacity:
					// with Opacity 200 and BackgroundOpacity 200 it gets (int)(200 × 200 / 255) =
					// 156.
					_backgroundSprite.Opacity = (int) (_opacity * (_backgroundOpacity / 255f));
				}
				if (_pauseArrowSprite != null)
				{
					_pauseArrowSprite.Opacity = _opacity;
				}
			}
		}

		public int BackgroundOpacity
		{
			get { return _backgroundOpacity; }
			set
			{
				_backgroundOpacity = value;
				if (_backgroundSprite != null)
				{
					// Sets the background alpha directly, not scaled by Opacity; the next Opacity
					// assignment recomputes it as the product.
					_backgroundSprite.Opacity = value;
				}
			}
		}

		/// <summary>
		/// A tween length of 0.1, counted down in GameTime.DeltaTime units.
		/// </summary>
		private const float WINDOW_ANIMATION_DURATION = 100 / 1000f;

		public Window(string name = "", int zOffset = 0, WindowCorner topLeft = WindowCorner.Bejeweled, WindowCorner topRight = WindowCorner.Bejeweled, WindowCorner bottomLeft = WindowCorner.Bejeweled, WindowCorner bottomRight = WindowCorner.Bejeweled)
		{
			_z = 32501 + zOffset;
			WindowGameObject = new GameObject { name = "Window - " + name };
			// Both lists exist before CreateWindowComponents runs, and it replaces _frameSprites
			// with the built borders and corners.
			_contents = new List<WindowSprite> { };
			_frameSprites = new List<WindowSprite> { };
			CreateWindowComponents(topLeft, topRight, bottomLeft, bottomRight);
		}

		/// <summary>
		/// Each corner parameter picks that corner's look: HorizontalJoint and VerticalJoint use a
		/// double-length joint texture, Plain uses the plain border texture one sort step lower,
		/// and any other value uses the gem border texture.
		/// </summary>
		protected virtual void CreateWindowComponents(WindowCorner topLeft = WindowCorner.Bejeweled, WindowCorner topRight = WindowCorner.Bejeweled, WindowCorner bottomLeft = WindowCorner.Bejeweled, WindowCorner bottomRight = WindowCorner.Bejeweled)
		{
			_windowskin = ResourceUtility.LoadTexture("System", "system3");

			var plainWindowBorderWindowskin = ResourceUtility.LoadTexture("Menus", "MenuBorderPlainLowRes");
			var gemMenuBorderWindowskin = ResourceUtility.LoadTexture("Menus", "MenuBorderLowRes");
			var windowBorderWindowskin = gemMenuBorderWindowskin;
			var windowBottomJointWindowskin = ResourceUtility.LoadTexture("Menus", "Menu_BottomJoint");
			var windowTopJointWindowskin = ResourceUtility.LoadTexture("Menus", "Menu_TopJoint");
			var windowRightJointWindowskin = ResourceUtility.LoadTexture("Menus", "Menu_RightJoint");
			var windowLeftJointWindowskin = ResourceUtility.LoadTexture("Menus", "Menu_LeftJoint");

			int borderZ = 4;
			int cornerSize = 12;
			int borderThickness = 2;

			// Corner and border tiles are cut from a 36 × 36 region of the border texture. Unity
			// texture rects count y from the bottom, so the top corners sample at y = 24 (36 −
			// 12).
			int windowSizeX = 144 / 4;
			int windowSizeY = 144 / 4;

			// Top left corner
			WindowSprite upperLeftCornerSprite;
			// A horizontal joint at the top left is 24 wide and placed at x = −11, so it reaches
			// 11 pixels past the window's left edge; a vertical one is 24 tall and starts 11
			// pixels above the top.
			if (topLeft == WindowCorner.HorizontalJoint || topLeft == WindowCorner.VerticalJoint)
			{
				var sprite = topLeft == WindowCorner.HorizontalJoint
					? new WindowSprite("Frame upper left corner", WindowGameObject, windowTopJointWindowskin, new Rect(0, 0, cornerSize * 2, cornerSize), _z + borderZ + 1, (x, y, width, height) => new Rect(-cornerSize + 1, 0, cornerSize * 2, cornerSize))
					: new WindowSprite("Frame upper left corner", WindowGameObject, windowLeftJointWindowskin, new Rect(0, 0, cornerSize, cornerSize * 2), _z + borderZ + 1, (x, y, width, height) => new Rect(0, -cornerSize + 1, cornerSize, cornerSize * 2));

				upperLeftCornerSprite = sprite;
			}
			else
			{
				upperLeftCornerSprite = new WindowSprite("Frame upper left corner", WindowGameObject, topLeft == WindowCorner.Plain ? plainWindowBorderWindowskin : windowBorderWindowskin,
					new Rect(0, windowSizeY - cornerSize, cornerSize, cornerSize), _z + borderZ + (topLeft == WindowCorner.Plain ? 0 : 1), (x, y, width, height) => new Rect(0, 0, cornerSize, cornerSize));
			}

			// Top right corner
			WindowSprite upperRightCornerSprite;
			if (topRight == WindowCorner.HorizontalJoint || topRight == WindowCorner.VerticalJoint)
			{
				var sprite = topRight == WindowCorner.HorizontalJoint
					? new WindowSprite("Frame upper right corner", WindowGameObject, windowTopJointWindowskin, new Rect(0, 0, cornerSize * 2, cornerSize), _z + borderZ + 1, (x, y, width, height) => new Rect(width - cornerSize - 1, 0, cornerSize * 2, cornerSize))
					: new WindowSprite("Frame upper right corner", WindowGameObject, windowRightJointWindowskin, new Rect(0, 0, cornerSize, cornerSize * 2), _z + borderZ + 1, (x, y, width, height) => new Rect(width - cornerSize, -cornerSize + 1, cornerSize, cornerSize * 2));

				upperRightCornerSprite = sprite;
			}
			else
			{
				upperRightCornerSprite = new WindowSprite("Frame upper right corner", WindowGameObject, topRight == WindowCorner.Plain ? plainWindowBorderWindowskin : windowBorderWindowskin,
					new Rect(windowSizeX - cornerSize, windowSizeY - cornerSize, cornerSize, cornerSize), _z + borderZ + (topRight == WindowCorner.Plain ? 0 : 1), (x, y, width, height) => new Rect(width - cornerSize, 0, cornerSize, cornerSize));
			}

			// Bottom left corner
			WindowSprite lowerLeftCornerSprite;
			if (bottomLeft == WindowCorner.HorizontalJoint || bottomLeft == WindowCorner.VerticalJoint)
			{
				var sprite = bottomLeft == WindowCorner.HorizontalJoint
					? new WindowSprite("Frame lower left corner", WindowGameObject, windowBottomJointWindowskin, new Rect(0, 0, cornerSize * 2, cornerSize), _z + borderZ + 1, (x, y, width, height) => new Rect(0 - cornerSize + 1, height - cornerSize, cornerSize * 2, cornerSize))
					: new WindowSprite("Frame lower left corner", WindowGameObject, windowLeftJointWindowskin, new Rect(0, 0, cornerSize, cornerSize * 2), _z + borderZ + 1, (x, y, width, height) => new Rect(0, height - cornerSize - 1, cornerSize, cornerSize * 2));

				lowerLeftCornerSprite = sprite;
			}
			else
			{
				lowerLeftCornerSprite = new WindowSprite("Frame lower left corner", WindowGameObject, bottomLeft == WindowCorner.Plain ? plainWindowBorderWindowskin : windowBorderWindowskin,
					new Rect(0, 0, cornerSize, cornerSize), _z + borderZ + (bottomLeft == WindowCorner.Plain ? 0 : 1), (x, y, width, height) => new Rect(0, height - cornerSize, cornerSize, cornerSize));

			}

			// Bottom right corner
			WindowSprite lowerRightCornerSprite;
			if (bottomRight == WindowCorner.HorizontalJoint || bottomRight == WindowCorner.VerticalJoint)
			{
				var sprite = bottomRight == WindowCorner.HorizontalJoint
					? new WindowSprite("Frame lower right corner", WindowGameObject, windowBottomJointWindowskin, new Rect(0, 0, cornerSize * 2, cornerSize), _z + borderZ + 1, (x, y, width, height) => new Rect(width - cornerSize - 1, height - cornerSize, cornerSize * 2, cornerSize))
					: new WindowSprite("Frame lower right corner", WindowGameObject, windowRightJointWindowskin, new Rect(0, 0, cornerSize, cornerSize * 2), _z + borderZ + 1, (x, y, width, height) => new Rect(width - cornerSize, height - cornerSize - 1, cornerSize, cornerSize * 2));

				lowerRightCornerSprite = sprite;
			}
			else
			{
				lowerRightCornerSprite = new WindowSprite("Frame lower right corner", WindowGameObject,
					bottomRight == WindowCorner.Plain ? plainWindowBorderWindowskin : windowBorderWindowskin,
					new Rect(windowSizeX - cornerSize, 0, cornerSize, cornerSize), _z + borderZ + (bottomRight == WindowCorner.Plain ? 0 : 1), (x, y, width, height) => new Rect(width - cornerSize, height - cornerSize, cornerSize, cornerSize));
			}

			// Border
			const int borderOffset = 2;

			// Each strip samples a thin slice that WindowSprite stretches to its layout rect, and
			// Mathf.Max keeps the length at least 1 for tiny windows. For a 100-wide window the
			// top strip spans x = 2 to 98. The corners are included so they share the strips'
			// visibility, opacity and tint.
			_frameSprites = new List<WindowSprite>
			{
				// top
				new WindowSprite("Frame border up", WindowGameObject, windowBorderWindowskin, new Rect(cornerSize, windowSizeY - borderThickness, cornerSize, borderThickness), _z + 3,
					(x, y, width, height) => new Rect(borderOffset, 0, Mathf.Max(width - borderOffset * 2, 1), borderThickness)),
				// bottom
				new WindowSprite("Frame border down", WindowGameObject, windowBorderWindowskin, new Rect(cornerSize, 0, cornerSize, borderThickness), _z + 3,
					(x, y, width, height) => new Rect(borderOffset, height - borderThickness, Mathf.Max(width - borderOffset * 2, 1), borderThickness)),
				// left
				new WindowSprite("Frame border left", WindowGameObject, windowBorderWindowskin, new Rect(0, cornerSize, borderThickness, cornerSize), _z + 3,
					(x, y, width, height) => new Rect(0, borderOffset, borderThickness, Mathf.Max(height - borderOffset * 2, 1))),
				// right
				new WindowSprite("Frame border right", WindowGameObject, windowBorderWindowskin, new Rect(windowSizeX - borderThickness, cornerSize, borderThickness, cornerSize), _z + 3,
					(x, y, width, height) => new Rect(width - borderThickness, borderOffset, borderThickness, Mathf.Max(height - borderOffset * 2, 1))),

				// Corners.
				upperLeftCornerSprite,
				upperRightCornerSprite,
				lowerLeftCornerSprite,
				lowerRightCornerSprite
			};

			// Background
			_backgroundSprite = new WindowSprite("Background", WindowGameObject, _windowskin, new Rect(0, 48, 32, 32), _z, (x, y, width, height) => new Rect(0, 0, width, height));

			_backgroundSprite.GameObject.GetComponent<SpriteRenderer>().material = GameScreen.Instance.GradientMaterial;

			// Goes through the property so the new background sprite's alpha is set right away.
			BackgroundOpacity = WINDOW_OPACITY;

			// Pause arrow.
			_pauseArrowSprite = new WindowSprite("Pause arrow", WindowGameObject, _windowskin, new Rect(5 * 8, 7 * 8, 16, 8), _z + 7, (x, y, width, height) => new Rect(x + _width / 2 - 8, height - 8, 16, 8));
		}

		/// <summary>
		/// Wraps an existing object as a content sprite at _z + 2 and places it at once from the
		/// current bounds. It is hidden while the window is hidden or mid-open, because contents
		/// are revealed only when an open animation completes.
		/// </summary>
		protected void AddContent(GameObject gameObject, Func<int, int, int, int, Rect> updatePositionAndBounds)
		{
			var contentSprite = new WindowSprite(WindowGameObject, gameObject, updatePositionAndBounds, _z + 2);
			_contents.Add(contentSprite);
			contentSprite.UpdatePositionAndBounds(_x, _y, _width, _height);
			if (!Visible || IsOpening)
			{
				contentSprite.Visible = false;
			}
		}

		/// <summary>
		/// Stores the rectangle before re-laying the pieces, because some layout functions read
		/// fields such as _width rather than their arguments.
		/// </summary>
		public virtual void UpdatePositionAndBounds(int x, int y, int width, int height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
			for (int i = 0; i < _frameSprites.Count; i++)
			{
				_frameSprites[i].UpdatePositionAndBounds(_x, _y, _width, _height);
			}
			if (_backgroundSprite != null)
			{
				_backgroundSprite.UpdatePositionAndBounds(_x, _y, _width, _height);
			}
			if (_pauseArrowSprite != null)
			{
				_pauseArrowSprite.UpdatePositionAndBounds(_x, _y, _width, _height);
			}
			for (int i = 0; i < _contents.Count; i++)
			{
				_contents[i].UpdatePositionAndBounds(_x, _y, _width, _height);
			}
		}

		/// <summary>
		/// Tints every border and corner sprite. Each renderer switches to the shared alpha-blend
		/// material and receives _Color through a MaterialPropertyBlock, which applies per renderer
		/// without editing the shared material. Reading the existing block first keeps any other
		/// properties already set on it.
		/// </summary>
		public void SetFrameColor(Color color)
		{
			_frameSprites.ForEach(x =>
			{
				var spriteRenderer = x.GameObject.GetComponent<SpriteRenderer>();
				spriteRenderer.material = GameScreen.Instance.AlphaBlendMaterial;
				var propertyBlock = new MaterialPropertyBlock();
				spriteRenderer.GetPropertyBlock(propertyBlock);
				propertyBlock.SetColor("_Color", color);
				spriteRenderer.SetPropertyBlock(propertyBlock);

			});
		}

		public virtual void Clear(bool preserveCurrentFrameAnimations = false)
		{
			if (!preserveCurrentFrameAnimations)
			{
				// Twenty is the start of the visible half of the blink cycle, so the arrow appears
				// on the first Update after ShowPauseArrow is set again; passing true keeps the
				// current phase.
				_pauseArrowCurrentFrame = 20;
			}
			ShowPauseArrow = false;
			if (_pauseArrowSprite != null)
			{
				_pauseArrowSprite.Visible = false;
			}
			_contents.ForEach(x => x.Destroy());
			_contents.Clear();
		}

		/// <summary>
		/// Shows the window with contents hidden and tweens from a 16-pixel strip centred on the
		/// target area up to endingHeight. Example: with _y 100 and endingHeight 80 the starting Y
		/// is 132; halfway through, the height is 48 at Y 116, and at the end it is 80 at Y 100.
		/// </summary>
		public void SetOpenAnimation(int frames, int endingHeight)
		{
			Visible = true;
			_contents.ForEach(x => x.Visible = false);

			// If a close is still running, the remaining time is mirrored against the interval so
			// the open picks up from the height the close reached.
			if (IsClosing && _displayAnimationTimeRemaining > 0)
			{
				_displayAnimationTimeRemaining = _displayAnimationInterval - _displayAnimationTimeRemaining;
			}
			else
			{
				_displayAnimationTimeRemaining = _displayAnimationInterval;
			}
			IsClosing = false;
			IsOpening = true;
			_animationStartingY = _y + (endingHeight - 16) / 2;
			_animationStartingHeight = 16;
			_animationEndingHeight = endingHeight;
			_displayAnimationInterval = WINDOW_ANIMATION_DURATION;
			// Applies the first step at once so the window shows its starting size before the next
			// Update.
			UpdateOpenCloseAnimation();
		}

		/// <summary>
		/// Destroys the contents first, then tweens from the current Y and height down to 16 pixels
		/// around the centre; when time runs out, the window is hidden and deactivated.
		/// </summary>
		public void SetCloseAnimation(int frames)
		{
			Clear();
			if (IsOpening && _displayAnimationTimeRemaining > 0)
			{
				_displayAnimationTimeRemaining = _displayAnimationInterval - _displayAnimationTimeRemaining;
			}
			else
			{
				_displayAnimationTimeRemaining = _displayAnimationInterval;
			}
			IsOpening = false;
			IsClosing = true;
			_animationStartingY = _y;
			_animationStartingHeight = _height;
			_animationEndingHeight = 16;
			_displayAnimationInterval = WINDOW_ANIMATION_DURATION;
			_displayAnimationTimeRemaining = _displayAnimationInterval;
			UpdateOpenCloseAnimation();
		}

		private void UpdateOpenCloseAnimation()
		{
			// percent runs from 0 to 1 as the remaining time falls to zero. The height is
			// interpolated linearly and clamped to 16–240, and Y shifts by half the height change
			// so the window grows or shrinks around its vertical centre.
			var percent = 1 - _displayAnimationTimeRemaining / _displayAnimationInterval;
			var currentHeight = _animationStartingHeight - (_animationStartingHeight - _animationEndingHeight) * percent;
			currentHeight = Mathf.Clamp(currentHeight, 16, 15 * 16);

			var currentY = _animationStartingY + (_animationStartingHeight - currentHeight) / 2;

			UpdatePositionAndBounds(_x, (int)currentY, _width, (int)currentHeight);

			// Completion is handled here rather than in Update, so any call made with no time left
			// finishes the tween.
			if (_displayAnimationTimeRemaining <= 0)
			{
				if (IsClosing)
				{
					Visible = false;
					Active = false;
				}
				else
				{
					_contents.ForEach(x => x.Visible = true);
				}
				IsClosing = false;
				IsOpening = false;
			}
		}

		/// <summary>
		/// Returns early while the window is hidden, so a tween pauses while the window is
		/// invisible. While tween time remains it only advances the tween, clamping at 0 so the
		/// last step lands exactly on the end height; the pause arrow is handled only when no tween
		/// is running.
		/// </summary>
		public virtual void Update()
		{
			if (!Visible)
			{
				return;
			}

			if (_displayAnimationTimeRemaining > 0)
			{
				_displayAnimationTimeRemaining -= GameTime.DeltaTime;
				if (_displayAnimationTimeRemaining < 0)
				{
					_displayAnimationTimeRemaining = 0;
				}
				UpdateOpenCloseAnimation();
				return;
			}

			if (_pauseArrowSprite != null)
			{
				// The arrow is shown for counter values 20–39 and hidden for 0–19, so it blinks
				// with a 40-update period while Active. When the window is inactive the counter
				// holds, and the arrow keeps its current state.
				bool cursorVisible = ShowPauseArrow && !(_pauseArrowCurrentFrame < 20);
				_pauseArrowSprite.Visible = cursorVisible;
			}

			if (Active && ShowPauseArrow)
			{
				_pauseArrowCurrentFrame++;
				if (_pauseArrowCurrentFrame >= 40)
				{
					_pauseArrowCurrentFrame = 0;
				}
			}
		}

		/// <summary>
		/// Clear destroys the contents first; the frame, background and arrow are destroyed before
		/// the root object.
		/// </summary>
		public virtual void Dispose()
		{
			Clear();
			_frameSprites.ForEach(x => x.Destroy());
			if (_backgroundSprite != null)
			{
				_backgroundSprite.Destroy();
			}
			if (_pauseArrowSprite != null)
			{
				_pauseArrowSprite.Destroy();
			}
			UnityEngine.Object.Destroy(WindowGameObject);
		}

	}
}
