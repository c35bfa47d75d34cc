/*
 * Scrolls and animates one map layer built from prepared tile-block GameObjects. TilemapLayer runs
 * two counters: AB tiles step through a short offset sequence at one framerate, and C tiles cycle
 * four block frames at another. Each Update advances both counters, then passes the current pair
 * to every TilemapSubLayer in Sublayers, which starts empty. A sublayer finds its TileBlocks by
 * name under a given hierarchy. Each frame it moves that hierarchy from the screen's scroll offset
 * and tells its blocks whether the position changed since the previous frame.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Tiles;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts
{
    public class TilemapLayer
    {
        private int[] _mapData;
        private int[] _passability;

        private int _height;
        private int _layer;

        private int[] _animationSequence;

        /// <summary>
        /// Update calls to wait between AB steps; the counter resets when it reaches this value.
        /// </summary>
        private int _abTileFramerate;
        private int _abFrameCounter;
        /// <summary>
        /// Position within _animationSequence, not the step value itself; Update reads the value
        /// through this index.
        /// </summary>
        private int _abFrameIndex;

        private int _cTileFramerate;
        private int _cFrameCounter;
        /// <summary>
        /// Current C frame, kept between 0 and 3 by Update.
        /// </summary>
        private int _cBlockFrame;

        private GameScreen _screen;

        public int Width { get; set; }

        public int Height { get; set; }

        public List<TilemapSubLayer> Sublayers { get; private set; }

        public bool Visible
        {
            get
            {
                // A layer with no sublayers reports visible.
                if (Sublayers.Count == 0)
                {
                    return true;
                }

                // The setter writes the same value to every sublayer, so the first one is read as
                // the whole layer's state.
                return Sublayers[0].Visible;
            }
            set
            {
                for(var i = 0; i < Sublayers.Count; i++)
                {
                    Sublayers[i].Visible = value;
                }
            }
        }

        /// <summary>
        /// The framerates count Update calls per animation step. With the default 6, each animation
        /// advances once every 6 calls.
        /// </summary>
        public TilemapLayer(GameScreen screen, int layer, int width, int height, int[] mapData, int[] passability, int animationType, int abTileFramerate = 6, int cTileFramerate = 6)
        {
            _screen = screen;
            _layer = layer;
            Width = width;
            Height = height;
            _mapData = mapData;
            _passability = passability;
            _layer = layer;
            // animationType 0 gives the back-and-forth sequence -1,0,1,0; any other value gives
            // the looping -1,0,1.
            _animationSequence = (animationType == 0) ? new[] { -1, 0, 1, 0 } : new[] { -1, 0, 1 };
            _abTileFramerate = abTileFramerate;
            _cTileFramerate = cTileFramerate;
            Sublayers = new List<TilemapSubLayer>();
        }

        public void UpdateTileColor()
        {
            for (var i = 0; i < Sublayers.Count; i++)
            {
                Sublayers[i].UpdateTileColor();
            }
        }

        public void Update()
        {
            // With _cTileFramerate 6, _cBlockFrame becomes 1 on the 6th call and wraps from 3 back
            // to 0 on the 24th.
            _cFrameCounter++;

            if (_cFrameCounter >= _cTileFramerate)
            {
                _cFrameCounter = 0;
                _cBlockFrame++;

                if (_cBlockFrame >= 4)
                {
                    _cBlockFrame = 0;
                }
            }

            // With type 0 and a framerate of 6, the AB value passed down runs -1 for 6 calls, then
            // 0, 1, 0, and repeats every 24 calls.
            _abFrameCounter++;

            if (_abFrameCounter >= _abTileFramerate)
            {
                _abFrameCounter = 0;
                _abFrameIndex++;

                if (_abFrameIndex >= _animationSequence.Length)
                {
                    _abFrameIndex = 0;
                }
            }

            // Each sublayer receives the same step values, so all sublayers of a layer animate in
            // step.
            for (var i = 0; i < Sublayers.Count; i++)
            {
                Sublayers[i].Update(_animationSequence[_abFrameIndex], _cBlockFrame);
            }
        }

        public void Dispose()
        {
            // Destroys each sublayer's GameObject; the Sublayers list itself keeps its entries.
            Sublayers.ForEach(x => x.Dipose());
        }
    }

    public class TilemapSubLayer
    {
        private int _z;

        private GameObject _gameObject;

        private GameScreen _screen;

        private List<TileBlock> _tileBlocks;

        /// <summary>
        /// Null until the first Update, so the first frame never reports a move.
        /// </summary>
        private Vector3? _previousPosition;

        private bool _visible;

        public GameObject GameObject
        {
            get
            {
                return _gameObject;
            }
        }

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                // Deactivating the hierarchy hides all tile blocks under it at once.
                _gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// layerHierarchy must already contain the named tile-block children; a missing one makes
        /// Find return null and the load throws NullReferenceException.
        /// </summary>
        public TilemapSubLayer(GameScreen screen, int layer, int z, GameObject layerHierarchy, int mapWidthInTiles, int mapHeightInTiles, string chipsetName)
        {
            _screen = screen;
            _z = z;
            _tileBlocks = new List<TileBlock>();
            LoadFromLayerHierarchy(layerHierarchy, layer, z, mapWidthInTiles, mapHeightInTiles, chipsetName);
        }

        private void LoadFromLayerHierarchy(GameObject layerHierarchy, int layer, int z, int mapWidthInTiles, int mapHeightInTiles, string chipsetName)
        {
            // Each block covers 32 tiles per side (128/4), rounded up: a 50-tile-wide map gives
            // ceil(50/32) = 2 columns of blocks.
            int blockPixelWidth = Mathf.CeilToInt(mapWidthInTiles / (128f / 4));
            int blockPixelHeight = Mathf.CeilToInt(mapHeightInTiles / (128f / 4));

            _gameObject = layerHierarchy;

            _tileBlocks = new List<TileBlock>();

            for (var x = 0; x < blockPixelWidth; x++)
            {
                for (var y = 0; y < blockPixelHeight; y++)
                {
                    // Children are matched by exact name; for example x 1, y 0, z 2 looks for
                    // "Tile Block (1,0,2)".
                    var tileBlockName = string.Format("Tile Block ({0},{1},{2})", x, y, z);
                    var tileBlockObject = _gameObject.transform.Find(tileBlockName).gameObject;
                    var staticTilesParent = tileBlockObject.transform.Find("Static Tiles").gameObject;

                    var animatedTileFrames1Parent = new GameObject[0];

                    // Blocks without AB tiles get an empty array. When "AB Tiles Frame 1" exists,
                    // "AB Tiles Frame 2" must exist too.
                    if (tileBlockObject.transform.Find("AB Tiles Frame 1") != null)
                    {
                        animatedTileFrames1Parent = new GameObject[2];
                        animatedTileFrames1Parent[0] = tileBlockObject.transform.Find("AB Tiles Frame 1").gameObject;
                        animatedTileFrames1Parent[1] = tileBlockObject.transform.Find("AB Tiles Frame 2").gameObject;
                    }

                    var animatedTileFrames2Parent = new GameObject[0];

                    // The presence of frame 1 decides whether all three C frame objects are looked
                    // up.
                    if (tileBlockObject.transform.Find("C Tiles Frame 1") != null)
                    {
                        animatedTileFrames2Parent = new GameObject[3];
                        animatedTileFrames2Parent[0] = tileBlockObject.transform.Find("C Tiles Frame 1").gameObject;
                        animatedTileFrames2Parent[1] = tileBlockObject.transform.Find("C Tiles Frame 2").gameObject;
                        animatedTileFrames2Parent[2] = tileBlockObject.transform.Find("C Tiles Frame 3").gameObject;
                    }

                    var tileBlock = new TileBlock(tileBlockObject, x, y, z, layer, chipsetName, staticTilesParent, animatedTileFrames1Parent, animatedTileFrames2Parent);
                    _tileBlocks.Add(tileBlock);
                }
            }

            // The tile color is applied through the first block's material. A map with zero width
            // or height yields no blocks, and this index then throws.
            _screen.SetTileColor(_tileBlocks[0].TileMaterial);
        }

        public void UpdateTileColor()
        {
            _screen.SetTileColor(_tileBlocks[0].TileMaterial);
        }

        public void Update(int animationStepAb, int animationStepC)
        {
            // Divides the scroll by 256 (16 × 16); a ScreenX of 512 becomes 2.0.
            float adjustedPosx = _screen.ScreenX / 16f * (1f / 16f);
            float adjustedPosY = _screen.ScreenY / 16f * (1f / 16f);

            //adjust position if the screen doesn't exactly match with level height/width

            adjustedPosY += 0.125f;

            // Y gets its remainder modulo PlayerSettings.PixelSize added only while the vertical
            // scroll is strictly between 0 and MaxScreenY; at either edge it keeps the computed
            // value.
            if (_screen.ScreenY > 0 && _screen.ScreenY < _screen.MaxScreenY)
            {
                adjustedPosY += Mathf.Abs(adjustedPosY) % PlayerSettings.PixelSize;
            }
            
            // X gets the same remainder adjustment on every frame, with no edge exception.
            adjustedPosx += Mathf.Abs(adjustedPosx) % PlayerSettings.PixelSize;
            
            // Only X is negated, so a larger ScreenX moves the layer left while a larger ScreenY
            // moves it up.
            _gameObject.transform.localPosition = new Vector3(-adjustedPosx, adjustedPosY, 1f);

            // Compares with the position set on the previous Update; a nullable comparison against
            // null never counts as moved.
            bool screenMoved = _previousPosition != null && _previousPosition != _gameObject.transform.localPosition;

            _previousPosition = _gameObject.transform.localPosition;

            for(var i = 0; i < _tileBlocks.Count; i++)
            {
                _tileBlocks[i].Update(animationStepAb, animationStepC, screenMoved);
            }
        }

        public void Dipose()
        {
            // Destroying the root also destroys every tile block under it.
            Object.Destroy(_gameObject);
        }
    }
}
