/*
 * Groups the ingredient view models of one crafting recipe; Components starts as an empty list.
 */
using System.Collections.Generic;

namespace Assets.Scripts.UI.ViewModels.Crafting
{
    public class CraftingRecipeViewModel
    {
        public List<CraftingComponentViewModel> Components { get; set; }

        public CraftingRecipeViewModel()
        {
            Components = new List<CraftingComponentViewModel>();
        }
    }
}
