/*
 * Describes where a picture sits on the map and whether it is shown; MapTeleportLocation adds a
 * teleport destination and an unlock flag that also decides its visibility.
 */
using System;

namespace Assets.Scripts.UI.ViewModels.Map
{
    public class MapObjectPlacementInfo
    {
        private Func<bool> _isVisible;

        public int MapPositionX { get; private set; }

        public int MapPositionY { get; private set; }

        public string PictureName { get; private set; }

        /// <summary>
        /// Runs the stored delegate on every read, so the result can change between reads; a null
        /// delegate makes this throw.
        /// </summary>
        public bool Visible { get { return _isVisible(); } }

        public MapObjectPlacementInfo(int mapPositionX, int mapPositionY, string pictureName, Func<bool> isVisible)
        {
            MapPositionX = mapPositionX;
            MapPositionY = mapPositionY;
            PictureName = pictureName;
            _isVisible = isVisible;
        }
    }

    public class MapTeleportLocation : MapObjectPlacementInfo
    {
        public int Id { get; set; }

        public string Name { get; private set; }

        public bool Unlocked { get; private set; }

        public int TeleportDestinationMapId { get; private set; }

        public int TeleportDestinationMapX { get; private set; }

        public int TeleportDestinationMapY { get; private set; }

        public bool IsSnowMap { get; set; }

        /// <summary>
        /// The lambda captures the unlocked argument, so Visible always equals Unlocked as fixed
        /// here; only Id and IsSnowMap can be changed later.
        /// </summary>
        public MapTeleportLocation(int id, int mapPositionX, int mapPositionY, string name, string pictureName, bool unlocked, int teleportDestinationMapId, int teleportDestinationMapX, int teleportDestinationMapY)
            : base(mapPositionX, mapPositionY, pictureName, () => { return unlocked; })
        {
            this.Id = id;
            this.Name = name;
            this.Unlocked = unlocked;
            this.TeleportDestinationMapId = teleportDestinationMapId;
            this.TeleportDestinationMapX = teleportDestinationMapX;
            this.TeleportDestinationMapY = teleportDestinationMapY;
        }
    }
}
