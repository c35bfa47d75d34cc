/*
 * A DataContainer of MapSettings records, created with the name "mapSettings".
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class MapSettingsContainer : DataContainer<MapSettingsContainer, MapSettings>
    {
        public MapSettingsContainer() : base("mapSettings")
        {
        }
    }
}
