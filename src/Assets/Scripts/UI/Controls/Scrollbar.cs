/*
 * Draws a vertical scrollbar from four sprites (up arrow, stretched bar, down arrow and marker)
 * just inside a window's right edge, and moves the marker by a 0 to 1 fraction. Visibility needs
 * both the Visible flag set and ParentNotVisible false. Every change to either flag reapplies the
 * combined result to all four sprites.
 */
using System;

using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public class Scrollbar
    {
        public bool ParentNotVisible
        {
            get { return _parentNotVisible; }

            set
            {
                _parentNotVisible = value;
                UpdateVisibility();
            }
        }

        public bool Visible
        {
            get { return _visible && !ParentNotVisible; }

            set
            {
                _visible = value;
                UpdateVisibility();
            }
        }

        /// <summary>
        /// Pixel coordinates. _scrollMarkerBottomY is the bottom of the window, where the down
        /// arrow and the marker's travel end.
        /// </summary>
        private readonly int _x, _y, _scrollbarHeight, _windowContentsHeight;
        private readonly int _scrollMarkerTopY, _scrollMarkerBottomY;
        private int _currentWindowDisplayY, _scrollbarArrowHeight, _scrollbarMarkerHeight;
        private bool _parentNotVisible, _visible;
        private GameObject _scrollbarUpArrow, _scrollbarDownArrow, _scrollbarBarBackground, _scrollMarker;

        public Scrollbar(int windowX, int windowY, int z, int windowWidth, int windowHeight, int windowContentsHeight)
        {
            int scrollbarWidth = 6;
            _scrollbarArrowHeight = 5;
            _scrollbarMarkerHeight = 6;

            // The bar is 6 pixels wide and sits 8 pixels in from the window's right edge.
            _x = windowX + windowWidth - scrollbarWidth - 8;
            _y = windowY - 1;
            _windowContentsHeight = windowContentsHeight;

            _scrollMarkerBottomY = _y + windowHeight;

            _scrollbarUpArrow = SpriteUtility.CreateSprite(_x, _y, z + 3, ResourceUtility.LoadTexture("Menus", "ScrollbarTopArrow"), 0.5f);

            int scrollbarHeightPx = windowHeight - 2 * _scrollbarArrowHeight + 6;
            _scrollbarBarBackground = SpriteUtility.CreateSprite(_x, _y + _scrollbarArrowHeight + scrollbarHeightPx - 3, z + 1, ResourceUtility.LoadTexture("Menus", "ScrollbarBar"), 0.5f);
            // The bar texture is stretched vertically to scrollbarHeightPx.
            _scrollbarBarBackground.transform.localScale = new Vector3(.5f, scrollbarHeightPx);

            _scrollbarDownArrow = SpriteUtility.CreateSprite(_x, _scrollMarkerBottomY - _scrollbarArrowHeight, z + 3, ResourceUtility.LoadTexture("Menus", "ScrollbarBottomArrow"), 0.5f);

            _scrollMarkerTopY = _y + _scrollbarArrowHeight - 3;
            _scrollMarker = SpriteUtility.CreateSprite(_x + 2, _scrollMarkerTopY, z + 2, ResourceUtility.LoadTexture("Menus", "ScrollbarMarker"), 0.5f);

        }

        private void UpdateVisibility()
        {
            _scrollbarUpArrow.SetActive(_visible && !_parentNotVisible);
            _scrollbarDownArrow.SetActive(_visible && !_parentNotVisible);
            _scrollbarBarBackground.SetActive(_visible && !_parentNotVisible);
            _scrollMarker.SetActive(_visible && !_parentNotVisible);
        }

        /// <summary>
        /// Percentage is from 0 to 1
        /// </summary>
        public void UpdateScrollMarkerPosition(float percentage)
        {
            // The marker travels the window height minus both arrows. Pixel Y is then converted to
            // world units at 16 pixels per unit, with Y flipped and offset by 15. For a 100-pixel
            // window and 0.5, the marker moves 45 pixels down from its top position.
            float scrollMarkerHeightPixels = percentage * ((_scrollMarkerBottomY - _y) - (_scrollbarArrowHeight * 2));
            float y = (_y + _scrollbarArrowHeight + _scrollbarMarkerHeight + scrollMarkerHeightPixels - 3) * -.0625f + 15;

            _scrollMarker.transform.position = new Vector3(_scrollMarker.transform.position.x, y);
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(_scrollbarUpArrow);
            UnityEngine.Object.Destroy(_scrollbarDownArrow);
            UnityEngine.Object.Destroy(_scrollbarBarBackground);
            UnityEngine.Object.Destroy(_scrollMarker);
        }
    }
}
