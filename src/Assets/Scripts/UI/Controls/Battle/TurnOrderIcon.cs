/*
 * Draws one battler's icon in the battle turn order. A highlight overlay and a colored bottom
 * border are children of the base sprite, so moving or destroying the base carries both along.
 * SetBattlerAndSprite repoints the icon at another battler without rebuilding it.
 */
using System;
using Assets.Scripts.Battle;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.Battle
{
    public class TurnOrderIcon
    {
        private GameObject _highlightedIcon;

        private GameObject _bottomBorder;

        public Battler Owner { get; private set; }

        public GameObject GameObject { get; private set; }

        public bool Disposed { get; private set; }

        /// <summary>
        /// Highlighting toggles the overlay child's active state, and the constructor starts it
        /// switched off.
        /// </summary>
        public bool Highlighted
        {
            get { return _highlightedIcon.activeSelf; }

            set
            {
                _highlightedIcon.SetActive(value);
            }
        }

        public TurnOrderIcon(int x, int y, int z, Battler owner, Texture2D texture, Rect rect, Color borderColor, GameObject parent)
        {
            Owner = owner;

            GameObject = SpriteUtility.CreateSprite(x, y, texture, rect, z);
            GameObject.transform.SetParent(parent.transform);

            var texture2 = ResourceUtility.LoadTexture("Icons", "Turn Icons_noBorder");
            // The overlay and border sit one z above the base so they draw over it.
            _highlightedIcon = SpriteUtility.CreateSprite(x, y, texture2, rect, z + 1);
            _highlightedIcon.transform.SetParent(GameObject.transform);

            _bottomBorder = SpriteUtility.CreateSprite(x, y, ResourceUtility.LoadTexture("Icons", "Turn Icon - Border"), null, z + 1);
            _bottomBorder.GetComponent<SpriteRenderer>().color = borderColor;
            _bottomBorder.transform.SetParent(GameObject.transform);

            Highlighted = false;
        }

        /// <summary>
        /// Changes only the alpha of the base and the border, keeping each color's RGB. The
        /// highlight overlay keeps its own opacity.
        /// </summary>
        public void SetOpacity(float opacity)
        {
            var color = GameObject.GetComponent<SpriteRenderer>().color;
            GameObject.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, opacity);

            color = _bottomBorder.GetComponent<SpriteRenderer>().color;
            _bottomBorder.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, opacity);
        }

        /// <summary>
        /// Rebuilds the base and overlay sprites from the same rect on their respective textures,
        /// with a zero pivot and 16 pixels per unit. Both switch to the grayscale or the default
        /// battle material. The border keeps its material and only takes the new color.
        /// </summary>
        public void SetBattlerAndSprite(Battler owner, Texture2D texture, Rect rect, Color borderColor, bool grayscale)
        {
            Owner = owner;
            GameObject.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, rect, Vector2.zero, 16f);
            GameObject.GetComponent<SpriteRenderer>().material = grayscale ? GameScreen.BattleScreen.GrayscaleMaterial : GameScreen.BattleScreen.DefaultSpriteMaterial;

            var texture2 = ResourceUtility.LoadTexture("Icons", "Turn Icons_noBorder");
            _highlightedIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture2, rect, Vector2.zero, 16f);
            _highlightedIcon.GetComponent<SpriteRenderer>().material = grayscale ? GameScreen.BattleScreen.GrayscaleMaterial : GameScreen.BattleScreen.DefaultSpriteMaterial;

            _bottomBorder.GetComponent<SpriteRenderer>().color = borderColor;
        }

        /// <summary>
        /// Guarded, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (Disposed) return;

            Disposed = true;

            UnityEngine.Object.Destroy(GameObject);
            UnityEngine.Object.Destroy(_highlightedIcon);
            UnityEngine.Object.Destroy(_bottomBorder);
        }
    }
}
