/*
 * Draws a menu tab 20 pixels high from a style-specific border sprite, highlight sprites, a faint
 * white background and an optional icon. The style passed to the constructor picks the texture
 * names, a default width and a vertical icon offset. Highlighted decides which highlight pieces
 * are active and whether the icon uses the normal or the grayscale material. Visible shows or
 * hides every piece and then reapplies the highlight state. Dispose destroys each GameObject that
 * was created.
 */
using Assets.Scripts.Graphics;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Controls {
    /// <summary>
    /// Uses pixel art tab and icon to display.
    /// </summary>
    public class Tab {
        #region Members
        private GameObject _highlightBackground;
        private GameObject _highlightIcon;
        private GameObject _highlightBorder;
        private GameObject _normalBorder;

        private GameObject _icon;

        private bool _highlighted;

        private readonly string _label;
        #endregion

        #region Properties
        /// <summary>
        /// Assigning the value it already holds returns early, so repeated sets do no work.
        /// </summary>
        public bool Highlighted
        {
            get { return _highlighted; }
            set
            {
                if (_highlighted == value) { return; }
                _highlighted = value;
                UpdateHighlight();
            }
        }
        public bool Visible
        {
            // Uses the icon's state when there is one, otherwise the normal border's, since the
            // setter switches both.
            get { return _icon != null ? _icon.activeSelf : _normalBorder.activeSelf; }
            set
            {
                //sets the highlight & icon visibility to the supplied state
                if (_icon != null) { _icon.SetActive(value); }
                _highlightBackground.SetActive(value);
                _highlightIcon.SetActive(value);
                _highlightBorder.SetActive(value);
                _normalBorder.SetActive(value);
                // Showing the tab activates every highlight piece as well, so UpdateHighlight
                // hides them again when the tab is not highlighted.
                if (value) { UpdateHighlight(); }
            }
        }
        public string Value { get { return _label; } }
        public int Width { get; private set; }
        public int Height { get; private set; }
        #endregion

        #region Constructors
        public Tab(int x, int y, int z, string label, Texture2D icon, MenuTabStyle tabStyle, int? width = null, float iconScale = 0.5f) {
            _label = label;
            string normalBorderString = "";
            string highlightBorderString = "";
            string highlightIconString = "";
            int iconOffset = 0; //offset for the icon's y-value

            // A width from the caller wins; otherwise each style supplies its own default of 40,
            // 21 or 24 pixels.
            switch (tabStyle) {
                case MenuTabStyle.Item:
                    normalBorderString = "ItemMenu_TabBorder";
                    highlightIconString = "ItemMenu_HighlightedTabIcon";
                    highlightBorderString = "ItemMenu_HighlightedTabBorder";
                    width = width != null ? width : 40;
                    break;
                case MenuTabStyle.Crafting:
                    normalBorderString = "ItemMenu_TabBorder_Small";
                    highlightIconString = "ItemMenu_HighlightedTabIcon_Small";
                    highlightBorderString = "ItemMenu_HighlightedTabBorder_Small";
                    iconOffset = 2;
                    width = width != null ? width : 21;
                    break;
                case MenuTabStyle.Shop:
                    normalBorderString = "ShopMenu_TabBorder";
                    highlightIconString = "ShopMenu_HighlightedTabIcon";
                    highlightBorderString = "ShopMenu_HighlightedTabBorder";
                    iconOffset = 2;
                    width = width != null ? width : 24;
                    break;
            }
            Width = (int)width;
            Height = 20;
            // The background reaches iconOffset pixels below Height, the same amount the icon is
            // moved down.
            _highlightBackground = TransitionManager.CreateAlphaWindow(x, y, Width, Height + iconOffset, new Color(1, 1, 1, 0.05f));
            _highlightBackground.GetComponent<SpriteRenderer>().sortingOrder = z + 1;

            // Sort orders stack as follows: normal border and background at z + 1, highlight
            // border and icon at z + 2, highlight icon at z + 10.
            _highlightIcon = SpriteUtility.CreateSprite(x, y, ResourceUtility.LoadTexture("Menus", highlightIconString), null, z + 10, "Icon", 0.5f);
            _highlightBorder = SpriteUtility.CreateSprite(x, y, ResourceUtility.LoadTexture("Menus", highlightBorderString), null, z + 2, "Icon");
            _normalBorder = SpriteUtility.CreateSprite(x, y, ResourceUtility.LoadTexture("Menus", normalBorderString), null, z + 1, "Icon");

            if (icon != null) {
                // Centers the scaled icon. With width 40 and a 32-pixel icon at scale 0.5 the icon
                // is 16 wide, giving x + 20 - 8 = x + 12; the y position then adds iconOffset.
                _icon = SpriteUtility.CreateSprite(x + Width / 2 - (int)(icon.width * iconScale / 2f), y + Height / 2 - (int)(icon.height * iconScale / 2f) + iconOffset,
                                                    z + 2, icon, iconScale, null, "");
            }

            // _highlighted starts false, so this hides the highlight pieces and grays the icon.
            UpdateHighlight();
        }
        #endregion

        #region Methods
        private void UpdateHighlight()
        {
            _highlightIcon.SetActive(_highlighted);
            _highlightBorder.SetActive(_highlighted);
            _highlightBackground.SetActive(_highlighted);
            if (_icon != null) {
                // Both materials come from GameScreen.Instance, so that instance must exist
                // whenever the highlight changes.
                _icon.GetComponent<SpriteRenderer>().material = _highlighted ? GameScreen.Instance.DefaultSpriteMaterial : GameScreen.Instance.GrayscaleMaterial;
            }
        }

        public void Dispose() {
            Object.Destroy(_highlightBackground);
            Object.Destroy(_highlightIcon);
            Object.Destroy(_highlightBorder);
            Object.Destroy(_normalBorder);
            // _icon stays null when no texture was passed in.
            if (_icon != null) {
                Object.Destroy(_icon);
            }
        }
        #endregion
    }
}
