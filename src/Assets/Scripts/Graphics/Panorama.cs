/*
 * Draws background images that scroll sideways behind the map, in one of two layouts: a single
 * sprite that crosses the screen, pauses, then restarts just left of the screen, or a row of
 * copies of one texture that move together and wrap to stay gapless. Screen bounds and sprite
 * sizes are kept in pixels and divided by 16 whenever they meet transform positions. Each Panorama
 * owns its sprite objects under its own parent object, which hangs under one static root shared by
 * every panorama. Update advances the layout by GameTime.DeltaTime, and GetSaveData together with
 * the PanoramaSaveInfo constructor round-trips the state.
 */
namespace Assets.Scripts.Graphics {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Data.Save;
    using UnityEngine;
    using Vector2 = UnityEngine.Vector2;
    using Vector3 = UnityEngine.Vector3;

    public class Panorama {
        /// <summary>
        /// Wraps one sprite object with its logical position and base colour, and writes the tinted
        /// colour through a property block only when the blended result changes.
        /// </summary>
        private sealed class PanoramaSprite {
            private GameObject _gameObject;
            private SpriteRenderer _spriteRenderer;
            private MaterialPropertyBlock _spriteMaterialPropertyBlock;
            /// <summary>
            /// Null until a colour is first written; together with _previousTintSaturation it lets
            /// UpdateColor skip identical writes.
            /// </summary>
            private Color? _previousColor;
            private float _previousTintSaturation;
            private bool _affectedByTint;
            private readonly int _startingScreenX;
            private readonly bool _scrollWithMap;

            public bool Visible {
                get { return _gameObject.activeSelf; }
                set { _gameObject.SetActive(value); }
            }
            public bool AffectedByTint {
                get { return _affectedByTint; }
                set { _affectedByTint = value; }
            }
            public Color Color { get; set; }
            /// <summary>
            /// ActualX is the scroll position carried from frame to frame, while PixelSnappedX is
            /// what reaches the transform and may include a shake offset, so shaking never
            /// accumulates into the scroll.
            /// </summary>
            public float ActualX { get; set; }
            public float PixelSnappedX { get; set; }
            public float Y { get; set; }
            public int Width { get; private set; }
            public int Height { get; private set; }

            public PanoramaSprite(GameScreen screen, GameObject sprite, bool affectedByTint, Color color, bool scrollWithMap) {
                _gameObject = sprite;

                ActualX = sprite.transform.position.x;
                PixelSnappedX = sprite.transform.position.x;
                Y = sprite.transform.position.y;

                _spriteRenderer = _gameObject.GetComponent<SpriteRenderer>();
                _spriteRenderer.material = screen.AlphaBlendMaterial;
                _spriteMaterialPropertyBlock = new MaterialPropertyBlock();

                // Pixel size of the sprite rectangle; Panorama divides Width by 16 to space
                // seamless copies and to park the single sprite just left of the screen.
                Width = (int)_spriteRenderer.sprite.rect.width;
                Height = (int)_spriteRenderer.sprite.rect.height;

                AffectedByTint = affectedByTint;
                Color = color;

                _scrollWithMap = scrollWithMap;
                if (_scrollWithMap) {
                    _startingScreenX = screen.ScreenX;
                }

                // Forced because no previous colour exists yet to compare against.
                UpdateColor(screen, true);
            }

            public void UpdatePosition() {
                _gameObject.transform.position = new Vector3(PixelSnappedX, Y);
            }

            public void Update(GameScreen screen) {
                UpdateColor(screen);
            }

