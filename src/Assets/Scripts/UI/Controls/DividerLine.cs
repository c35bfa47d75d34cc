/*
 * Draws a horizontal divider from a left cap, a stretched middle piece and a right cap, spanning
 * width pixels from x. Visible toggles all three sprites and reports the left cap's state. Update
 * does nothing, and Dispose destroys the sprites.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public class DividerLine : IUIElement
    {
        public bool Active { get; set; }

        public bool Visible
        {
            get
            {
                return _leftCap.activeSelf;
            }
            set
            {
                _leftCap.SetActive(value);
                _line.SetActive(value);
                _rightCap.SetActive(value);
            }
        }

        private GameObject _leftCap, _line, _rightCap;

        public DividerLine(int x, int y, int z, int width)
        {
            Texture2D leftCapTexture = ResourceUtility.LoadTexture("Menus", "DividerLine_LeftCap");
            Texture2D rightCapTexture = ResourceUtility.LoadTexture("Menus", "DividerLine_RightCap");
            Texture2D lineTexture = ResourceUtility.LoadTexture("Menus", "DividerLine_Line");

            _leftCap = SpriteUtility.CreateSprite(x, y, z, leftCapTexture);
            _line = SpriteUtility.CreateSprite(x + leftCapTexture.width, y, z, lineTexture);
            // The middle piece is scaled horizontally by the width left over after both caps. For
            // example, width 100 with 3-pixel caps gives a scale factor of 94.
            _line.transform.localScale = new Vector3(
                width - leftCapTexture.width - rightCapTexture.width,
                1);
            // The right cap is placed so that its right edge lands at x + width.
            _rightCap = SpriteUtility.CreateSprite(x + width - rightCapTexture.width, y, z, rightCapTexture);
        }

        public void Update()
        {
        }

        public void Dispose()
        {
            GameObject.Destroy(_leftCap);
            GameObject.Destroy(_rightCap);
            GameObject.Destroy(_line);
        }
    }
}
