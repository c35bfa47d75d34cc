using System;
using System.Collections.Generic;
using Assets.Scripts.Config;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Controls
{
    /// <summary>
    /// Uses configured fonts to represent text on the screen.
    /// </summary>
    public class TextBlock : IListItemDisplay, IUIElement
    {
        #region Constants
        /// <summary>
        /// Every constructed block registers here and stays referenced until Dispose removes it, so
        /// RefreshAllText reaches all live blocks. A block that is never disposed stays in this
        /// list.
        /// </summary>
        private static List<TextBlock> _instances;
        #endregion

        #region Fields
        /// <summary>
        /// The text has been disposed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// The raw text originally passed through.
        /// </summary>
        private string _rawText;

        /// <summary>
        /// Set of parameters for interpolating the raw text.
        /// </summary>
        private string[] _rawTextParameters;

        /// <summary>
        /// The default color of the text.
        /// </summary>
        private Color _defaultColor;
        
        /// <summary>
        /// Is the text disabled?
        /// </summary>
        private bool _disabled;
        #endregion

        #region Members
        /// <summary>
        /// Opacity of text and shadow
        /// </summary>
        protected int _opacity;

        /// <summary>
        /// X-coordinate generation function, sometimes alignment dependant.
        /// </summary>
        private Func<string, int> _x;
        
        /// <summary>
        /// Y-coordinate of the text.
        /// </summary>
        protected float _y;

        /// <summary>
        /// Z-depth of the text.
        /// </summary>
        protected int _z;
        #endregion

        #region IUIElement
        public bool Disposed { get { return _disposed; } }
        #endregion

        #region Properties
        /// <summary>
        /// Suppress localizing the text.
        /// </summary>
        public bool DoNotLocalize { get; set; }

        /// <summary>
        /// Game object for the text.
        /// </summary>
        public GameObject TextGameObject { get; private set; }

        /// <summary>
        /// Game object for the shadow of the text.
        /// </summary>
        public GameObject TextShadowGameObject { get; private set; }

        /// <summary>
        /// Font being used for measurement and display.
        /// </summary>
        public GameFontType GameFontType { get; private set; }

        /// <summary>
        /// Is the text active?
        /// </summary>
        public virtual bool Active { get; set; }

        /// <summary>
        /// Is the text disabled?
        /// </summary>
        public virtual bool Disabled
        {
            get { return _disabled; }
            set
            {
                _disabled = value;
                // Re-enabling restores the constructor color, not a color passed to a later
                // SetText.
                SetColor(_disabled ? GameFont.GetColor(SystemColor.ColorDisabled) : _defaultColor);
            }
        }

        /// <summary>
        /// Opacity of the text and shadow, 0 - 255
        /// </summary>
        public virtual int Opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                // This only changes the alpha, at value / 255. For example, 128 gives about 0.502.
                // A later SetColor or SetText replaces this alpha with the alpha of the given
                // color.
                TextElementUIIText.color = new Color(TextElementUIIText.color.r, TextElementUIIText.color.g,
                                                      TextElementUIIText.color.b, _opacity/255f);
                if (TextShadow != null) //the shadow might not exist
                {
                    _textShadowUIText.color = new Color(_textShadowUIText.color.r, _textShadowUIText.color.g,
                                                        _textShadowUIText.color.b, _opacity/255f);
                }
            }
        }

        /// <summary>
        /// Determines if the text is visible.
        /// </summary>
        public virtual bool Visible
        {
            get { return TextElement.activeSelf; }
            set
            {
                //somehow set the text visible/invisible.
                TextElement.SetActive(value);
                if (TextShadow != null) //the shadow might not exist
                {
                    TextShadow.SetActive(value);
                }
            }
        }

        /// <summary>
        /// The amount of padding added horizontally to the text.
        /// </summary>
        protected int HorizontalPadding { get; private set; }

        /// <summary>
        /// The amount of padding added vertically to the text.
        /// </summary>
        protected int VerticalPadding { get; private set; }

        /// <summary>
        /// The x-coordinate of the text.
        /// </summary>
        public int X { get { return _x(Text); } }

        /// <summary>
        /// The y-coordinate of the text.
        /// </summary>
        public float Y
        {
            get { return _y; }
            set { _y = value; UpdatePosition(); }
        }

        /// <summary>
        /// The z-coordinate of the text.
        /// </summary>
        public int Z
        { 
            get { return _z; }
            set
            {
                _z = value;
                _textElementCanvas.sortingOrder = _z;
                if (TextShadow != null)
                {
                    _textShadowCanvas.sortingOrder = _z - 1;
                }
            }
        }

        /// <summary>
        /// The UIText of the text.
        /// </summary>
        protected UnityEngine.UI.Text TextElementUIIText { get; private set; }

        /// <summary>
        /// The color of the text.
        /// </summary>
        public Color Color { get; private set; }

        /// <summary>
        /// The size of the text.
        /// </summary>
        protected float Scale { get; private set; }

        /// <summary>
        /// The actual text being displayed.
        /// </summary>
        protected string Text { get; private set; }

        /// <summary>
        /// The total width of the text in pixels.
        /// </summary>
        public int TextWidth { get; private set; }

        /// <summary>
        /// The total height of the text in pixels.
        /// </summary>
        public virtual int TextHeight { get; }

        /// <summary>
        /// The amount of letters in the text.
        /// </summary>
        public int TextLetterLength { get; private set; }

        /// <summary>
        /// The GameObject for the text.
        /// </summary>
        protected GameObject TextElement { get; private set; }

        /// <summary>
        /// The GameObject for the text shadow.
        /// </summary>
        protected GameObject TextShadow { get; private set; }
        #endregion

        #region Members
        private Canvas _textElementCanvas;
        private Canvas _textShadowCanvas;
        private UnityEngine.UI.Text _textShadowUIText;
        #endregion

        #region Constructors
        /// <summary>
        /// The x position is fixed and ignores the text passed to the position function.
        /// </summary>
        public TextBlock(int x, int y, int z, string text) : this(s => x, y, z, text) { }
        public TextBlock(Func<string, int> x, int y, int z, string text) : this(x, y, z, text, GameFont.GetColor(SystemColor.ColorDefault)) { }
        public TextBlock(int x, int y, int z, string text, Color color) : this(s => x, y, z, text, color, GameFontType.MenuText) { }
        public TextBlock(Func<string, int> x, int y, int z, string text, Color color) : this(x, y, z, text, color, GameFontType.MenuText) { }
        public TextBlock(int x, int y, int z, string text, Color color, GameFontType font) : this(s => x, y, z, text, color, font, false) { }
        public TextBlock(Func<string, int> x, int y, int z, string text, Color color, GameFontType font) : this(x, y, z, text, color, font, false) { }
        public TextBlock(int x, int y, int z, string text, Color color, GameFontType font, bool noTextShadow) : this(s => x, y, z, text, color, font, noTextShadow) { }
        public TextBlock(Func<string, int> x, int y, int z, string text, Color color, GameFontType font, bool noTextShadow) : this(x, y, z, text, color, font, noTextShadow, null) { }
        public TextBlock(int x, int y, int z, string text, Color color, GameFontType font, bool noTextShadow, GameObject parent) : this(s => x, y, z, text, color, font, noTextShadow, parent, false) { }
        /// <summary>
        /// The shadow is created before the text element, and the text element is then given the
        /// higher sorting order.
        /// </summary>
        public TextBlock(Func<string, int> x, int y, int z, string text, Color color, GameFontType font, bool noTextShadow, GameObject parent, bool doNotLocalize = false)
        {
            if(_instances == null)
            {
                _instances = new List<TextBlock>();
            }
            _instances.Add(this);

            DoNotLocalize = doNotLocalize;
            _rawText = string.Empty;
            _defaultColor = color;
            GameFontType = font;
            
            if(!noTextShadow)
            {
                //Create font shadow
                TextShadow = FontCanvasFactory.GetFontCanvas(font, parent);
                _textShadowUIText = TextShadow.GetComponent<UnityEngine.UI.Text>();
                _textShadowCanvas = TextShadow.GetComponent<Canvas>();
                _textShadowUIText.color = Color.black;
                _textShadowCanvas.sortingOrder = z;

                if (parent != null)
                {
                    TextShadow.transform.SetParent(parent.transform, false);
                    // With overrideSorting off, the canvas follows its parent's sorting, so the
                    // sortingOrder set above has no visible effect.
                    _textShadowCanvas.overrideSorting = false;
                }
            }

            //Create font text
            TextElement = FontCanvasFactory.GetFontCanvas(font, parent);
            _textElementCanvas = TextElement.GetComponent<Canvas>();
            TextElementUIIText = TextElement.GetComponent<UnityEngine.UI.Text>();
            _textElementCanvas.sortingOrder = z + 1;

            if (parent != null)
            {
                TextElement.transform.SetParent(parent.transform, false);
                _textElementCanvas.overrideSorting = false;
            }

            TextGameObject = TextElement;
            TextShadowGameObject = TextShadow;


            HorizontalPadding = 0;
            VerticalPadding = 0;

            _x = x;

            // The Y setter calls UpdatePosition, which calls _x, so _x must be assigned first.
            // Text is still null here, so the x function receives null on this first call. SetText
            // below positions the block again with the real text.
            Y = y;
            // This overwrites the sorting orders set above, leaving the text at z and the shadow
            // at z - 1.
            Z = z;

            Visible = true;
            SetText(text, color);
        }
        #endregion

        #region IListItemDisplay

		/// <summary>
		/// Set the text, using the currently set color.
		/// </summary>
		public virtual void SetText(string text, params string[] parameters)
		{
		    SetText(text, Color, parameters);
		}

		/// <summary>
		/// Set the text, using the specified color
		/// </summary>
		public virtual void SetText(string text, SystemColor color, params string[] parameters)
		{
			SetText(text, GameFont.GetColor(color), parameters);
		}

		/// <summary>
		/// Set the text, using the specified color.
		/// </summary>
		public virtual void SetText(string text, Color color, params string[] parameters)
		{
			SetColor(color);
            // Null is stored as empty, so RefreshText and measurement never see null raw text.
            _rawText = text ?? string.Empty;
            _rawTextParameters = parameters;
            RefreshText();
			UpdatePosition();
			// The getter reads only the text element, so hiding again also deactivates the shadow
			// and keeps both objects in the same state.
			if (!Visible) { Visible = false; }
		}

        /// <summary>
        /// Sets the text color
        /// </summary>
        public virtual void SetColor(Color color)
        {
            Color = color;
            TextElementUIIText.color = Color;
            if (TextShadow != null)
            {
                // The shadow stays black and only follows the text's alpha.
                _textShadowUIText.color = new Color(0, 0, 0, Color.a);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Retranslate the text.
        /// </summary>
        public virtual void RefreshText()
        {
            // For Japanese, the text and its shadow move 2 pixels up, which is 0.125 world units.
            VerticalPadding = CustomSettings.Language == Language.Japanese	? -2 : 0;

            // When DoNotLocalize is set, the parameters are ignored and the raw text is shown
            // unchanged.
            Text = DoNotLocalize ? _rawText : Localization.Localize(_rawText, _rawTextParameters);
            // Width is measured on the localized text, so it changes with the language.
            TextWidth = GameFont.MeasureStringWidth(Text, GameFontType);
            TextLetterLength = Text.Length;

            TextElementUIIText.text = Text;

            if (TextShadow != null)
            {
                _textShadowUIText.color = new Color(0, 0, 0, Color.a);
                _textShadowUIText.text = Text;
            }
        }

        /// <summary>
        /// Forces a language, for dynamic language changes
        /// </summary>
        /// <param name="language"></param>
        public void ForceLanguage(Language language)
        {
            // Only the font, size and outline change here. TextWidth and position stay as last
            // computed until RefreshText and UpdatePosition run.
            var fontFamily = GameFont.Fonts[language];
            var fontSettings = fontFamily[GameFontType];
            TextElement.GetComponent<UnityEngine.UI.Text>().font = fontSettings.Font;
            TextElement.GetComponent<UnityEngine.UI.Text>().fontSize = fontSettings.FontSize;
            TextElement.GetComponent<Outline>().enabled = fontSettings.Outline;

            if (TextShadow != null)
            {
                TextShadow.GetComponent<UnityEngine.UI.Text>().font = fontSettings.Font;
                TextShadow.GetComponent<UnityEngine.UI.Text>().fontSize = fontSettings.FontSize;
                TextShadow.GetComponent<Outline>().enabled= fontSettings.Outline;
            }

        }

        /// <summary>
        /// Update text position and that of its shadow
        /// </summary>
        public virtual void UpdatePosition()
        {
            int x = X;
            // Pixel coordinates become world units at 1/16 each, with y flipped. For example, x =
            // 0 and y = 0 with no padding gives (10, 13.75). The shadow sits one pixel right and
            // one pixel down, which is 0.0625 units each way.
            TextElement.transform.position = new Vector3((x + HorizontalPadding + 160) * 0.0625f, (_y + VerticalPadding + 20) * -0.0625f + 15);
            if (TextShadow != null)
            {
                TextShadow.transform.position = new Vector3((x + HorizontalPadding + 160 + 1) * 0.0625f, (_y + VerticalPadding + 20 + 1) * -0.0625f + 15);
            }
        }

        /// <summary>
        /// Called every tick from MonoBehavior.
        /// </summary>
        public void Update()
        {
        }

        public virtual void Dispose()
        {
            // Repeated calls do nothing, so canvases are released to the factory only once.
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            // Removing the block first keeps RefreshAllText from touching canvases that have been
            // handed back to the factory.
            _instances.Remove(this);
			FontCanvasFactory.ReleaseFontCanvas(GameFontType, TextElement);
            if (TextShadow != null)
            {
				FontCanvasFactory.ReleaseFontCanvas(GameFontType, TextShadow);
			}
        }

        public static void RefreshAllText()
        {
            //refresh the text in the font canvas
            FontCanvasFactory.RefreshFonts();

            //update text children
            if (_instances == null)
            {
                _instances = new List<TextBlock>();
            }
            for (int i = 0; i < _instances.Count; i++)
            {
                _instances[i].RefreshText();
            }

            //sort the text after refreshing
            for (int i = 0; i < _instances.Count; i++)
            {
                _instances[i].UpdatePosition();
            }
        }
        #endregion
    }
}
