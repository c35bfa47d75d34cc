/*
 * Builds a bordered menu tab with a text label and an optional icon, stretching one-pixel border
 * textures to the needed size. There are three sets of left, bottom and right borders: normal,
 * highlighted and collapsed. Highlighted toggles the highlight borders, the background and the
 * selected marker, dims the label through TextBlock.Disabled and grays the icon. Expand and
 * Collapse move the tab to a new x and switch between the full width and a 24-pixel collapsed
 * width. The label's x comes from the shared _x field, so the label follows an Expand.
 */
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using UnityEngine;
using UnityEngine.Networking.PlayerConnection;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Controls
{
    /// <summary>
    /// An instance of a text tab.  Uses pixel art and text to display a tab on screen, which gives a visual indicator of its priority.
    /// </summary>
    public class TextTab 
    {
        #region Members
        private GameObject _highlightBackground;
        private GameObject _highlightIcon;
        private GameObject _highlightLeftBorder;
        private GameObject _highlightRightBorder;
        private GameObject _highlightBottomBorder;
        private GameObject _normalLeftBorder;
        private GameObject _normalRightBorder;
        private GameObject _normalBottomBorder;
        private GameObject _collapsedLeftBorder;
        private GameObject _collapsedRightBorder;
        private GameObject _collapsedBottomBorder;

        private GameObject _icon;
        private TextBlock _text;

        private bool _highlighted;

        /// <summary>
        /// Holds the width from the constructor so Expand can restore it after Collapse has set
        /// Width to 24.
        /// </summary>
        private int _expandedWidth;
        /// <summary>
        /// Width of one frame of the selected-marker sheet, used to place the marker.
        /// </summary>
        private int _highlightTabIconWidth;

        /// <summary>
        /// The label's x function reads this on every position update, so changing it moves the
        /// text.
        /// </summary>
        private int _x;
        #endregion

        #region Properties
        public int TextWidth { get { return _text.TextWidth; } }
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
        public int Width { get; private set; }
        public int Height { get; private set; }
        #endregion

        public TextTab(int x, int y, int z, int width, int height, string label, Texture2D icon = null, Rect? iconRect = null) {
            // Without an explicit rectangle the whole texture is used, so the icon's size below is
            // the texture's size.
            if(iconRect == null && icon != null)
            {
                iconRect = new Rect(0, 0, icon.width, icon.height);
            }

            int textWidth = GameFont.MeasureStringWidth(label, GameFontType.MenuText, true);
            int iconX = icon == null ? x + width / 2 - textWidth / 2 : x + 4;
            if(icon != null)
            {
                // The icon sits 4 pixels in from the left edge and is centered vertically: height
                // 20 and a 12-pixel icon give y + 4.
                _icon = SpriteUtility.CreateSprite(iconX, y + height / 2 - (int)(iconRect.Value.height / 2), icon, iconRect, z + 2, "");
                iconX += (int)iconRect.Value.width + 2;
            }

            _x = x;
            // With an icon the label starts iconWidth + 6 past _x. Without one it is centered, so
            // width 60 and 30-pixel text give _x + 15. In both cases the label sits 8 pixels below
            // the tab's top.
            _text = new TextBlock((s) => _x + (icon != null ? (int)iconRect.Value.width + 6 : (width / 2) - GameFont.MeasureStringWidth(s) / 2), y + 8, z + 2, label);
            Width = width;
            _expandedWidth = width;
            Height = height;

            //note - the images are 19 pixels between each... but they're saved as 20 pixels to preserve consistency.
            var textureBorder = ResourceUtility.LoadTexture("Menus", "Tabs_BorderPixel");
            var highlightTextureBorder = ResourceUtility.LoadTexture("Menus", "Tabs_HighlightBorderPixel");

            //construct the left border -> right and bottom border are separate entities due to the issue of collapsing multiple tabs.
            _normalLeftBorder = SpriteUtility.CreateSprite(x, y + height, z + 1, textureBorder);
            // The border texture is a single pixel, so the scale is its size in pixels: 1 by
            // height for the left and right borders, width by 1 for the bottom.
            _normalLeftBorder.transform.localScale = new Vector3(1, height);
            // Highlight pieces use z + 2, one sort order above the normal and collapsed pieces at
            // z + 1.
            _highlightLeftBorder = SpriteUtility.CreateSprite(x, y + height, z + 2, highlightTextureBorder);
            _highlightLeftBorder.transform.localScale = new Vector3(1, height);
            _collapsedLeftBorder = SpriteUtility.CreateSprite(x, y + height, z + 1, textureBorder);
            _collapsedLeftBorder.transform.localScale = new Vector3(1, height);


            //bottom border
            _normalBottomBorder = SpriteUtility.CreateSprite(x, y + height, z + 1, textureBorder);
            _normalBottomBorder.transform.localScale = new Vector3(width, 1);
            _highlightBottomBorder = SpriteUtility.CreateSprite(x, y + height, z + 2, highlightTextureBorder);
            _highlightBottomBorder.transform.localScale = new Vector3(width, 1);
            _collapsedBottomBorder = SpriteUtility.CreateSprite(x, y + height, z + 1, textureBorder);
            // The collapsed bottom border is always 24 pixels, the same as Width after Collapse.
            _collapsedBottomBorder.transform.localScale = new Vector3(24, 1);

            //right border
            _normalRightBorder = SpriteUtility.CreateSprite(x + width, y + height, z + 1, textureBorder);
            _normalRightBorder.transform.localScale = new Vector3(1, height);
            _highlightRightBorder = SpriteUtility.CreateSprite(x + width, y + height, z + 2, highlightTextureBorder);
            _highlightRightBorder.transform.localScale = new Vector3(1, height);
            _collapsedRightBorder = SpriteUtility.CreateSprite(x + width, y + height, z + 1, textureBorder);
            _collapsedRightBorder.transform.localScale = new Vector3(1, height);

            //construct the background
            _highlightBackground = TransitionManager.CreateAlphaWindow(x, y, Width, Height, new Color(1, 1, 1, 0.05f));
            _highlightBackground.GetComponent<SpriteRenderer>().sortingOrder = z + 1;

            //collapse
            _collapsedLeftBorder.SetActive(false);
            _collapsedBottomBorder.SetActive(false);
            _collapsedRightBorder.SetActive(false);

            //construct the tab selected icon
            Texture2D tabSelectedIconTexture = ResourceUtility.LoadTexture("Menus", "Tabs_SelectedIcon");
            _highlightTabIconWidth = tabSelectedIconTexture.width / 8; //this texture has 8 icons, all equal width
            // With a 64-pixel sheet each frame is 8 wide, so the marker starts at x + width / 2 -
            // 8.
            _highlightIcon = SpriteUtility.CreateSprite(x + width / 2 - _highlightTabIconWidth, y, tabSelectedIconTexture, null, z + 4, "Tab Selected Icon", 0.5f);

            //set visibility/enabled
            UpdateHighlight();
        }

        public void Expand(int newX)
        {
            // Set first so the UpdatePosition call at the end moves the label to the new x.
            _x = newX;

            //normal borders get turned off
            _normalLeftBorder.SetActive(false);
            _normalBottomBorder.SetActive(false);
            _normalRightBorder.SetActive(false);

            //highlight
            _highlightLeftBorder.SetActive(true);
            // Expand turns these on whatever the value of Highlighted.
            _highlightBottomBorder.SetActive(true);
            _highlightRightBorder.SetActive(true);

            //collapse
            _collapsedLeftBorder.SetActive(false);
            _collapsedBottomBorder.SetActive(false);
            _collapsedRightBorder.SetActive(false);

            //set new x values
            _highlightLeftBorder.transform.position = new Vector3(newX * 0.0625f, _highlightLeftBorder.transform.position.y);
            _highlightBottomBorder.transform.position = new Vector3(newX * 0.0625f, _highlightLeftBorder.transform.position.y);
            _highlightRightBorder.transform.position= new Vector3((newX + _expandedWidth) * 0.0625f, _highlightLeftBorder.transform.position.y);

            // The icon keeps its 4-pixel inset from the new left edge.
            _icon.transform.position = new Vector3((newX + 4) * 0.0625f, _icon.transform.position.y);
            _text.Visible = true;

            // The marker is centered again on the full width.
            _highlightIcon.transform.position = new Vector3((newX + _expandedWidth / 2 - _highlightTabIconWidth) * 0.0625f, _highlightIcon.transform.position.y);

            _highlightBackground.transform.position = new Vector3((newX) * 0.0625f, _highlightBackground.transform.position.y);

            Width = _expandedWidth;

            // Runs last so the label's x function reads the new _x.
            _text.UpdatePosition();
        }
         
        /// <summary>
        /// _x is left unchanged here; the label is hidden, so its position is not refreshed.
        /// </summary>
        public void Collapse(int newX)
        {
            //highlight is no longer visible
            _normalLeftBorder.SetActive(false);
            _normalBottomBorder.SetActive(false);
            _normalRightBorder.SetActive(false);

            //highlight
            _highlightLeftBorder.SetActive(false);
            _highlightBottomBorder.SetActive(false);
            _highlightRightBorder.SetActive(false);

            //collapse
            _collapsedLeftBorder.SetActive(true);
            _collapsedBottomBorder.SetActive(true);
            _collapsedRightBorder.SetActive(true);

            // Width is set before the right border is placed, so that border lands at newX + 24.
            Width = 24;

            _collapsedLeftBorder.transform.position = new Vector3((newX) * 0.0625f, _highlightLeftBorder.transform.position.y);
            _collapsedBottomBorder.transform.position = new Vector3((newX) * 0.0625f, _highlightLeftBorder.transform.position.y);
            _collapsedRightBorder.transform.position = new Vector3((newX + Width) * 0.0625f, _highlightLeftBorder.transform.position.y);

            //highlight icon does not need to move

            _icon.transform.position = new Vector3((newX + 4) * 0.0625f, _icon.transform.position.y);
            _text.Visible = false;
        }

        private void UpdateHighlight()
        {
            // Only the highlight pieces are switched here; the normal and collapsed borders keep
            // their current state.
            _highlightIcon.SetActive(_highlighted);

            _highlightLeftBorder.SetActive(_highlighted);
            _highlightRightBorder.SetActive(_highlighted);
            _highlightBottomBorder.SetActive(_highlighted);
            
            _highlightBackground.SetActive(_highlighted);
            // Disabled switches the label between the disabled system color and the color it was
            // created with.
            _text.Disabled = !_highlighted;

            if (_icon != null) {
                _icon.GetComponent<SpriteRenderer>().material = _highlighted ? GameScreen.Instance.DefaultSpriteMaterial : GameScreen.Instance.GrayscaleMaterial;
            }
        }

        public void Dispose()
        {
            // Eleven sprite objects are destroyed directly. The label goes through
            // TextBlock.Dispose, which hands its canvases back to FontCanvasFactory instead.
            Object.Destroy(_highlightBackground);
            Object.Destroy(_highlightIcon);
            Object.Destroy(_highlightLeftBorder);
            Object.Destroy(_highlightRightBorder);
            Object.Destroy(_highlightBottomBorder);
            Object.Destroy(_normalLeftBorder);
            Object.Destroy(_normalRightBorder);
            Object.Destroy(_normalBottomBorder);
            Object.Destroy(_collapsedLeftBorder);
            Object.Destroy(_collapsedRightBorder);
            Object.Destroy(_collapsedBottomBorder);
            _text.Dispose();
            if(_icon != null)
            {
                Object.Destroy(_icon);
            }
        }
    }
}