            /// <summary>
            /// Blends the base colour with the screen tint per channel as an overlay: a tint of 0.5
            /// leaves a channel unchanged, lower values darken toward 0 and higher values lighten
            /// toward 1. For a channel of 0.5, tint 0.75 gives 1 - 0.5 * 0.5 = 0.75 and tint 0.25
            /// gives 0.5 * 0.5 = 0.25.
            /// </summary>
            private void UpdateColor(GameScreen screen, bool forceUpdateColor = false) {
                var color = Color;
                if (AffectedByTint) {
                    color = new Color(
                        (screen.TintColor.r > 0.5f) ? color.r + (1f - color.r) - ((1f - color.r) * ((1f - screen.TintColor.r) * 2f)) : color.r * (screen.TintColor.r * 2f),
                        (screen.TintColor.g > 0.5f) ? color.g + (1f - color.g) - ((1f - color.g) * ((1f - screen.TintColor.g) * 2f)) : color.g * (screen.TintColor.g * 2f),
                        (screen.TintColor.b > 0.5f) ? color.b + (1f - color.b) - ((1f - color.b) * ((1f - screen.TintColor.b) * 2f)) : color.b * (screen.TintColor.b * 2f),
                        color.a);
                }
                // Sprites that ignore the tint always use full saturation.
                var tintSaturation = AffectedByTint ? screen.TintSaturation : 1f;

                // The cache check runs only after the blend, so a change in the screen tint alone
                // still triggers a write.
                if (!forceUpdateColor && _previousColor != null) {
                    if (_previousColor == color && _previousTintSaturation == tintSaturation) {
                        return;
                    }
                }

                _previousColor = color;
                _previousTintSaturation = tintSaturation;
                _spriteRenderer.SetSpriteColor(_spriteMaterialPropertyBlock, color.r, color.g, color.b, Color.a, tintSaturation);
            }

            public void Dispose() {
                UnityEngine.Object.Destroy(_gameObject);
            }
        }

        /// <summary>
        /// Created on first use by Initialize and kept across instances, so every panorama's parent
        /// ends up under one root.
        /// </summary>
        private static GameObject _allPanoramasParent;

        private GameObject _parentObject;
        private bool _visible;
        private Color _color;
        /// <summary>
        /// Per unit of GameTime.DeltaTime; Update divides the product by 16 to get transform units.
        /// </summary>
        private readonly float _scrollSpeed;
        private float _repeatDelay;
        /// <summary>
        /// Counts down before scrolling starts and is reloaded from _repeatDelay each time the
        /// single sprite wraps, so it serves as both the start and the repeat delay.
        /// </summary>
        private float _startDelayRemaining;
        private PanoramaSprite _singleRepeatedSprite;
        /// <summary>
        /// Left and right screen bounds in pixels; a sprite whose left edge reaches
        /// _maxScreenStartX / 16 is wrapped.
        /// </summary>
        private int _maxScreenStartX;
        private int _minScreenStartX;
        /// <summary>
        /// Copies of one texture; Update lays them out left to right in list order.
        /// </summary>
        private List<PanoramaSprite> _seamlessSprites;
        private readonly bool _scrollWithMap;
        private readonly bool _alignWithMapTiles;
        private bool _affectedByTint;

        public bool Visible {
            get { return _visible; }
            set {
                _visible = value;
                if (_singleRepeatedSprite != null) {
                    _singleRepeatedSprite.Visible = value;
                }
                for (var i = 0; i < _seamlessSprites.Count; i++) {
                    _seamlessSprites[i].Visible = value;
                }
            }
        }
        public float Alpha {
            get { return _color.a; }
        }
        /// <summary>
        /// Set on the frame the single sprite wraps and stays true through the repeat delay,
        /// because Update returns before clearing it while the delay runs.
        /// </summary>
        public bool WaitingToRepeat { get; private set; }
        public bool AffectedByTint {
            get { return _affectedByTint; }
            set {
                _affectedByTint = value;
                if (_singleRepeatedSprite != null) {
                    _singleRepeatedSprite.AffectedByTint = value;
                }
                for (var i = 0; i < _seamlessSprites.Count; i++) {
                    _seamlessSprites[i].AffectedByTint = value;
                }
            }
        }
        public int Z { get; private set; }
        public string TextureName { get; private set; }

        /// <summary>
        /// Builds the single-sprite layout, which scrolls once across the screen and repeats after
        /// repeatDelay.
        /// </summary>
        public Panorama(GameScreen screen, Texture2D texture, float scrollSpeed, float startDelay, float repeatDelay, bool startOffScreen, int z = 0,
            Color? color = null, int y = 0, bool affectedByTint = true, bool scrollWithMap = false) {
            Initialize();

            if (color != null) {
                _color = color.Value;
            }

            _scrollWithMap = scrollWithMap;

            _scrollSpeed = scrollSpeed;
            _minScreenStartX = GameScreen.MinPossibleScreenX;
            // The right bound lies 320 pixels past GameScreen.MaxScreenStartingX.
            _maxScreenStartX = 320 + GameScreen.MaxScreenStartingX;
            var x = _minScreenStartX;
            // Shifting by the texture width puts the sprite's right edge on the left bound, so it
            // slides in rather than appearing at once.
            if (startOffScreen) {
                x -= texture.width;
            }
            var gameObject = CreateSprite(screen, x, y, z, color, affectedByTint, texture);
            gameObject.name = "Panorama - Single Repeated";
            gameObject.transform.SetParent(_parentObject.transform);
            _singleRepeatedSprite = new PanoramaSprite(screen, gameObject, affectedByTint, _color, _scrollWithMap);

            TextureName = texture.name;
            Z = z;
            _startDelayRemaining = startDelay;
            _repeatDelay = repeatDelay;
            // Must exist before AffectedByTint and Visible are set below, since both setters loop
            // over this list.
            _seamlessSprites = new List<PanoramaSprite>();
            AffectedByTint = affectedByTint;
            Visible = true;
        }

