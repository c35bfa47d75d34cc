using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Maps a tileset id to the sprite-sheet rectangle of the flying circle sprite drawn for it,
    /// with a fallback for ids that have no entry.
    /// </summary>
    public static class TilesetConfig
    {
        /// <summary>
        /// Width and height in pixels of one sprite cell; every rectangle below is a whole number
        /// of cells.
        /// </summary>
        private const int SpriteLength = 16;

        private static readonly TilesetProperties _defaultTilesetProperties;
        private static readonly Dictionary<int, TilesetProperties> _tilesetProperties; 

        static TilesetConfig()
        {
            // All four rectangles lie in the second row of cells (y = 16), in columns 0 to 3; for
            // example, snowRect starts at x = 48.
            var lushRect = new Rect(0, SpriteLength * 1, SpriteLength, SpriteLength);
            var forestRect = new Rect(SpriteLength * 1, SpriteLength * 1, SpriteLength, SpriteLength);
            var mountainRect = new Rect(SpriteLength * 2, SpriteLength * 1, SpriteLength, SpriteLength);
            var snowRect = new Rect(SpriteLength * 3, SpriteLength * 1, SpriteLength, SpriteLength);

            // Any tileset id without its own entry uses the mountain sprite.
            _defaultTilesetProperties = new TilesetProperties(mountainRect);
            _tilesetProperties = new Dictionary<int, TilesetProperties>();
            _tilesetProperties[11] = new TilesetProperties(lushRect);
            _tilesetProperties[30] = new TilesetProperties(forestRect);
            _tilesetProperties[31] = new TilesetProperties(lushRect);
            _tilesetProperties[63] = new TilesetProperties(snowRect);
            _tilesetProperties[64] = new TilesetProperties(snowRect);
            _tilesetProperties[65] = new TilesetProperties(snowRect);
        }

        public static Rect GetFlyingCircleSpriteRect(int tilesetId)
        {
            // Tileset 63 returns the snow rectangle (48, 16, 16, 16), while an unlisted id such as
            // 12 returns the default mountain rectangle (32, 16, 16, 16).
            if (!_tilesetProperties.ContainsKey(tilesetId))
                return _defaultTilesetProperties.FlyingCircleSpriteRect;

            return _tilesetProperties[tilesetId].FlyingCircleSpriteRect;
        } 

        /// <summary>
        /// Wraps each tileset's rectangle in its own type, so that other per-tileset properties
        /// could be added beside it; the private setter keeps it fixed after construction.
        /// </summary>
        private sealed class TilesetProperties
        {
            public Rect FlyingCircleSpriteRect { get; private set; }

            public TilesetProperties(Rect flyingCircleSpriteRect)
            {
                this.FlyingCircleSpriteRect = flyingCircleSpriteRect;
            }
        }
    }
}
