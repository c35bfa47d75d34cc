/*
 * Vendor inventory container that passes the name "vendorInventories" to the shared DataContainer
 * base.
 */
using Assets.Scripts.Data.Shop;
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class VendorInventoriesContainer : DataContainer<VendorInventoriesContainer, VendorInventory>
    {
        public VendorInventoriesContainer()
            : base("vendorInventories")
        {
        }
    }
}