        /// <summary>
        /// Builds the seamless layout: enough copies side by side that the row stays unbroken while
        /// they scroll and wrap.
        /// </summary>
        public Panorama(GameScreen screen, Texture2D texture, float scrollSpeed, bool seamless, int z = 0, Color? color = null, bool affectedByTint = true,
            bool alignWithMapTiles = false) {
            Initialize();

            if (color != null) {
                _color = color.Value;
            }

            _scrollSpeed = scrollSpeed;
            _minScreenStartX = GameScreen.MinPossibleScreenX;
            _maxScreenStartX = 320 + GameScreen.MaxScreenStartingX;

            TextureName = texture.name;
            Z = z;
            // Covers twice the widest possible screen; with MaxPossibleWidth 1280 and a 300-pixel
            // texture, ceil(2560 / 300) = 9 copies.
            var numberOfCopies = (int)Mathf.Ceil((GameScreen.MaxPossibleWidth * 2) / (float)texture.width);
            // A still panorama never wraps, so one copy suffices.
            if (scrollSpeed == 0) {
                numberOfCopies = 1;
            }
            // Copies are placed right to left from the right bound, so index 0 is rightmost here;
            // the first Update rebuilds the row rightward from index 0.
            var x = _maxScreenStartX - texture.width;
            _seamlessSprites = new List<PanoramaSprite>();
            for (var i = 0; i < numberOfCopies; i++) {
                var gameObject = CreateSprite(screen, x, 0, z, color, affectedByTint, texture);
                gameObject.name = "Panorama - Seamless";
                gameObject.transform.SetParent(_parentObject.transform);
                _seamlessSprites.Add(new PanoramaSprite(screen, gameObject, affectedByTint, _color, _scrollWithMap));
                x -= texture.width;
            }

            _alignWithMapTiles = alignWithMapTiles;

            AffectedByTint = affectedByTint;
            Visible = true;
        }

        /// <summary>
        /// Restores a saved panorama, reloading the texture by name for each sprite and moving each
        /// sprite to its saved position after creation.
        /// </summary>
        public Panorama(GameScreen screen, PanoramaSaveInfo saveData) {
            Initialize();

            _minScreenStartX = GameScreen.MinPossibleScreenX;
            _maxScreenStartX = 320 + GameScreen.MaxScreenStartingX;
            _affectedByTint = saveData.AffectedByScreenTint;
            _repeatDelay = saveData.RepeatDelay;
            _scrollSpeed = saveData.ScrollSpeed;
            _startDelayRemaining = saveData.StartDelayRemaining;
            _alignWithMapTiles = saveData.AlignWithMapTiles;
            TextureName = saveData.TextureName;
            Z = saveData.Z;

            // Only panoramas saved in the single-sprite layout recreate that sprite; the seamless
            // list may be empty.
            if (saveData.HasSingleRepeatedSpritePosition) {
                var gameObject = CreateSprite(screen, 0, 0, saveData.Z, saveData.Color, saveData.AffectedByScreenTint,
                    ResourceUtility.LoadTexture("Panorama", saveData.TextureName));
                gameObject.transform.position = saveData.SingleRepeatedSpritePosition;
                gameObject.name = "Panorama - Single Repeated";
                gameObject.transform.SetParent(_parentObject.transform);
                _singleRepeatedSprite = new PanoramaSprite(screen, gameObject, saveData.AffectedByScreenTint, saveData.Color, saveData.ScrollWithMap);
            }

            _seamlessSprites = new List<PanoramaSprite>();
            for (var i = 0; i < saveData.SeamlessSpritePositions.Length; i++) {
                var gameObject = CreateSprite(screen, 0, 0, saveData.Z, saveData.Color, saveData.AffectedByScreenTint,
                    ResourceUtility.LoadTexture("Panorama", saveData.TextureName));
                gameObject.transform.position = new Vector3(saveData.SeamlessSpritePositions[i].x, saveData.SeamlessSpritePositions[i].y,
                    saveData.SeamlessSpritePositions[i].z);
                gameObject.name = "Panorama - Seamless";
                gameObject.transform.SetParent(_parentObject.transform);
                _seamlessSprites.Add(new PanoramaSprite(screen, gameObject, saveData.AffectedByScreenTint, saveData.Color, saveData.ScrollWithMap));
            }

            Visible = saveData.Visible;
            _color = saveData.Color;
        }

