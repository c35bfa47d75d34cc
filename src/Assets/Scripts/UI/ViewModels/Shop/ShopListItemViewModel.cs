/*
 * Pairs a vendor's inventory entry with the equippable item it sells, for one shop row.
 */
using Assets.Scripts.Data.Shop;
using Assets.Scripts.Models;
using Assets.Scripts.UI.Controls;

namespace Assets.Scripts.UI.ViewModels.Shop
{
    public sealed class ShopListItemViewModel
    {
        public VendorInventoryItem ShopItem { get; set; }

        public EquippableItem Item { get; set; }
    }
}
