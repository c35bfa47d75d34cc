/*
 * A rectangular touch target with centered localized text and a one-pixel black frame built from
 * four scaled sprites. Update converts touches into 320×240 screen space. The first touch inside
 * the bounds turns the frame to the highlight color and runs the tap action.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.TitleScreen
{
	public class TapControl : ISelectableUIElement
	{
		public TapControl(int x, int y, int z, int width, int height, string text, Language language, Action onTap)
		{
			_bounds = new Rect(x, y, width, height);
			_onTap = onTap;
			var localizedText = Text.Localization.Localize(text, false, language);
			// Japanese labels are shifted 15 pixels left. The text is localized in the given
			// language rather than the current one, and ForceLanguage keeps it that way.
			var textXOffset = language == Language.Japanese ? -15 : 0;
			var yOffset = language == Language.Japanese ? -1 : 0; // for some reason the background tooltip sprite is bumped 1 pixel up, so only the _y_ text, but not the _bounds, need this check
			// Text x is the box center minus half the text width; for example, a 128-wide box at x
			// 16 centers at 80.
			_text = new TextBlock((s) => x + width / 2 - GameFont.MeasureStringWidth(localizedText, false) / 2 + textXOffset, y + height / 2 - 3 + yOffset, z, localizedText, GameFont.GetColor(SystemColor.Highlight), GameFontType.MenuHeader, true);
			_text.ForceLanguage(language);
			
			_borders = new List<GameObject>();
			const int lineWidth = 1;
			var pixel = ResourceUtility.LoadTexture("Menus", "Pixel");
			_borders.Add(CreateBorder(x, y, z, width, lineWidth, pixel));
			_borders.Add(CreateBorder(x + width - lineWidth, y, z, lineWidth, height, pixel));
			_borders.Add(CreateBorder(x, y, z, lineWidth, height, pixel));
			_borders.Add(CreateBorder(x, y + height - lineWidth, z, width, lineWidth, pixel));
		}
		
		private GameObject CreateBorder(int x, int y, int z, int width, int height, Texture2D texture)
		{
			var sprite = SpriteUtility.CreateSprite(x, y, texture, new Rect(0, 0, 1, 1), z, "Tap Control Border");
			SpriteUtility.SetSpriteColor(sprite, 0, 0, 0, 1);
			var xscale = height / texture.height;
			sprite.transform.localScale = new Vector2(width / texture.width, xscale);
			// 0.0625 is 1/16, so 16 screen pixels make one world unit. y is negated and offset by
			// 15, so row 0 lands at world y 15 and row 240 at 0.
			sprite.transform.position = new Vector3(x * 0.0625f, (y + xscale) * -0.0625f + 15, 1);
			return sprite;
		}
		
		public void Update()
		{
			var touches = GameInput.Instance.InputManager.GetTouches();
			for (var i = 0; i < touches.Length; i++)
			{
				// Touch positions are in device pixels with y pointing up. For example, a touch at
				// half the screen width gives x 160, and a touch at a quarter of the height gives
				// y 240 - 60 = 180.
				var touchX = (int)(touches[i].position.x / Screen.width * 320);
				var touchY = 240 - (int)(touches[i].position.y / Screen.height * 240);
				// Bounds are half-open: for a box at x 16 that is 128 wide, x 16 hits and x 144
				// does not, and the first hit breaks the loop, so the action runs once per Update.
				if (touchX >= _bounds.x && touchX < _bounds.x + _bounds.width && touchY >= _bounds.y && touchY < _bounds.y + _bounds.height)
				{
					var color = GameFont.GetColor(SystemColor.Highlight);
					foreach (var border in _borders)
					{
						SpriteUtility.SetSpriteColor(border, color.r, color.g, color.b, color.a);
					}
					
					_onTap();
					break;
				}
			}
		}
		
		public void Dispose()
		{
			_text.Dispose();
			_borders.ForEach((x) => UnityEngine.Object.Destroy(x));
		}
		
		public bool Active { get; set; }
		public bool Visible { get; set; }
		
		private Action _onTap;
		private TextBlock _text;
		private Rect _bounds;
		private List<GameObject> _borders;
	}
}
