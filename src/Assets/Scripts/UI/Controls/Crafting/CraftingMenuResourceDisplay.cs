/*
 * Draws an ingredient slot: a border at half the given scale with the icon centred in it. Below it
 * sits a quantity line built from a prefix block and an optional suffix block, right-aligned just
 * past the icon's right edge. Dispose destroys both sprites and whichever text blocks exist.
 */
using System;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.Crafting {
    public class CraftingMenuResourceDisplay  {
        private GameObject _icon;
        private GameObject _background;

        private TextBlock _quantityPrefix;
        private TextBlock _quantitySuffix;

        public CraftingMenuResourceDisplay(int x, int y, int z, Sprite icon, string quantityPrefix, string quantitySuffix = "", float scale = 1, float fontScale = 1,
            SystemColor quantityPrefixColor = SystemColor.ColorDefault,
            SystemColor quantitySuffixColor = SystemColor.ColorDefault) {

            var border = ResourceUtility.LoadTexture("Menus", "Crafting_IngredientBorder");
            // The background is drawn at scale/2, so width*scale/4 is its half-width. Subtracting
            // half the scaled icon centres the icon. For example, a 40 px border and 16 px icon at
            // scale 1 give x + 10 - 8 = x + 2.
            _background = SpriteUtility.CreateSprite(x, y, border, null, z, string.Empty, scale / 2);
            _icon = SpriteUtility.CreateSprite(x + (int)(border.width * scale / 4) - (int)(icon.rect.width * scale / 2),
                y + (int)(border.height * scale / 4) - (int)(icon.rect.height * scale / 2) - 1,
                z + 1, icon, string.Empty, scale);

            if (string.IsNullOrWhiteSpace(quantitySuffix) && scale < 1)
                x += 1;
            var fontType = (scale < 1) ? GameFontType.Small : GameFontType.Menu;
            int quantitySuffixX = 0;
            int quantityPrefixX = 0;
            // The suffix ends 4 px past the scaled icon width, and the prefix sits immediately to
            // its left. With a 16 px icon, a suffix "/3" of 8 px and a prefix "5" of 4 px, the
            // suffix is at x+12 and the prefix at x+8.
            quantitySuffixX = x + (int)(icon.rect.width * (scale)) - GameFont.MeasureStringWidth(quantitySuffix, fontType, true) + 4;
            quantityPrefixX = quantitySuffixX - GameFont.MeasureStringWidth(quantityPrefix, fontType, true);
            // The text row starts one pixel below the background, whose drawn height is
            // border.height*scale/2.
            y += (int)(border.height * scale / 2) + 1;
            _quantityPrefix = new TextBlock(quantityPrefixX, y, z, quantityPrefix.ToString(), GameFont.GetColor(quantityPrefixColor), fontType);
            // The suffix block exists only for non-empty text, which is why Dispose null-checks
            // it.
            if (!string.IsNullOrEmpty(quantitySuffix))
                _quantitySuffix = new TextBlock(quantitySuffixX, y, z, quantitySuffix.ToString(), GameFont.GetColor(quantitySuffixColor), fontType);
        }

        public void Dispose() {
            UnityEngine.Object.Destroy(_icon);
            UnityEngine.Object.Destroy(_background);
            _quantityPrefix.Dispose();
            if (_quantitySuffix != null)
                _quantitySuffix.Dispose();
        }
    }

}
