/*
 * Serializable settings for one map: editor and area names, light and shadow files with opacities,
 * tile framerates, tint, battle map, panorama, area type, start and end coordinates, and
 * background music.
 */
using System;
using Assets.Scripts.Audio;
using Assets.Scripts.Serialization;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class MapSettings
    {
        public int Id;
        public string EditorName;
        public string LightFileName;
        public string ShadowFileName;
        public int ABTileFramerate;
        public int CTileFramerate;
        public int TintPercentage;
        public int BattleMapId;
        public string PanoramaOverride;
        public MapType AreaType;
        public bool IsSnowMap;

        public int MapStartX;
        public int MapStartY;
        public int MapEndX;
        public int MapEndY;

        /// <summary>
        /// No constructor sets defaults, so a new instance has false flags, zero numbers, and null
        /// strings and BackgroundMusic.
        /// </summary>
        public bool UseBlackout;
        public bool UseLantern;
        public int LightLayerOpacity;
        public int ShadowLayerOpacity;
        public bool TwitchEnabled;

        public string AreaName;
        public int LocalizationGrouping;
        public Music BackgroundMusic;
    }
}
