/*
 * Manages one block of map tile meshes: a static mesh plus the frame meshes of two animated tile
 * groups, all drawn with a chipset material shared through a static cache. Each frame, Update
 * shows only the frame whose index matches that group's animation counter. When the map has moved
 * and culling is enabled, it hides the whole block while the block lies outside a fixed view
 * rectangle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Tiles
{
    public class TileBlock
    {
        /// <summary>
        /// Shared by all blocks and keyed by chipset name, so each chipset material is loaded only
        /// once. A failed load caches null as well.
        /// </summary>
        private static Dictionary<string, Material> _materialCache;

        public Material TileMaterial { get; private set; }

        public const int TILE_BLOCK_WIDTH_IN_TILES = 32;

        public const int TILE_BLOCK_HEIGHT_IN_TILES = 32;

        private GameObject _anchorObject;

        private readonly GameObject _staticTiles;

        private readonly GameObject[] _animatedABTiles;

        private readonly GameObject[] _animatedCTiles;

        private bool _offscreen;

        /// <summary>
        /// Assigns the chipset material to every mesh and leaves only frame 0 of each animated
        /// group active.
        /// </summary>
        public TileBlock(GameObject parent, int x, int y, int z, int layer, string chipsetName, GameObject staticTiles, GameObject[] abTiles, GameObject[] cTiles)
        {
            if (_materialCache == null)
            {
                _materialCache = new Dictionary<string, Material>();
            }

            if (_materialCache.ContainsKey(chipsetName))
            {
                TileMaterial = _materialCache[chipsetName];
            }
            else
            {
                TileMaterial = Resources.Load<Material>("Materials\\Chipsets\\" + chipsetName);
                _materialCache[chipsetName] = TileMaterial;
            }

            _anchorObject = parent;

            _staticTiles = staticTiles;
            _staticTiles.GetComponent<MeshRenderer>().material = TileMaterial;

            _animatedABTiles = abTiles;
            for (var i = 0; i < abTiles.Length; i++)
            {
                _animatedABTiles[i] = abTiles[i];
                _animatedABTiles[i].GetComponent<MeshRenderer>().material = TileMaterial;
                if (i > 0)
                    _animatedABTiles[i].SetActive(false);
            }

            _animatedCTiles = cTiles;
            for (var i = 0; i < cTiles.Length; i++)
            {
                _animatedCTiles[i] = cTiles[i];
                _animatedCTiles[i].GetComponent<MeshRenderer>().material = TileMaterial;
                if (i > 0)
                    _animatedCTiles[i].SetActive(false);
            }
        }

        /// <summary>
        /// Hidden blocks skip animation. An animation frame with no matching index leaves every
        /// frame of that group hidden, and null frame entries are skipped.
        /// </summary>
        public void Update(int abAnimFrame, int cAnimFrame, bool positionChanged)
        {

            if (positionChanged)
                if (PlayerSettings.CullMapMeshes)
                    UpdateMeshCulling();

            if (_offscreen)
                return;

            for (var i = 0; i < _animatedABTiles.Length; i++)
                if (_animatedABTiles[i] != null)
                    _animatedABTiles[i].SetActive(abAnimFrame == i);

            for (var i = 0; i < _animatedCTiles.Length; i++)
                if (_animatedCTiles[i] != null)
                    _animatedCTiles[i].SetActive(cAnimFrame == i);

        }

        /// <summary>
        /// The block's position is the static mesh's local position plus the local position of the
        /// anchor's parent, so the anchor must have a parent. The visible range is x from -36.125
        /// to 23.875 and y from -1.875 to 47.125; for example, x = -40 hides the block.
        /// </summary>
        private void UpdateMeshCulling()
        {
            var xPosition = _staticTiles.transform.localPosition.x + _anchorObject.transform.parent.localPosition.x;
            var yPosition = _staticTiles.transform.localPosition.y + _anchorObject.transform.parent.localPosition.y;

            if (yPosition < -1.875f || yPosition > 47.125f || xPosition < -36.125f || xPosition > 23.875)
            {
                // A block that is already hidden returns early, so SetActive is not repeated every
                // time the map moves.
                if (_offscreen)
                    return;

                _offscreen = true;
                _staticTiles.SetActive(false);

                for (var i = 0; i < _animatedABTiles.Length; i++)
                    if (_animatedABTiles[i] != null)
                        _animatedABTiles[i].SetActive(false);

                for (var i = 0; i < _animatedCTiles.Length; i++)
                    if (_animatedCTiles[i] != null)
                        _animatedCTiles[i].SetActive(false);

            }
            else if (_offscreen)
            {
                // Only the static mesh is restored here. The animated frames come back on the next
                // Update, because _offscreen is now false.
                _staticTiles.SetActive(true);

                _offscreen = false;
            }
        }

    }

}
