/*
 * Holds one entry of a choice list: a value, its display text, color, font, an optional icon and
 * up to three quantity labels. The shorter constructors fill in defaults (ColorDefault, empty
 * text, no icon, MenuText) and turn a SystemColor into a Color through GameFont.GetColor. They
 * chain into one of two full constructors: one loads an icon by name, and the other takes a ready
 * Sprite along with the quantity labels.
 */
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
	public class UsableOption<T>
	{
		public UsableOption(T value) : this(value, SystemColor.ColorDefault) {}
		
		public UsableOption(T value, SystemColor color) : this(value, color, string.Empty) {}
		
		public UsableOption(T value, SystemColor color, string text) : this(value, color, text, string.Empty) {}
		
		/// <summary>
		/// Overload for callers that already have a resolved Color rather than a SystemColor.
		/// </summary>
		public UsableOption(T value, Color color, string text) : this(value, color, text, string.Empty, GameFontType.MenuText) {}
		
		public UsableOption(T value, SystemColor color, string text, string iconTexture)
		: this(value, color, text, iconTexture, GameFontType.MenuText) {}
		
		public UsableOption(T value, SystemColor color, string text, string iconTexture, GameFontType font)
		: this(value, GameFont.GetColor(color), text, iconTexture, font) {}
		
		public UsableOption(T value, Color color, string text, string iconTexture, GameFontType font)
		{
			HighlightedColor = SystemColor.Highlight;
			Value = value;
			Color = color;
			Font = font;
			
			// With no text, the value's ToString is shown, or an empty string for a null value;
			// for example, Language.English with empty text shows "English".
			if (string.IsNullOrEmpty(text))
			{
				Text = (Value == null ? "" : Value.ToString());
			}
			else
			{
				Text = text;
			}
			
			// The icon is loaded from the "Icons" folder, and its sprite covers the whole texture
			// with the pivot at the bottom-left corner and 16 pixels per unit.
			if (!string.IsNullOrEmpty(iconTexture))
			{
				var tex = ResourceUtility.LoadTexture("Icons", iconTexture);
				Icon = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero, 16);
			}
		}
		
		/// <summary>
		/// Same as the Color overload below, after the SystemColor is resolved.
		/// </summary>
		public UsableOption(T value, SystemColor color, string text, Sprite icon,
			string quantityLabel1 = "", int quantityLabel1Width = 0,
			string quantityLabel2 = "", int quantityLabel2Width = 0,
			string quantityLabel3 = "", int quantityLabel3Width = 0,
			SystemColor? quantity1Color = null, SystemColor? quantity2Color = null, SystemColor? quantity3Color = null)
			: this(value, GameFont.GetColor(color), text, icon,
				quantityLabel1, quantityLabel1Width, quantityLabel2, quantityLabel2Width, quantityLabel3, quantityLabel3Width,
				quantity1Color, quantity2Color, quantity3Color)
		{	
		}
		
		public UsableOption(T value, Color color, string text, Sprite icon,
			string quantityLabel1 = "", int quantityLabel1Width = 0,
			string quantityLabel2 = "", int quantityLabel2Width = 0,
			string quantityLabel3 = "", int quantityLabel3Width = 0,
			SystemColor? quantity1Color = null, SystemColor? quantity2Color = null, SystemColor? quantity3Color = null)
		{
			// Font is not assigned in this constructor, so it keeps the enum's default value.
			HighlightedColor = SystemColor.Highlight;
			Value = value;
			Color = color;
			QuantityLabel1 = quantityLabel1;
			QuantityLabel1Width = quantityLabel1Width;
			Quantity1Color = quantity1Color;
			QuantityLabel2 = quantityLabel2;
			QuantityLabel2Width = quantityLabel2Width;
			Quantity2Color = quantity2Color;
			QuantityLabel3 = quantityLabel3;
			QuantityLabel3Width = quantityLabel3Width;
			Quantity3Color = quantity3Color;
			
			if (string.IsNullOrEmpty(text))
			{
				Text = (Value == null ? "" : Value.ToString());
			}
			else
			{
				Text = text;
			}
			
			Icon = icon;
		}
		
		/// <summary>
		/// No constructor sets this, so every option starts out selectable.
		/// </summary>
		public bool Unselectable { get; set; }

		public Sprite Icon { get; set; }
		public Color Color { get; set; }

		public virtual string Text { get; set; }

		/// <summary>
		/// Fixed at construction, while Text, Color and Icon can still be changed later.
		/// </summary>
		public virtual T Value { get; private set; }
		
		public SystemColor HighlightedColor { get; set; }

		public GameFontType Font { get; set; }
		
		public string QuantityLabel1 { get; set; }
		public int QuantityLabel1Width { get; private set; }
		public SystemColor? Quantity1Color { get; private set; }
		public string QuantityLabel2 { get; set; }
		public int QuantityLabel2Width { get; private set; }
		public SystemColor? Quantity2Color { get; private set; }
		public string QuantityLabel3 { get; set; }
		public int QuantityLabel3Width { get; private set; }
		public SystemColor? Quantity3Color { get; private set; }
	}
}
