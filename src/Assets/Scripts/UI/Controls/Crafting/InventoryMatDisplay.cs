/*
 * Shows one crafting material: a border, the item icon, three centred name lines and a
 * held-quantity counter. A hidden item gets a different border at full scale, a "??" name, and no
 * icon or counter. UpdateQuantity reads the player's live total for the item id. It greys the icon
 * and dims the texts when none is held, so call it whenever inventory may have changed. Visible
 * and Dispose null-check each piece because hidden items lack some of them.
 */
using System;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.Crafting {
    public class InventoryMatDisplay {
        /// <summary>
        /// The item id looked up in the player's inventory totals by UpdateQuantity.
        /// </summary>
        private int _itemId;
        
        private GameObject _sprite;
        private GameObject _iconBorder;

        private TextBlock _quantityDisplay;
        private TextBlock _nameDisplayLine1;
        private TextBlock _nameDisplayLine2;
        private TextBlock _nameDisplayLine3;
        private bool _hideItem;

        public bool Visible {
            // Falls back to the border when there is no icon sprite, as for hidden items.
            get { return _sprite != null ? _sprite.activeSelf : _iconBorder.activeSelf; }
            set {
                if (_sprite != null)
                    _sprite.SetActive(value);
                if (_iconBorder != null)
                    _iconBorder.SetActive(value);
                    if (_quantityDisplay != null)
                        _quantityDisplay.Visible = value;
                if (_nameDisplayLine1 != null)
                    _nameDisplayLine1.Visible = value;
                if (_nameDisplayLine2 != null)
                    _nameDisplayLine2.Visible = value;
                if (_nameDisplayLine3 != null)
                    _nameDisplayLine3.Visible = value;
            }
        }

        public InventoryMatDisplay(int x, int y, int z, Texture2D icon, Rect iconSpriteRect, int quantity, string[] nameLines, int itemId, bool hideItem = false) {
            _itemId = itemId;
            _hideItem = hideItem;
            // The hidden placeholder texture is drawn at full scale, the normal border at half
            // scale.
            var scale = (hideItem) ? 1.0f : 0.5f;
            var borderTexture = (hideItem) ? ResourceUtility.LoadTexture("Menus", "Crafting_IngredientHidden") : ResourceUtility.LoadTexture("Menus", "Crafting_IngredientBorder");


            _iconBorder = SpriteUtility.CreateSprite(x, y, z, borderTexture, scale);


            // Otherwise nameLines must hold at least three entries, since indexes 0 to 2 are read
            // below.
            if (hideItem)
                nameLines = new string[] {"??", string.Empty, string.Empty};
            
            var matBackgroundTextureWidth = borderTexture.width * scale;
            var matBackgroundTextureHeight = borderTexture.height * scale;

            // Each line's x is a function of its text: half the border width minus half the text
            // width centres it. For a 20 px drawn border and 12 px text, that is x + 10 - 6 = x +
            // 4. The lines sit 6 px apart.
            _nameDisplayLine1 = new TextBlock(s => x + (int)(matBackgroundTextureWidth / 2.0f) - GameFont.MeasureStringWidth(s, GameFontType.SmallMono) / 2, y + (int)matBackgroundTextureHeight + 1, z, nameLines[0], GameFont.GetColor(), GameFontType.SmallMono);
            _nameDisplayLine2 = new TextBlock(s => x + (int)(matBackgroundTextureWidth / 2.0f) - GameFont.MeasureStringWidth(s, GameFontType.SmallMono) / 2, y + (int)matBackgroundTextureHeight + 7, z, nameLines[1], GameFont.GetColor(), GameFontType.SmallMono);
            _nameDisplayLine3 = new TextBlock(s => x + (int)(matBackgroundTextureWidth / 2.0f) - GameFont.MeasureStringWidth(s, GameFontType.SmallMono) / 2, y + (int)matBackgroundTextureHeight + 13, z, nameLines[2], GameFont.GetColor(), GameFontType.SmallMono);
            // Hidden items stop here, leaving _sprite and _quantityDisplay null. UpdateQuantity
            // returns on _hideItem before touching them.
            if (hideItem)
                return;

            
            _sprite = SpriteUtility.CreateSprite(x + 2, y + 3, icon, iconSpriteRect,z+1);


            var quantityText = quantity.ToString();
            // Right-aligns the counter 2 px inside the border, using the width of the initial
            // quantity text.
            _quantityDisplay = new TextBlock(x + (int)matBackgroundTextureWidth - GameFont.MeasureStringWidth(quantityText, GameFontType.SmallMono) - 2,
                                              y + (int)matBackgroundTextureHeight - 7, z, quantityText, GameFont.GetColor(),
                                              GameFontType.SmallMono, true);
            // Replaces the passed quantity with the player's live total and applies the held or
            // not-held colours.
            UpdateQuantity();
        }

        public void UpdateQuantity() {
            if (_hideItem)
                return;

            var player = MainData.PlayerData;


            var total = player.TotalOfItem(_itemId);
            // A total of zero or below counts as not held. It switches the icon to the grayscale
            // material and all four texts to the inactive colour.
            bool disableSprite = total <= 0;
            _sprite.GetComponent<SpriteRenderer>().material = (disableSprite) ? GameScreen.Instance.GrayscaleMaterial : GameScreen.Instance.DefaultSpriteMaterial;
            _quantityDisplay.SetText(total.ToString());
            _nameDisplayLine1.SetColor(GameFont.GetColor(disableSprite ? SystemColor.ColorInactive : SystemColor.ColorDefault));
            _nameDisplayLine2.SetColor(GameFont.GetColor(disableSprite ? SystemColor.ColorInactive : SystemColor.ColorDefault));
            _nameDisplayLine3.SetColor(GameFont.GetColor(disableSprite ? SystemColor.ColorInactive : SystemColor.ColorDefault));
            _quantityDisplay.SetColor(GameFont.GetColor(disableSprite ? SystemColor.ColorInactive : SystemColor.ColorDefault));
        }

        public void Dispose() {
            if (_sprite != null)
                UnityEngine.Object.Destroy(_sprite);
            if (_iconBorder != null)
                UnityEngine.Object.Destroy(_iconBorder);
            if (_quantityDisplay != null)
                _quantityDisplay.Dispose();
            if (_nameDisplayLine1 != null)
                _nameDisplayLine1.Dispose();
            if (_nameDisplayLine2 != null)
                _nameDisplayLine2.Dispose();
            if (_nameDisplayLine3 != null)
                _nameDisplayLine3.Dispose();
        }
    }
}
