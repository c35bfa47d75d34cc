/*
 * Builds a map's tile graphics from a per-map prefab and splits them into a lower and an upper
 * TilemapLayer, each with two sublayers. The constructor resolves the map's chipset and animation
 * framerates from the database, then loads the chipset texture and the prefab. If any of these is
 * missing, the map is flagged as having no tiles and the later calls return early. Update
 * reapplies the tint whenever the screen's tint changes, then updates both layers. Dispose
 * destroys the layers and the prefab instance.
 */
using UnityEngine;
using Assets.Scripts.Data;
using Assets.Scripts.Models;
using System.Linq;

namespace Assets.Scripts.Tiles
{
    public class Tilemap
    {
        public const float MAP_POSITION_Y_OFFSET = -31.125f;

        private bool _disposed;

        private TilemapLayer _lowerLayer;

        private TilemapLayer _upperLayer;

        private Color _tintColor;

        private float _tintSaturation;

        private GameObject _currentMap;

        /// <summary>
        /// Set when the chipset, its texture or the map prefab is missing. Drawing, the Visible
        /// setter and disposal then do nothing.
        /// </summary>
        private bool _hasNoTiles;

        private GameScreen _screen;

        public Texture2D Chipset { get; private set; }

        public bool IsLoading;

        public bool Visible
        {
            // A map without tiles reports itself as visible, so callers need not treat it as a
            // special case.
            get { return _hasNoTiles || _lowerLayer == null || _lowerLayer.Visible; }

            set
            {
                if (_hasNoTiles)
                    return;

                _lowerLayer.Visible = value;
                _upperLayer.Visible = value;
            }
        }

        /// <summary>
        /// World position of the first lower sublayer. Without sublayers, without a lower layer, or
        /// after disposal, it falls back to (MinScreenX / 16, 0).
        /// </summary>
        public Vector2 CurrentPosition
        {
            get
            {
                if (_lowerLayer == null || _lowerLayer.Sublayers.Count == 0 || _disposed)
                    return new UnityEngine.Vector2(GameScreen.MinScreenX / 16f, 0f);

                return _lowerLayer.Sublayers[0].GameObject.transform.position;
            }
        }

        public Tilemap(Map map, GameScreen screen)
        {
            _screen = screen;

            var chipset = Database.Chipsets.FirstOrDefault(x => x.Id == map.ChipsetId);
            var mapSettings = Database.MapSettings.FirstOrDefault(x => x.Id == map.Id);

            // Maps without settings animate both tile groups at a framerate of 6.
            var abFramerate = mapSettings == null ? 6 : mapSettings.ABTileFramerate;
            var cFramerate = mapSettings == null ? 6 : mapSettings.CTileFramerate;

            // Without a chipset neither layer is created, so _lowerLayer stays null for the
            // Visible getter and CurrentPosition.
            if (chipset == null)
            {
                _hasNoTiles = true;
                return;
            }

            _lowerLayer = new TilemapLayer(_screen, 0, map.Width, map.Height, map.LowerLayerTiles, chipset.LowerPassability, chipset.AnimationType, abFramerate, cFramerate);

            _upperLayer = new TilemapLayer(_screen, 1, map.Width, map.Height, map.UpperLayerTiles, chipset.UpperPassability, chipset.AnimationType, abFramerate, cFramerate);

            if (chipset == null)
                return;

            if (!string.IsNullOrEmpty(chipset.TextureName))
                Chipset = ResourceUtility.LoadTexture("Chipset", chipset.TextureName);

            LoadTilemapLayers(map.Id);
        }

        /// <summary>
        /// The prefab needs children named Layer 1 to Layer 4: Layers 1 and 3 go to the lower
        /// layer, and Layers 2 and 4 to the upper. If the prefab or the chipset texture is missing,
        /// both layers stay without sublayers and the map is marked as having no tiles.
        /// </summary>
        private void LoadTilemapLayers(int mapId)
        {
            var mapBlockResourceName = "Map" + mapId;

            var tiles = Resources.Load("Sprites/MapTiles/" + mapBlockResourceName);

            if (tiles == null || Chipset == null)
            {
                _hasNoTiles = true;
                return;
            }

            _currentMap = Object.Instantiate(tiles) as GameObject;

            _lowerLayer.Sublayers.Add(new TilemapSubLayer(_screen, 0, 1101, _currentMap.transform.Find("Layer 1").gameObject, _lowerLayer.Width, _lowerLayer.Height, Chipset.name));
            _lowerLayer.Sublayers.Add(new TilemapSubLayer(_screen, 0, 20702, _currentMap.transform.Find("Layer 3").gameObject, _lowerLayer.Width, _lowerLayer.Height, Chipset.name));

            _upperLayer.Sublayers.Add(new TilemapSubLayer(_screen, 1, 1101, _currentMap.transform.Find("Layer 2").gameObject, _upperLayer.Width, _upperLayer.Height, Chipset.name));
            _upperLayer.Sublayers.Add(new TilemapSubLayer(_screen, 1, 20702, _currentMap.transform.Find("Layer 4").gameObject, _upperLayer.Width, _upperLayer.Height, Chipset.name));

            // Every map instance is placed at the same vertical offset, with x and z at 0.
            _currentMap.transform.position = new Vector3(0f, MAP_POSITION_Y_OFFSET, 0f);
        }

        public void UpdateTileColor()
        {
            if (_hasNoTiles || _disposed)
                return;

            _lowerLayer.UpdateTileColor();
            _upperLayer.UpdateTileColor();
        }

        public void Update()
        {
            if (_hasNoTiles || _disposed)
                return;

            // The tint is compared with the values stored at the last recolor, so recoloring runs
            // only when the tint changes. Those values start at their defaults, so the first
            // Update recolors whenever the screen tint is non-default.
            if (_screen.TintColor != _tintColor || _screen.TintSaturation != _tintSaturation)
            {
                UpdateTileColor();

                _tintColor = _screen.TintColor;
                _tintSaturation = _screen.TintSaturation;
            }

            _lowerLayer.Update();
            _upperLayer.Update();
        }

        /// <summary>
        /// Runs only once. Afterwards, Update and UpdateTileColor return early and CurrentPosition
        /// uses its fallback.
        /// </summary>
        public void Dispose()
        {
            if (_hasNoTiles || _disposed)
                return;

            _disposed = true;

            _lowerLayer.Dispose();
            _upperLayer.Dispose();

            UnityEngine.Object.Destroy(_currentMap);
        }


    }

}
