/*
 * Shows a looping enemy animation built from a horizontal strip of cells cut from a battle
 * texture, with an optional light-layer strip stepped in lockstep with it. Every cell becomes its
 * own sprite object up front, and frames advance by rotating those objects through a queue so at
 * most one cell per layer is shown. Colour, hue shift and saturation are pushed to the active cell
 * when they change and again on every frame switch. Update must be called each frame; after
 * Dispose, Update, NextFrame and SetColor do nothing.
 */
namespace Assets.Scripts.Graphics {
    using System.Collections.Generic;
    using UnityEngine;

    public class EnemyAnimation : IAnimation, IColorable {
        private Color _color;

        private int _tintHueDegrees;
        private readonly float _frameDuration;
        private float _timeUntilNextFrame;
        private GameObject _activeCell;
        private List<GameObject> _cachedCells;
        private GameObject _activeLightCell;
        private List<GameObject> _cachedLightCells;

        private bool _visible;

        private Texture2D _animationTexture;
        private Texture2D _lightAnimationTexture;

        private bool _disposed;

        public int Frame {
            get { return 0; }
        }
        public bool IsDone {
            get { return false; }
        }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public Color Color {
            get { return _color; }
            set {
                _color = value;
                SetColor();
            }
        }
        public float Saturation { get; set;  }
        public int TintHueDegrees {
            get { return _tintHueDegrees; }
            set {
                _tintHueDegrees = value;
                SetColor();
            }
        }
        public int MillisecondsBetweenCells { get; private set; }
        public bool Visible {
            get { return _visible; }
            set {
                _visible = value;
                if (_activeCell != null) {
                    _activeCell.SetActive(value);
                }
                if (_activeLightCell != null) {
                    _activeLightCell.SetActive(value);    
                }
                
            }
        }
        public int X { get; private set; }
        public int Y { get; private set; }
        public int Z { get; private set; }

        /// <summary>
        /// Start-up is ordered: textures load, cell sprites are built from them, one frame is made
        /// active, and only then is Color assigned so SetColor has an active cell to paint.
        /// </summary>
        public EnemyAnimation(int x, int y, int z, string textureName, int firstCellX, int firstCellY, int cellWidth, int cellHeight, int numberOfCells, int millisecondsBetweenCells) {
            X = x;
            Y = y;
            Z = z;
            Saturation = 1f;
            MillisecondsBetweenCells = millisecondsBetweenCells;
            _frameDuration = millisecondsBetweenCells / 1000f;
            _cachedCells = new List<GameObject>();
            _cachedLightCells = new List<GameObject>();
            if (!string.IsNullOrEmpty(textureName)) {
                _animationTexture = ResourceUtility.LoadTexture("Battle", textureName);
                // Textures on the no-tint list sort at 28899 and get no light layer; other
                // textures may get a light-layer texture whose name comes from NoTintTextures.
                if (NoTintTextures.IsNoTintAnimation(_animationTexture.name)) {
                    Z = 28899;
                } else if (NoTintTextures.AnimationHasLightLayer(_animationTexture.name)) {
                    _lightAnimationTexture = ResourceUtility.LoadTexture("Battle", NoTintTextures.GetLightLayerTextureName(_animationTexture.name));
                }
            }

            var gameScreen = GameScreen.Instance;

            // With no texture no cells are made, and the frame methods return early on the empty
            // list.
            for (var i = 0; _animationTexture != null && i < numberOfCells; i++) {
                // Rects are measured from the texture's bottom edge, so the top-based position is
                // flipped: a 256-high texture with firstCellY 0 and cellHeight 64 gives rect y
                // 192; cell i sits i*cellWidth right of firstCellX.
                var cellDefinition = new Rect(firstCellX + (i * cellWidth), _animationTexture.height - firstCellY - cellHeight, cellWidth, cellHeight);
                var sprite = SpriteUtility.CreateSprite(x, y, _animationTexture, cellDefinition, 8252, "Enemy Animation Cell");
                sprite.GetComponent<SpriteRenderer>().material = gameScreen.AlphaBlendMaterial;
                sprite.GetComponent<SpriteRenderer>().sortingOrder = Z;
                // Cells start hidden; NextFrame shows only the active one.
                sprite.SetActive(false);
                _cachedCells.Add(sprite);

                if (_lightAnimationTexture != null) {
                    sprite = SpriteUtility.CreateSprite(x, y, _lightAnimationTexture, cellDefinition, 8252, "Enemy Animation Cell - Light Layer");
                    sprite.GetComponent<SpriteRenderer>().material = gameScreen.AlphaBlendMaterial;
                    // Light cells sort at 28899 whatever Z is.
                    sprite.GetComponent<SpriteRenderer>().sortingOrder = 28899;
                    sprite.SetActive(false);
                    _cachedLightCells.Add(sprite);
                }
            }

            // The integer Random.Range excludes its upper bound, so framesToSkip is 0 to
            // numberOfCells-1 and the loop runs one to numberOfCells times; the first call only
            // activates the first cell, giving each enemy a random starting frame.
            var framesToSkip = Random.Range(0, numberOfCells);
            for (var i = 0; i <= framesToSkip; i++) {
                NextFrame();
            }
            // The first frame switch comes after a random half to full frame duration, so enemies
            // sharing a sheet do not change frames together.
            _timeUntilNextFrame = Random.Range(_frameDuration / 2f, _frameDuration);
            Color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }

