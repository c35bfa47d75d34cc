/*
 * Loads assets from Unity's Resources folders and caches sprites and textures by their full path
 * under the sprites folder. It also maps a tile index to a 16-pixel source rectangle on a tile
 * sheet. LoadSprite and LoadTexture build the path the same way: the sprites folder, then an
 * optional subfolder, then the file name. Both retry the load whenever the cached entry is null
 * and log an error if the asset is still missing. Load goes straight to Resources and does not use
 * either cache.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Assets.Scripts
{
    public static class ResourceUtility
    {
        /// <summary>
        /// Keys are full Resources paths such as the sprites folder plus subfolder plus file name;
        /// LoadComplete stores into this cache under the label subfolder and the asset's own name.
        /// </summary>
        private static Dictionary<string, Texture2D> _cachedTextures = new Dictionary<string, Texture2D>();
        private static Dictionary<string, Sprite> _cachedSprites = new Dictionary<string, Sprite>();

        public static bool IsLoadingAssets;

        private const string SPRITES_FOLDER = "Sprites/";

        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            return Resources.Load<T>(path);
        }

        private static void LoadComplete(string label, Texture2D asset)
        {
            _cachedTextures[SPRITES_FOLDER + label + "/" + asset.name] = asset;
        }

        public static void Update()
        {
        }

        public static Sprite LoadSprite(string pathWithinSpritesFolder, string fileName)
        {
            // A blank or whitespace-only subfolder puts the file directly under the sprites
            // folder.
            pathWithinSpritesFolder = string.IsNullOrWhiteSpace(pathWithinSpritesFolder) ? SPRITES_FOLDER : IOWrapper.CombinePaths(SPRITES_FOLDER, pathWithinSpritesFolder);
            string path = IOWrapper.CombinePaths(pathWithinSpritesFolder, fileName);
            // A null cached value counts as a miss, so a failed load is tried again on every call
            // instead of being remembered.
            if (!_cachedSprites.ContainsKey(path) || _cachedSprites[path] == null)
            {
                _cachedSprites[path] = Resources.Load<Sprite>(path);
            }

            if(_cachedSprites[path] == null)
            {
                Logging.LogError("Failed to load sprite: " + path);
            }

            return _cachedSprites[path];
        }

        public static Texture2D LoadTexture(string pathWithinSpritesFolder, string fileName)
        {
            pathWithinSpritesFolder = string.IsNullOrWhiteSpace(pathWithinSpritesFolder) ? SPRITES_FOLDER : IOWrapper.CombinePaths(SPRITES_FOLDER, pathWithinSpritesFolder);
            string path = IOWrapper.CombinePaths(pathWithinSpritesFolder, fileName);
            if (!_cachedTextures.ContainsKey(path) || _cachedTextures[path] == null)
            {
                _cachedTextures[path] = Resources.Load<Texture2D>(path);
            }

            if (_cachedTextures[path] == null)
            {
                Logging.LogError("Failed to load texture: " + path);
            }

            return _cachedTextures[path];
        }

        public static Texture2D Faceset(string filename)
        {
            return LoadTexture("FaceSet", filename);
        }
		
		public static Rect Tile(string filename, int tile_id)
		{
			// this should do standard 6x8 tiles for now.
			
			int tile_size = 16;
			Rect farRetDick = new Rect(0,0,tile_size,tile_size);
			
			// 6 x 8

			int subID = 0;
			
			// Ids from 1 to 47 map into one block, 48 to 95 and 96 to 143 into two others; zero,
			// negatives and anything from 144 up take the final branch, which yields the rectangle
			// at 288,128 with subID 0.
			if (tile_id > 0 && tile_id < 48)
			{
				subID = tile_id;

				farRetDick.x += 288; // A5 tiles
				farRetDick.y += 128;
			}
			else if (tile_id >= 48 && tile_id < 96)
			{
				subID = tile_id - 48;

				farRetDick.x += 384; // A4 tiles
			}
			else if (tile_id >= 96 && tile_id < 144)
			{
				subID = tile_id - 96;

				farRetDick.x += 384; // A4 tiles
				farRetDick.y += 128;
			}
			else
			{
				farRetDick.x = 288;
				farRetDick.y = 128;
			}

			// Six tiles per row, 16 pixels each: tile_id 50 gives subID 2, so x = 384 + 32 = 416
			// and y = 0 + (2 / 6) * 16 = 0.
			farRetDick.x += (subID % 6) * 16;
			farRetDick.y += (subID / 6) * 16;
			
			return farRetDick;
		}
    }
}
