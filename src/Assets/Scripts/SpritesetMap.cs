namespace Assets.Scripts
{
    using System.Collections.Generic;
    using Assets.Scripts.Graphics;
    using UnityEngine;
    using Tilemap = Tiles.Tilemap;

    /// <summary>
    ///     Facilitates the display of a RPG Maker VX Ace-style tileset. A spriteset map is
    ///     effectively the same as a map.
    /// </summary>
    public class SpritesetMap
    {
        #region Factors

        /// <summary>
        ///     The panorama appearing behind the map. May be null if there is no panorama
        ///     showing.
        /// </summary>
        public Panorama MapBackground { get; private set; }

        /// <summary>
        ///     List of all flying circles in the map.
        /// </summary>
        public List<FlyingCircle> FlyingCircles { get; private set; }
        #endregion

        private Tilemap _tilemap;
        private List<GameSprite> _sprites;

        private GameScreen _screen;

        private GameMap _gameMap;

        private bool _visible;

        public MapLightingLayers MapLightingLayers { get; private set; }

        /// <summary>
        ///     Gets the <see cref="Tilemap"/> object.
        /// </summary>
        public Tilemap Tilemap
        {
            get
            {
                return _tilemap;
            }
        }

        /// <summary>
        ///     Gets or sets whether this map should remain visible or not.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                // The early return avoids reapplying the screen tint and walking every child when
                // nothing changed.
                if (_visible == value)
                {
                    return;
                }

                _visible = value;
                _tilemap.Visible = value;
                // Tint is reapplied only on show, because colors may have gone stale while hidden.
                if (_visible)
                {
                    // Ensure the current tint is properly applied
                    _screen.ReapplyMapScreenTint();
                    _tilemap.UpdateTileColor();
                }
                if (MapBackground != null)
                {
                    MapBackground.Visible = value;
                }
                for (int i = 0; i < FlyingCircles.Count; ++i)
                {
                    FlyingCircles[i].Visible = value;
                }

                for (int i = 0; i < _sprites.Count; i++)
                {
                    // Sprites are hidden through AlwaysHidden, so each character's own Visible
                    // state is kept for when the map shows again.
                    _sprites[i].AlwaysHidden = !value;
                }

                MapLightingLayers.Visible = value;
            }
        }

        #region Constructors

        /// <summary>
        ///     Creates a new instance of the <see cref="SpritesetMap"/> class that
        ///     displays the tilesheets for a map.
        /// </summary>
        /// <param name="screen">The map screen.</param>
        /// <param name="gameMap">The <see cref="GameMap"/> object containing Map data.</param>
        public SpritesetMap(GameScreen screen, GameMap gameMap)
        {
            _gameMap = gameMap;
            _screen = screen;
            _visible = true;
            _sprites = new List<GameSprite>();
            _tilemap = new Tilemap(_gameMap.Map, _screen);
            MapLightingLayers = new MapLightingLayers(_gameMap.Map.Id, MainData.SaveData.ShadowLayerName,  MainData.SaveData.LightLayerName);

            if (!string.IsNullOrEmpty(_gameMap.Map.BackgroundTextureName))
            {
                SetBackground(_gameMap.Map.BackgroundTextureName, _gameMap.Map.BackgroundHorizontalScrollSpeed);
            }

            // Create sprites for all events
            foreach (GameEvent gameEvent in _gameMap.Events)
            {
                // The GameSprite constructor links itself to the event. UpdateSprite then
                // refreshes the event's sprite data, and the second Update applies it.
                GameSprite sprite = new GameSprite(gameEvent, _gameMap.ChipsetName, _screen);
                _sprites.Add(sprite);
                gameEvent.UpdateSprite();
                sprite.Update();
            }

            // Create sprite for player
            GameSprite playerSprite = new GameSprite(MainData.GamePlayer, _gameMap.ChipsetName, _screen);
            // The constructor above set MainData.GamePlayer.Sprite to playerSprite, so this
            // updates the same object.
            MainData.GamePlayer.UpdateSprite();
            MainData.GamePlayer.Sprite.Update();
            // The player is added last, so it is updated after all events each frame.
            _sprites.Add(playerSprite);

            // Find all flying circles and cache for later use
            FlyingCircles = new List<FlyingCircle>();
            for (int x = 0; x < _gameMap.Width; x++)
            {
                for (int y = 0; y < _gameMap.Height; y++)
                {
                    // The whole grid is scanned once here. Every cell with terrain tag 7 gets its
                    // own FlyingCircle.
                    if (_gameMap.GetTerrainTag(x, y) == 7)
                    {
                        FlyingCircles.Add(new FlyingCircle(screen, x, y));
                    }
                }
            }

            Update();
        }

        /// <summary>
        ///     Sets the panorama shown behind the map.
        /// </summary>
        /// <param name="name">The name of the panorama texture.</param>
        /// <param name="scrollSpeed">The speed at which to scroll the background.</param>
        public void SetBackground(string name, int scrollSpeed)
        {
            Texture2D panoramaTexture = ResourceUtility.LoadTexture("Panorama", name);
            // Textures taller than 240 px repeat only vertically, except the one named here.
            bool onlyRepeatVertically = panoramaTexture.height > 240 && name != "Clouds(sunset)Tall";
            if (MapBackground != null)
            {
                MapBackground.Dispose();
            }
            // The save keeps the raw signed speed. Panorama gets the converted absolute value.
            MainData.SaveData.MapBackgroundName = name;
            MainData.SaveData.MapBackgroundScrollSpeed = scrollSpeed;
            scrollSpeed = Panorama.CalculateBackgroundScrollSpeed(Mathf.Abs(scrollSpeed));
            MapBackground = new Panorama(
                _screen, // screen
                panoramaTexture, // texture
                scrollSpeed, // groundScrollSpeed
                _gameMap.Map.BackgroundHorizontalScrollSpeed != 0, // shouldScrollHorizontally
                0, // cloudScrollSpeed
                null, // tintColor
                true, // isMapBackground
                onlyRepeatVertically); // onlyRepeatVertically
            _gameMap.PanoramaChanged(name);
        }
        #endregion

        /// <summary>
        ///     Handle movement this frame before sprite updates.
        /// </summary>
        public void Update()
        {
            // Tilemap and layers update first, and sprites update last.
            _tilemap.Update();
            MapLightingLayers.Update(_screen);
            if (MapBackground != null)
            {
                MapBackground.Update(_gameMap, _screen);
            }
            for (int i = 0; i < FlyingCircles.Count; ++i)
            {
                FlyingCircles[i].Update();
            }
            for (int i = 0; i < _sprites.Count; i++)
            {
                _sprites[i].Update();
            }
        }

        public void Dispose()
        {
            _tilemap.Dispose();
            _gameMap.ClearPanoramas();
            if (MapBackground != null)
            {
                MapBackground.Dispose();
            }
            for (int i = 0; i <_sprites.Count; i++)
            {
                _sprites[i].Dispose();
            }

            // The player outlives the map, so its reference to the disposed sprite is cleared.
            MainData.GamePlayer.Sprite = null;
            for (int i = 0; i < FlyingCircles.Count; ++i)
            {
                FlyingCircles[i].Dispose();
            }

            MapLightingLayers.Dispose();
        }
    }
}
