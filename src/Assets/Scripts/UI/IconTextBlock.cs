/*
 * A TextBlock with an optional sprite icon drawn before the text and up to three right-aligned
 * quantity labels laid out in columns measured from X. Both shorter constructors chain to the full
 * one. The full constructor creates the icon, then the labels, then positions everything through
 * UpdatePosition. Overrides pass the base's visibility, opacity, disabled state, colour and
 * disposal on to the icon and labels. The label and icon setters measure again and reposition.
 */
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class IconTextBlock : TextBlock
	{
		/// <summary>
		/// Null when no sprite was given, so every member that touches it checks first.
		/// </summary>
		protected GameObject Icon { get; private set; }

		/// <summary>
		/// The sprite's pixel width times the icon scale; this is the space the text is pushed
		/// right by.
		/// </summary>
		private int _iconWidth;
		private float _iconScale;

		private TextBlock _quantityLabel1;
		private TextBlock _quantityLabel2;
		private TextBlock _quantityLabel3;

		/// <summary>
		/// Column widths. A label's right edge sits at X plus its own width plus the widths of the
		/// columns before it.
		/// </summary>
		int _quantityLabel1Width;
		int _quantityLabel2Width;
		int _quantityLabel3Width;

		private Color _defaultColor;
		private Color _quantityLabel1Color;
		private Color _quantityLabel2Color;
		private Color _quantityLabel3Color;
		/// <summary>
		/// Kept so that Opacity can change only the icon's alpha while keeping the tint set by
		/// SetIconColor.
		/// </summary>
		private Color _iconColor = Color.white;

		private RectTransform _iconRectTransform;
		private Image _iconImage;

		/// <summary>
		/// Cached measured label widths, read by the position lambdas. The SetQuantityLabel methods
		/// refresh them after a text change.
		/// </summary>
		private float _quantityLabel1TextWidth;
		private float _quantityLabel2TextWidth;
		private float _quantityLabel3TextWidth;

		private GameObject _listItemParent;

		public override bool Disabled
		{
			get
			{
				return base.Disabled;
			}
			set
			{
				base.Disabled = value;
				if (Icon != null)
				{
					// A disabled block draws its icon with the grayscale material.
					Icon.GetComponent<UnityEngine.UI.Image>().material = value ? GameScreen.Instance.GrayscaleMaterial : GameScreen.Instance.DefaultSpriteMaterial;
				}
			}
		}

		public override int TextHeight
		{
			get
			{
				// Fixed at 12 whatever the font.
				return 12;
			}
		}

		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
				if (Icon != null)
				{
					Icon.SetActive(value);
				}
				if (_quantityLabel1 != null)
				{
					_quantityLabel1.Visible = value;
				}
				if (_quantityLabel2 != null)
				{
					_quantityLabel2.Visible = value;
				}
				if (_quantityLabel3 != null)
				{
					_quantityLabel3.Visible = value;
				}
			}
		}

		public override int Opacity
		{
			get
			{
				return base.Opacity;
			}
			set
			{
				base.Opacity = value;
				if (Icon == null)
				{
					return;
				}
				Image image = Icon.GetComponent<Image>();
				// Maps opacity from the 0–255 scale of the base's stored value to a 0–1 alpha.
				image.color = new Color(_iconColor.r, _iconColor.g, _iconColor.b, _opacity / 255f);
			}
		}

		public IconTextBlock(int x, int y, int z, string text, Color color, GameFontType font, Sprite icon) : this(x, y, z, text, color, font, icon, false, 1)
		{
		}

		/// <summary>
		/// With no quantity labels, the text colour is passed for all three label colours and the
		/// label widths are zero.
		/// </summary>
		public IconTextBlock(int x, int y, int z, string text, Color color, GameFontType font, Sprite icon, bool noTextShadow, float iconScale = 1) : this(x, y, z, text, color, font, icon, noTextShadow, string.Empty, 0, string.Empty, 0, string.Empty, 0, color, color, color, null, iconScale)
		{
		}

		public IconTextBlock(int x, int y, int z, string text, Color color, GameFontType font, Sprite icon, bool noTextShadow, string quantityLabel1, int quantityLabel1Width, string quantityLabel2, int quantityLabel2Width, string quantityLabel3, int quantityLabel3Width, Color quantity1Color, Color quantity2Color, Color quantity3Color, GameObject listItemParent, float iconScale = 1) : base(x, y, z, text, color, font, noTextShadow, listItemParent)
		{
			_listItemParent = listItemParent;
			_iconScale = iconScale;
			if (icon != null)
			{
				CreateIcon(icon);
			}

			_quantityLabel1Width = quantityLabel1Width;
			_quantityLabel2Width = quantityLabel2Width;
			_quantityLabel3Width = quantityLabel3Width;

			_defaultColor = color;
			_quantityLabel1Color = quantity1Color;
			_quantityLabel2Color = quantity2Color;
			_quantityLabel3Color = quantity3Color;

			if (!string.IsNullOrEmpty(quantityLabel1))
			{
				// The lambda reads the cached width on each evaluation, so it picks up the value
				// measured just after construction. With X = 100, width 40 and measured text 12,
				// the label starts at 128.
				_quantityLabel1 = new TextBlock(s => X + _quantityLabel1Width - (int)_quantityLabel1TextWidth, y, z, quantityLabel1, quantity1Color, GameFontType.MenuText, false, listItemParent, false);
				_quantityLabel1TextWidth = _quantityLabel1.TextWidth;
			}

			if (!string.IsNullOrEmpty(quantityLabel2))
			{
				// The second label's right edge is X plus the first two column widths.
				_quantityLabel2 = new TextBlock(s => X + _quantityLabel1Width + _quantityLabel2Width - (int)_quantityLabel2TextWidth, y, z, quantityLabel2, quantity2Color, GameFontType.MenuText, false, listItemParent, false);
				_quantityLabel2TextWidth = _quantityLabel2.TextWidth;
			}

			if (!string.IsNullOrEmpty(quantityLabel3))
			{
				_quantityLabel3 = new TextBlock(s => X + _quantityLabel1Width + _quantityLabel2Width + _quantityLabel3Width - (int)_quantityLabel3TextWidth, y, z, quantityLabel3, quantity3Color, GameFontType.MenuText, false, listItemParent, false);
				_quantityLabel3TextWidth = _quantityLabel3.TextWidth;
			}

			UpdatePosition();
		}

		private void CreateIcon(Sprite icon)
		{
			if (icon == null)
			{
				return;
			}

			Icon = new GameObject();
            Icon.name = "Icon";
            Icon.AddComponent<CanvasRenderer>();
			_iconImage = Icon.AddComponent<Image>();
			_iconRectTransform = Icon.GetComponent<RectTransform>();
            _iconImage = Icon.GetComponent<Image>();
            _iconImage.sprite = icon;
            Icon.transform.localScale = new Vector3(_iconScale, _iconScale, 1);
			// Under a list item parent the icon lives inside that parent. Otherwise it gets its
			// own Canvas, sorted at this block's Z and attached to the shared font canvas.
			if (_listItemParent != null)
			{
				Icon.transform.SetParent(_listItemParent.transform, false);
			}
			else
			{
				Canvas canvas = Icon.AddComponent<Canvas>();
				Icon.transform.SetParent(FontCanvasFactory.Canvas.transform, false);
				canvas.overrideSorting = true;
				canvas.sortingOrder = Z;
			}

			// The drawn size is twice the sprite's pixels, but the layout width uses the icon
			// scale. A 16-pixel sprite at scale 1 is drawn 32 by 32 but takes 16 pixels of layout.
			_iconRectTransform.sizeDelta = new Vector2(_iconImage.sprite.rect.width * 2, _iconImage.sprite.rect.height * 2);

			_iconWidth = (int)(_iconImage.sprite.rect.width * _iconScale);
		}

		public void SetQuantityLabel1Text(string text)
		{
			// Needs the first label to have been created, which happens only when it was given
			// non-empty text in the constructor.
			_quantityLabel1.SetText(text);
			_quantityLabel1TextWidth = _quantityLabel1.TextWidth;
			UpdatePosition();
		}

		public void SetQuantityLabel2Text(string text)
		{
			_quantityLabel2.SetText(text);
			_quantityLabel2TextWidth = _quantityLabel2.TextWidth;
			UpdatePosition();
		}

		public void SetQuantityLabel3Text(string text)
		{
			_quantityLabel3.SetText(text);
			_quantityLabel3TextWidth = _quantityLabel3.TextWidth;
			UpdatePosition();
		}

		public void SetIcon(Sprite sprite)
		{
			// Passing null when no icon exists does nothing. Passing null to an existing icon
			// clears its sprite, gives it zero width, and UpdatePosition then hides it.
			if (Icon == null)
			{
				if (sprite == null)
				{
					return;
				}
				CreateIcon(sprite);
			}

			Icon.GetComponent<Image>().sprite = sprite;

			float width = _iconImage != null && _iconImage.sprite != null ? _iconImage.sprite.rect.width : 0;
			float height = _iconImage != null && _iconImage.sprite != null ? _iconImage.sprite.rect.height : 0;
			_iconRectTransform.sizeDelta = new Vector2(width * 2, height * 2);

			_iconWidth = (int)(width * _iconScale);

			UpdatePosition();
		}

		public void SetIconColor(Color color)
		{
			if (Icon == null)
			{
				return;
			}
			_iconColor = color;
			Icon.GetComponent<Image>().color = color;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			// Setting the construction colour again returns each label to its own colour; any
			// other colour is applied to all of them alike.
			bool defaultColor = color == _defaultColor;
			if (_quantityLabel1 != null)
			{
				_quantityLabel1.SetColor(defaultColor ? _quantityLabel1Color : color);
			}
			if (_quantityLabel2 != null)
			{
				_quantityLabel2.SetColor(defaultColor ? _quantityLabel2Color : color);
			}
			if (_quantityLabel3 != null)
			{
				_quantityLabel3.SetColor(defaultColor ? _quantityLabel3Color : color);
			}
		}

		public override void UpdatePosition()
		{
			// Layout runs left to right: the icon centred in its width, then a 3-pixel gap, then
			// the text.
			int position = X;

			if (Icon != null)
			{
				if (_iconImage.sprite != null)
				{
					Icon.SetActive(Visible);

					const int ICON_PAD = 6;
					int boxY = (int)_iconImage.sprite.rect.height / 2;
					// For a 16-pixel-high sprite, boxY is 8 and yOffset is 8 + 3 - 1 = 10.
					int yOffset = boxY + (ICON_PAD / 2) - 1;
					float iconY = _y + yOffset;
					
                    // The x coordinate is the icon's centre. The y coordinate works out to _y +
                    // yOffset - height/2 + 1, which is _y + 3 for a 16-pixel sprite, before
                    // scaling and the vertical flip.
                    _iconImage.transform.position = new Vector3(((position + (_iconWidth / 2f)) * 0.0625f), (iconY - (_iconImage.sprite.rect.height) / 2 + (1)) * -0.0625f + 15f);
					
					position += _iconWidth;
				}
				else
				{
					Icon.SetActive(false);
				}

				const int HORIZONTAL_PAD = 3;
				// The gap is added whenever the icon object exists, even when it is hidden because
				// it has no sprite.
				position += HORIZONTAL_PAD;
			}

			// The shadow is offset one pixel right and one pixel down from the text.
			TextElement.transform.position = new Vector3(((position + HorizontalPadding) + 160) * 0.0625f, (_y + VerticalPadding + 20f) * -0.0625f + 15f);
			if (TextShadow != null)
			{
                TextShadow.transform.position = new Vector3(((position + HorizontalPadding) + 160 + 1) * 0.0625f, ((_y + VerticalPadding + 20f) + 1f) * -0.0625f + 15f);
			}

            if (_quantityLabel1 != null)
			{
				// Labels only take the row's Y here; their X comes from the lambdas given at
				// construction.
				_quantityLabel1.Y = _y;
			}
			if (_quantityLabel2 != null)
			{
				_quantityLabel2.Y = _y;
			}
			if (_quantityLabel3 != null)
			{
				_quantityLabel3.Y = _y;
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			if (Icon != null)
			{
				UnityEngine.Object.Destroy(Icon);
			}
			if (_quantityLabel1 != null)
			{
				_quantityLabel1.Dispose();
			}
			if (_quantityLabel2 != null)
			{
				_quantityLabel2.Dispose();
			}
			if (_quantityLabel3 != null)
			{
				_quantityLabel3.Dispose();
			}
		}
	}
}