        /// <summary>
        /// Treats _cachedCells as a queue: the front cell becomes active and the previous active
        /// cell goes to the back, so cells cycle in strip order; the light list rotates the same
        /// way, keeping both layers on the same cell.
        /// </summary>
        private void NextFrame() {
            if (_disposed) { return; }
            if (_cachedCells.Count == 0) { return; }

            var newActiveCell = _cachedCells[0];
            if (_activeCell != null) {
                _cachedCells.Add(_activeCell);
                _activeCell.SetActive(false);
            }
            _cachedCells.RemoveAt(0);
            _activeCell = newActiveCell;
            _activeCell.SetActive(_visible);

            if (_lightAnimationTexture != null) {
                var newActiveLightCell = _cachedLightCells[0];
                if (_activeLightCell != null) {
                    _cachedLightCells.Add(_activeLightCell);
                    _activeLightCell.SetActive(false);
                }
                _cachedLightCells.RemoveAt(0);
                _activeLightCell = newActiveLightCell;
                _activeLightCell.SetActive(_visible);
            }

            // The newly active cell has not been painted yet, so the colour settings are reapplied
            // to it here.
            SetColor();
        }

        public void Update() {
            if (_disposed) { return; }
            _timeUntilNextFrame -= GameTime.DeltaTime;
            // Adding the duration instead of resetting keeps leftover time, but at most one frame
            // advances per call even after a long gap.
            if (_timeUntilNextFrame <= 0) {
                _timeUntilNextFrame += _frameDuration;
                NextFrame();
            }
        }

        /// <summary>
        /// Paints only the active cell; other cells get their colour when NextFrame activates them.
        /// The hue shift goes to _HSVAAdjust as a fraction of a turn (90 degrees gives 0.25), and
        /// the effective saturation is Saturation times the screen's TintSaturation.
        /// </summary>
        private void SetColor() {
            if (_disposed) { return; }
            if (_activeCell == null) { return; }


            var spriteRenderer = _activeCell.GetComponent<SpriteRenderer>();
            var propertyBlock = new MaterialPropertyBlock();
            // Reading the existing block first keeps any other properties already set on that
            // renderer.
            spriteRenderer.GetPropertyBlock(propertyBlock);
            propertyBlock.SetVector("_HSVAAdjust", new Vector4(TintHueDegrees / 360f, 0f, 0f, 0f));
            spriteRenderer.SetPropertyBlock(propertyBlock);

            var saturation = Saturation * GameScreen.Instance.TintSaturation;
            spriteRenderer.SetSpriteColor(Color.r, Color.g, Color.b, Color.a, saturation);

            if (_lightAnimationTexture != null) {
                _activeLightCell.SetSpriteColor(Color.r, Color.g, Color.b, Color.a, saturation);
            }
        }

        public void Dispose() {
            if (_disposed) { return; }
            // Setting the flag first makes a repeated Dispose and any later Update, NextFrame or
            // SetColor return at once.
            _disposed = true;

            if (_lightAnimationTexture != null) {
                Object.Destroy(_activeLightCell);
                _cachedLightCells.ForEach(x => Object.Destroy(x));
                _cachedLightCells.Clear();
            }
            Object.Destroy(_activeCell);
            _cachedCells.ForEach(x => Object.Destroy(x));
        }
    }
}
