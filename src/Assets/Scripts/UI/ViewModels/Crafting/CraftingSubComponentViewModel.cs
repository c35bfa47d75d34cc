/*
 * Holds display data for one sub-ingredient under a crafting component, with needed, held and
 * inventory counts.
 */
using UnityEngine;

namespace Assets.Scripts.UI.ViewModels.Crafting
{
    public class CraftingSubComponentViewModel
    {
        public int ItemId { get; set; }

        public string Name { get; set; }

        public Sprite Icon { get; set; }

        public int QuantityNeeded { get; set; }

        public int QuantityHeldToBeConsumed { get; set; }

        public int QuantityInInventory { get; set; }
    }

}
