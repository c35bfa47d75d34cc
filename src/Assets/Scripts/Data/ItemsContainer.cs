/*
 * A DataContainer of EquippableItem records, created with the name "items".
 */
using System;
using Assets.Scripts.Models;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class ItemsContainer : DataContainer<ItemsContainer, EquippableItem>
    {
        public ItemsContainer() : base("items")
        {
        }
    }
}
