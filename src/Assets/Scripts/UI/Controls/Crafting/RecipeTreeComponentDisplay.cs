/*
 * Draws one row of the recipe tree. The component's icon shows an inventory/needed count and a
 * name to its right. Up to four sub-material slots are laid out to its left, joined by a connector
 * sprite chosen by submat count. The caller passes in the horizontal and vertical line objects,
 * and Dispose destroys them with everything built here. GetResourceDisplay builds each submat slot
 * with its own shortage colouring.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using Assets.Scripts.UI.ViewModels.Crafting;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.Crafting {
    public class RecipeTreeComponentDisplay {
        private CraftingMenuResourceDisplay _component;
        private List<CraftingMenuResourceDisplay> _submats;
        private List<TextBlock> _submatNames;

        /// <summary>
        /// Supplied by the caller but destroyed in Dispose. The vertical line may be null.
        /// </summary>
        private GameObject _horizontalLine;
        private GameObject _verticalLine;
        private GameObject _submatsLine;
        private TextBlock _componentName;

        
        public RecipeTreeComponentDisplay(int x, int y, int z, CraftingComponentViewModel component, GameObject horizontalLine, GameObject verticalLine) {
            _horizontalLine = horizontalLine;
            _verticalLine = verticalLine;
            SystemColor quantityColor;
            string quantityText;
            var quantity = component.QuantityInInventory;
            
            quantityText = quantity.ToString();
            quantityColor = SystemColor.ColorDefault;
            // Shortage uses the knockout colour: subcraft output plus held stock below the need.
            // With need 4, held 1 and subcrafts 2, that is 3 < 4. A met need that relies on
            // subcrafts uses the heal colour, for example held 2 and subcrafts 2. Otherwise the
            // default colour is used.
            if (component.QuantityProvidedFromSubcrafts + component.QuantityHeldToBeConsumed < component.QuantityNeeded) {
                quantityColor = SystemColor.ColorKnockout;
            } else if (component.QuantityProvidedFromSubcrafts > 0) {
                quantityColor = SystemColor.ColorHeal;
            }

            _component = new CraftingMenuResourceDisplay(x, y, z, component.Icon, quantityText, "/" + component.QuantityNeeded, 1, 0.75f, quantityColor);
            _componentName = new TextBlock(x + 24, y+2, z, component.Name);

            // Layout anchors relative to the component: the connector column is 76 px left and the
            // first submat column 60 px left. The top submat row is 5 px up and the bottom row 15
            // px down.
            var submatsLineX = x - 76;
            var firstSubmatColumn = x - 60;
            var topRowSubmat = y - 5;
            var botRowSubmat = y + 15;
            if (component.Submats.Count > 0) {
                // One submat uses the single-mat connector. Two or more, including three and four,
                // use the double-mat one.
                string filename = (component.Submats.Count == 1) ? "CraftingMenuSubmatsLineSingleMat" : "CraftingMenuSubmatsLineDoubleMat";
                _submatsLine = SpriteUtility.CreateSprite(submatsLineX + 30, topRowSubmat + 5, z, ResourceUtility.LoadTexture("Menus", filename), .5f);
            }
            _submats = new List<CraftingMenuResourceDisplay>();
            _submatNames = new List<TextBlock>();
            if (!component.Submats.Any())
                return;

            quantity = component.Submats.Count;
            // Only counts 1 to 4 are laid out. Five or more fall to default and draw no slots,
            // though the connector was already created. Only the 1- and 2-submat layouts get name
            // labels.
            switch (quantity) {
                default:
                    return;
                case (1):
                    // A lone submat is centred between the two rows at y + 5.
                    _submats.Add(GetResourceDisplay(firstSubmatColumn, y + 5, z, .5f, .5f, component.Submats[0]));
                    _submatNames.Add(new TextBlock(firstSubmatColumn + 14, y + 4, z, component.Submats[0].Name, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.SmallMono));
                    return;
                case (2):
                    _submats.Add(GetResourceDisplay(firstSubmatColumn, topRowSubmat, z, .5f, .5f, component.Submats[0]));
                    _submatNames.Add(new TextBlock(firstSubmatColumn + 14, topRowSubmat, z, component.Submats[0].Name, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.SmallMono));
                    _submats.Add(GetResourceDisplay(firstSubmatColumn, botRowSubmat, z, .5f, .5f, component.Submats[1]));
                    _submatNames.Add(new TextBlock(firstSubmatColumn + 14, botRowSubmat - 1, z, component.Submats[1].Name, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.SmallMono));
                    return;
                case (3):
                    _submats.Add(GetResourceDisplay(submatsLineX, topRowSubmat, z, .5f, .5f, component.Submats[0]));
                    _submats.Add(GetResourceDisplay(firstSubmatColumn, topRowSubmat, z, .5f, .5f, component.Submats[1]));
                    // The third slot is centred between the columns. With x as the component x:
                    // (x-60) - ((x-60) - (x-76))/2 = x - 68.
                    _submats.Add(GetResourceDisplay(firstSubmatColumn - ((firstSubmatColumn - submatsLineX) / 2), botRowSubmat, z, .5f, .5f, component.Submats[2]));
                    return;
                case (4):
                    _submats.Add(GetResourceDisplay(submatsLineX, topRowSubmat, z, .5f, .5f, component.Submats[0]));
                    _submats.Add(GetResourceDisplay(firstSubmatColumn, topRowSubmat, z, .5f, .5f, component.Submats[1]));
                    _submats.Add(GetResourceDisplay(submatsLineX, botRowSubmat, z, .5f, .5f, component.Submats[2]));
                    _submats.Add(GetResourceDisplay(firstSubmatColumn, botRowSubmat, z, .5f, .5f, component.Submats[3]));
                    return;
            }

            
        }

        private CraftingMenuResourceDisplay GetResourceDisplay(int x, int y, int z, float scale, float fontScale, CraftingSubComponentViewModel viewModel) {
            SystemColor quantityColor;
            string quantityNeededText;
            string quantityText;
            // A submat is short when the stock held for consumption is below its need.
            quantityColor = (viewModel.QuantityHeldToBeConsumed < viewModel.QuantityNeeded) ? SystemColor.ColorKnockout : SystemColor.ColorDefault;
            quantityText = viewModel.QuantityInInventory.ToString();
            quantityNeededText = "/" + viewModel.QuantityNeeded;
            // A need of zero shows "-/-" in the default colour with no suffix.
            if (viewModel.QuantityNeeded == 0) {
                quantityColor = SystemColor.ColorDefault;
                quantityText = "-/-";
                quantityNeededText = null;
            }
            return new CraftingMenuResourceDisplay(x, y, z, viewModel.Icon, quantityText, quantityNeededText, scale, fontScale, quantityColor);
        }

        /// <summary>
        /// The horizontal line is destroyed unconditionally. The vertical and connector lines may
        /// be null.
        /// </summary>
        public void Dispose() {
            _submats.ForEach(x=>x.Dispose());
            _submatNames.ForEach(x=>x.Dispose());
            _component.Dispose();
            _componentName.Dispose();
            GameObject.Destroy(_horizontalLine);
            if (_verticalLine != null)
                GameObject.Destroy(_verticalLine);
            if (_submatsLine != null)
                GameObject.Destroy(_submatsLine);
        }
    }

}
