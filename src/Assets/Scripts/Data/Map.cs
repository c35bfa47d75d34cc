/*
 * Serializable map: its size, chipset, scrolling background texture, lower and upper tile layers,
 * and its events.
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class Map
    {
        public int Id;
        public int ChipsetId;
        public int Width;
        public int Height;
        public string BackgroundTextureName;
        public int BackgroundHorizontalScrollSpeed;
        public int BackgroundVerticalScrollSpeed;
        public int[] LowerLayerTiles;
        public int[] UpperLayerTiles;

        public Event[] Events;

        /// <summary>
        /// ChipsetId defaults to 1 and Events to an empty array, so loops over events need no null
        /// check. The tile arrays stay null until assigned.
        /// </summary>
        public Map()
        {
            ChipsetId = 1;
            Events = new Event[0];
        }
    }
}
