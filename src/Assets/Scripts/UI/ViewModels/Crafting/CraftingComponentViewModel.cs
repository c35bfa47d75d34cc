/*
 * Holds display data for one crafting ingredient: its item, counts in inventory, needed, supplied
 * by subcrafts and held for use, plus nested sub-ingredients, whose Submats list starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.ViewModels.Crafting
{
    public class CraftingComponentViewModel
    {
        public int ItemId { get; set; }

        public string Name { get; set; }

        public Sprite Icon { get; set; }

        public int QuantityInInventory { get; set; }

        public int QuantityNeeded { get; set; }
        
        public int QuantityProvidedFromSubcrafts { get; set; }

        public int QuantityHeldToBeConsumed { get; set; }

        public List<CraftingSubComponentViewModel> Submats { get; set; }

        public CraftingComponentViewModel()
        {
            Submats = new List<CraftingSubComponentViewModel>();
        }
    }
}
