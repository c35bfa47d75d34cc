/*
 * Loads the "craftingRecipes" data file into an array of CraftingRecipe records through
 * DataContainer.
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class CraftingRecipesContainer : DataContainer<CraftingRecipesContainer, CraftingRecipe>
    {
        public CraftingRecipesContainer()
            : base("craftingRecipes")
        {
        }
    }
}
