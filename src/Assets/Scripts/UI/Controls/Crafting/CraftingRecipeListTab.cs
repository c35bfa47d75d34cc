/*
 * Draws one recipe-category tab with a label, an icon and two stacked borders. Highlighted swaps
 * which border is active, recolours the label and nudges the icon vertically. The constructor
 * applies the unhighlighted look straight away.
 */
using System;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.Crafting {
    public class CraftingRecipeListTab {
        private GameObject _icon;

        private GameObject _highlightBorder;
        private GameObject _normalBorder;

        private string _labelText;
        private TextBlock _label;

        private bool _highlighted;
        public bool Highlighted {
            get { return _highlighted; }
            set {
                // The early return matters because UpdateHighlight moves the icon relative to
                // where it is now. Setting the same value twice would shift it twice.
                if (_highlighted == value)
                    return;

                _highlighted = value;

                UpdateHighlight();
            }
        }

        public CraftingRecipeListTab(int x, int y,string label, Texture2D icon) {
            _label = new TextBlock(x-6,y+22, 32501, label);
            _labelText = label;
            _icon = SpriteUtility.CreateSprite(x+3,y+6,icon,null,32506,"Icon",.5f);
            _highlightBorder = SpriteUtility.CreateSprite(x, y, ResourceUtility.LoadTexture("Menus","Crafting_CategorySelectedBorder"), null, 32508, "Icon", .5f);
            _normalBorder = SpriteUtility.CreateSprite(x, y, ResourceUtility.LoadTexture("Menus", "Crafting_CategoryBorder"), null, 32505, "Icon", .5f);
            UpdateHighlight();

        }

        private void UpdateHighlight() {
            _highlightBorder.SetActive(_highlighted);
            _normalBorder.SetActive(!_highlighted);
            _label.SetText(_labelText,_highlighted? SystemColor.ColorDefault : SystemColor.ColorInactive);
            // Trace: created at y0, the constructor (false) moves the icon to y0+0.25.
            // Highlighting moves it to y0, and unhighlighting back to y0+0.25. A highlighted tab's
            // icon therefore sits at its created position.
            _icon.transform.position = new Vector3(_icon.transform.position.x,_icon.transform.position.y - 0.25f * ((_highlighted) ? 1 : -1),_icon.transform.position.z);
        }

        public void Dispose() {
            UnityEngine.Object.Destroy(_icon);
            UnityEngine.Object.Destroy(_highlightBorder);
            UnityEngine.Object.Destroy(_normalBorder);
            _label.Dispose();
        }
    }
}
