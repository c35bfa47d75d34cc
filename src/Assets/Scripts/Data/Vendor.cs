/*
 * Vendor data types: a vendor inventory with a price multiplier, service flags and an item list.
 * It also defines a saved copy keyed by map and event id, and the global buyback list.
 */
using Assets.Scripts.Data.Items;
using System;

namespace Assets.Scripts.Data.Shop
{
    [Serializable]
    public class CachedVendorInventory : VendorInventory
    {
        public int MapId;
        public int EventId;
    }

    [Serializable]
    public class GlobalBuybackInventory
    {
        public VendorInventoryItem[] Items;

        public GlobalBuybackInventory()
        {
            Items = new VendorInventoryItem[0];
        }
    }

    [Serializable]
    public class VendorInventory
    {
        public int Id;
        public string Name;
        public double PriceMultiplier;
        public bool OfferShopping;
        public bool OfferSkillReset;
        public bool OfferInn;

        public VendorInventoryItem[] Items;

        public VendorInventory()
        {
            Items = new VendorInventoryItem[0];
        }
    }

    [Serializable]
    public class VendorInventoryItem : InventoryItem
    {
        /// <summary>
        /// Nullable, so an item can carry no buyback id at all.
        /// </summary>
        public Guid? BuybackId;
        public bool UnlimitedQuantity;
    }
}