        /// <summary>
        /// Runs first in every constructor; the colour defaults to mid-grey at full alpha and is
        /// replaced when the caller supplies one.
        /// </summary>
        private void Initialize() {
            _color = new Color(0.5f, 0.5f, 0.5f, 1f);

            if (_allPanoramasParent == null) {
                _allPanoramasParent = new GameObject {
                    name = "Panoramas"
                };
            }

            _parentObject = new GameObject {
                name = TextureName
            };
            _parentObject.transform.SetParent(_allPanoramasParent.transform);
        }

        /// <summary>
        /// Turns a map scroll level into a background speed: levels 1 to 8 double from 4 up to 512
        /// and level 0 stops scrolling.
        /// </summary>
        public static int CalculateBackgroundScrollSpeed(int mapScrollSpeedLevel) {
            switch (mapScrollSpeedLevel) {
                case 0:
                    return 0;
                case 1:
                    return 4;
                case 2:
                    return 8;
                case 3:
                    return 16;
                case 4:
                    return 32;
                case 5:
                    return 64;
                case 6:
                    return 128;
                case 7:
                    return 256;
                case 8:
                    return 512;
                // Any other level is returned unchanged, so 20 gives 20 and -1 gives -1.
                default:
                    return mapScrollSpeedLevel;
            }
        }

        /// <summary>
        /// Sets the alpha-blend material and, when a colour is given, applies it to the renderer;
        /// PanoramaSprite's constructor then writes the tinted colour again.
        /// </summary>
        private GameObject CreateSprite(GameScreen screen, int x, int y, int z, Color? color, bool affectedByTint, Texture2D texture) {
            var gameObject = SpriteUtility.CreateSprite(x, y, z, texture);
            gameObject.GetComponent<SpriteRenderer>().material = screen.AlphaBlendMaterial;
            if (color != null) {
                gameObject.GetComponent<SpriteRenderer>().color = color.Value;
                if (affectedByTint) {
                    gameObject.SetSpriteColor(color.Value.r, color.Value.g, color.Value.b, color.Value.a);
                }
            }
            return gameObject;
        }

        /// <summary>
        /// Only stores the colour; each sprite blends and writes it on its next Update.
        /// </summary>
        public void SetColor(Color color) {
            _color = color;
            if (_singleRepeatedSprite != null) {
                _singleRepeatedSprite.Color = color;
            }
            for (var i = 0; i < _seamlessSprites.Count; i++) {
                _seamlessSprites[i].Color = color;
            }
        }

        /// <summary>
        /// Captures settings and the displayed positions so the PanoramaSaveInfo constructor can
        /// rebuild the same layout.
        /// </summary>
        public PanoramaSaveInfo GetSaveData() {
            var output = new PanoramaSaveInfo {
                Visible = Visible,
                Color = _color,
                AffectedByScreenTint = _affectedByTint,
                RepeatDelay = _repeatDelay,
                ScrollSpeed = _scrollSpeed,
                StartDelayRemaining = _startDelayRemaining,
                ScrollWithMap = _scrollWithMap,
                AlignWithMapTiles = _alignWithMapTiles,
                Z = Z,
                TextureName = TextureName
            };
            if (_singleRepeatedSprite != null) {
                output.HasSingleRepeatedSpritePosition = true;
                output.SingleRepeatedSpritePosition = new Vector2(_singleRepeatedSprite.PixelSnappedX, _singleRepeatedSprite.Y);
            }
            output.SeamlessSpritePositions = new Vector3[_seamlessSprites.Count];
            for (var i = 0; i < _seamlessSprites.Count; i++) {
                output.SeamlessSpritePositions[i] = new Vector2(_seamlessSprites[i].PixelSnappedX, _seamlessSprites[i].Y);
            }
            return output;
        }

