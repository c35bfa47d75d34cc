/*
 * Singleton that keeps per-vendor copies of shop stock and one global buyback list, both carried
 * in save data. GetVendorInventory builds a vendor's copy from the Database prototype on first
 * visit, keyed by map id, event id and inventory id. Purchases therefore change the copy and not
 * the shared prototype, and later visits reuse the copy. LoadFromSave rebuilds the singleton from
 * save data, and PrepareSave writes its state back.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data.Shop;
using Assets.Scripts.Models;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.DataManagers
{
    public class VendorInventoryManager
    {
        private const int BUYBACK_LIST_MAX_LENGTH = 10;
        private GlobalBuybackInventory _buybackInventory;
        private List<CachedVendorInventory> _cachedVendorInventories;
        private static VendorInventoryManager _instance;

        public static VendorInventoryManager Instance
        {
            get
            {
                // Created on first access with empty stock and buyback lists when no save has been
                // loaded.
                if (_instance == null)
                {
                    _instance = new VendorInventoryManager(
                        new GlobalBuybackInventory(),
                        new List<CachedVendorInventory>());
                }

                return _instance;
            }
        }

        private VendorInventoryManager(
            GlobalBuybackInventory buybackInventory,
            IEnumerable<CachedVendorInventory> cachedVendorInventories)
        {
            _buybackInventory = buybackInventory;
            _cachedVendorInventories = cachedVendorInventories.ToList();
            // Each cached inventory has items with ids 1207 and 1208 removed whenever a manager is
            // built, including when it is loaded from a save.
            _cachedVendorInventories.ForEach(x => x.Items = x.Items.Where(i => i.ItemId != 1207 && i.ItemId != 1208)
                .ToArray());
        }

        /// <summary>
        /// Clears state in place; the singleton instance itself is kept.
        /// </summary>
        public void Reset()
        {
            _buybackInventory = new GlobalBuybackInventory();
            _cachedVendorInventories.Clear();
        }

        public static void LoadFromSave()
        {
            _instance = new VendorInventoryManager(
                MainData.SaveData.GlobalBuybackInventory,
                MainData.SaveData.CachedVendorInventories);
        }

        /// <summary>
        /// Copies the current lists into SaveData; later changes reach SaveData only when this runs
        /// again.
        /// </summary>
        public void PrepareSave()
        {
            MainData.SaveData.CachedVendorInventories = _cachedVendorInventories.ToArray();
            MainData.SaveData.GlobalBuybackInventory = _buybackInventory;
        }

        public void AddToBuybackList(IList<VendorInventoryItem> items)
        {
            // The list is replaced, not appended to. Each call starts empty and keeps only the
            // last ten entries with positive quantity. Example: with 12 such items, the cap check
            // removes the front entry before each add past ten, leaving items 3 to 12.
            _buybackInventory.Items = new VendorInventoryItem[0];
            
            for (var i = 0; i < items.Count; i++)
            {
                // Ignore 0 quantity items because there's nothing to buy.
                if (items[i].Quantity > 0)
                {
                    if (_buybackInventory.Items.Length >= BUYBACK_LIST_MAX_LENGTH)
                    {
                        _buybackInventory.Items = _buybackInventory.Items.Remove(_buybackInventory.Items[0]);
                    }

                    _buybackInventory.Items = _buybackInventory.Items.Add(items[i]);
                }
            }
        }

        public IEnumerable<VendorInventoryItem> GetGlobalBuybackItems()
        {
            return _buybackInventory.Items;
        }

        public VendorInventory GetVendorInventory(int mapId, int eventId, int vendorInventoryId)
        {
            CachedVendorInventory cachedInventory = null;
            for (var i = 0; i < _cachedVendorInventories.Count; i++)
            {
                if (_cachedVendorInventories[i].MapId == mapId &&
                    _cachedVendorInventories[i].EventId == eventId &&
                    _cachedVendorInventories[i].Id == vendorInventoryId)
                {
                    cachedInventory = _cachedVendorInventories[i];
                    break;
                }
            }

            // The prototype is looked up even when a cached copy exists, because its name and
            // price multiplier are reapplied below.
            var inventoryPrototype = Database.VendorInventories.FirstOrDefault(x => x.Id == vendorInventoryId);
            // Create a cached copy of the vendor's inventory if none exists yet.
            if (cachedInventory == null)
            {
                // Items are copied field by field into new objects, so later quantity changes
                // touch only this vendor's copy.
                cachedInventory = new CachedVendorInventory
                {
                    MapId = mapId,
                    EventId = eventId,
                    Id = inventoryPrototype.Id,
                    Name = inventoryPrototype.Name,
                    Items = inventoryPrototype.Items
                        .Select(x => new VendorInventoryItem
                        {
                            BuybackId = x.BuybackId,
                            ItemId = x.ItemId,
                            Quantity = x.Quantity,
                            UnlimitedQuantity = x.UnlimitedQuantity
                        })
                        .ToArray(),
                    PriceMultiplier = inventoryPrototype.PriceMultiplier
                };

                _cachedVendorInventories.Add(cachedInventory);
            }

            foreach (var item in cachedInventory.Items)
            {
                // A buyback id with no matching entry left in the global buyback list is cleared,
                // so the item no longer points to a buyback entry that is gone.
                if (item.BuybackId.HasValue && _buybackInventory.Items.All(x => x.BuybackId != item.BuybackId))
                {
                    item.BuybackId = null;
                }
            }

            // Name and price multiplier always follow the database, while item stock keeps its
            // cached state.
            cachedInventory.PriceMultiplier = inventoryPrototype.PriceMultiplier;
            cachedInventory.Name = inventoryPrototype.Name;
            return cachedInventory;
        }
    }
}
