/*
 * Serializable crafting recipe: the item it produces, its tier, process, intended user and
 * enchantment, plus component entries of item id and quantity.
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class CraftingRecipe
    {
        public int Id;
        public int Tier;
        public ItemType ItemType;
        public CraftingProcess CraftingProcess;
        public CharacterBaseClass IntendedUser;
        public int ItemId;
        public Enchantment Enchantment;
        public CraftingRecipeComponent[] Components;

        public CraftingRecipe()
        {
            // Components starts empty, so a recipe with no components has a zero-length array
            // rather than null.
            Components = new CraftingRecipeComponent[0];
        }
    }

    [Serializable]
    public class CraftingRecipeComponent
    {
        public int ItemId;
        public int Quantity;
    }
}