        /// <summary>
        /// Alignment mode pins one sprite to the tilemap; otherwise the start or repeat delay runs
        /// down before any movement. Colours refresh only on frames that actually scroll.
        /// </summary>
        public void Update(GameMap gameMap, GameScreen screen) {
            if (_alignWithMapTiles) {
                // Falls back to the origin when the map has no spriteset yet.
                var position = SceneMap.Instance.Spriteset == null ? Vector2.zero : SceneMap.Instance.Spriteset.Tilemap.CurrentPosition;

                // Only one sprite follows the map, so this mode expects either the single sprite
                // or at least one seamless copy.
                var sprite = _singleRepeatedSprite == null ? _seamlessSprites[0] : _singleRepeatedSprite;
                sprite.ActualX = position.x;
                sprite.PixelSnappedX = position.x;
                // A sprite 480 pixels tall is raised (736 - 480) / 16 = 16 units above the tilemap
                // position.
                sprite.Y = position.y + (736 - sprite.Height) / 16f;
                sprite.UpdatePosition();
                return;
            }

            if (_startDelayRemaining > 0) {
                _startDelayRemaining -= GameTime.DeltaTime;
                return;
            }

            WaitingToRepeat = false;
            // For example, a speed of 64 with a DeltaTime of 0.5 moves 64 * 0.5 / 16 = 2 units
            // this frame.
            var distanceToMove = (_scrollSpeed * GameTime.DeltaTime) / 16f;
            if (_singleRepeatedSprite != null) {
                var actualX = _singleRepeatedSprite.ActualX + distanceToMove;
                // Once the left edge passes the right bound, the sprite is parked one width left
                // of the left bound and the repeat delay starts; movement resumes only after it
                // runs out.
                if (actualX >= _maxScreenStartX / 16f) {
                    _startDelayRemaining = _repeatDelay;
                    WaitingToRepeat = true;
                    actualX = (_minScreenStartX - _singleRepeatedSprite.Width) / 16f;
                }
                var pixelSnappedX = actualX;
                _singleRepeatedSprite.ActualX = actualX;
                _singleRepeatedSprite.PixelSnappedX = pixelSnappedX;
                _singleRepeatedSprite.UpdatePosition();

                _singleRepeatedSprite.Update(screen);
            } else if (_seamlessSprites.Count > 0) {
                // The first copy sets the row's position; every other copy is rebuilt from it each
                // frame, so spacing errors never build up.
                var byTheBook = _seamlessSprites[0];
                var distanceToIncrement = byTheBook.Width / 16f;
                var actualXToSet = byTheBook.ActualX + distanceToMove;
                var pixelSnappedXToSet = actualXToSet;
                // The shake offset reaches only the displayed X; ActualX stays unshaken, so the
                // next frame starts from the true scroll position.
                pixelSnappedXToSet -= screen.ShakeOffset.x / 256f;
                for (var i = 0; i < _seamlessSprites.Count; i++) {
                    _seamlessSprites[i].ActualX = actualXToSet;
                    _seamlessSprites[i].PixelSnappedX = pixelSnappedXToSet;
                    _seamlessSprites[i].UpdatePosition();

                    _seamlessSprites[i].Update(screen);
                    actualXToSet += distanceToIncrement;
                    pixelSnappedXToSet += distanceToIncrement;
                }

                // When the rightmost copy's left edge reaches the right bound, it moves one width
                // left of the first copy.
                var last = _seamlessSprites[_seamlessSprites.Count - 1];
                if (last.PixelSnappedX >= _maxScreenStartX / 16f) {
                    last.ActualX = _seamlessSprites[0].ActualX - distanceToIncrement;
                    last.PixelSnappedX = _seamlessSprites[0].PixelSnappedX - distanceToIncrement;
                    last.UpdatePosition();
                    // Re-sorting makes the moved copy index 0, so the next frame's rebuild keeps
                    // the row gapless.
                    _seamlessSprites = _seamlessSprites.OrderBy(x => x.PixelSnappedX).ToList();
                }
            }
        }

        /// <summary>
        /// Destroys every sprite object and this panorama's parent; the shared root is left for
        /// other panoramas.
        /// </summary>
        public void Dispose() {
            if (_singleRepeatedSprite != null) {
                _singleRepeatedSprite.Dispose();
            }
            for (var i = 0; i < _seamlessSprites.Count; i++) {
                _seamlessSprites[i].Dispose();
            }
            UnityEngine.Object.Destroy(_parentObject);
        }
    }
}
