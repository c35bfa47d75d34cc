namespace Assets.Scripts
{
    using System;
    using System.Collections.Generic;
    using Assets.Scripts.Graphics;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    /// <summary>
    ///     Represents a RPG Maker VX Ace-style sprite. This class handles the rendering
    ///     of event graphics, i.e. spritesheets, supporting animation and directions.
    /// </summary>
    public class GameSprite
    {
        #region Constants

        /// <summary>
        ///     The width of a single cell in a spritesheet.
        /// </summary>
        private const int CHARSET_CELL_WIDTH = 24;

        /// <summary>
        ///     The height of a single cell in a spritesheet.
        /// </summary>
        private const int CHARSET_CELL_HEIGHT = 32;

        #endregion

        #region State
        /// <summary>
        ///     The width of the sprite texture itself.
        /// </summary>
        public int SpriteWidth { get; private set; }

        /// <summary>
        ///     The height of the sprite texture itself.
        /// </summary>
        public int SpriteHeight { get; private set; }

        /// <summary>
        ///     The X-coordinate of the sprite texture, used to calculate whether the current
        ///     frame should be rerendered due to the sprite changing.
        /// </summary>
        public int X { get; private set; }

        /// <summary>
        ///     The Y-coordinate of the sprite texture, used to calculate whether the current
        ///     frame should be rerendered due to the sprite changing.
        /// </summary>
        public int Y { get; private set; }

        /// <summary>
        ///     The Z-order of the sprite texture, used to calculate whether the current 
        ///     frame should be rerendered due to the sprite changing.
        /// </summary>
        public int Z { get; private set; }

        /// <summary>
        ///     Whether the sprite's visibility should always be set to false or not. Useful
        ///     for SpritesetMap.
        /// </summary>
        private bool _alwaysHidden;

        /// <summary>
        ///     Whether the sprite has been disposed or not.
        /// </summary>
        private bool _disposed;

        /// <summary>
        ///     Whether the sprite's color property has changed.
        /// </summary>
        private bool _colorDirty;

        /// <summary>
        ///     Gets or sets whether the character should be always hidden.
        /// </summary>
        public bool AlwaysHidden
        {
            get
            {
                return _alwaysHidden;
            }
            set
            {
                _alwaysHidden = value;
                UpdateVisibility();
            }
        }


        /// <summary>The opacity value.</summary>
        private int _opacity;

        /// <summary>The color value.</summary>
        private Color _color;
        #endregion

        #region Sprite Properties

        /// <summary>
        ///     Gets the opacity for the characters graphic.
        /// </summary>
        public int Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                // The early return keeps _colorDirty false when nothing changed, so UpdateColor
                // can skip its work.
                if (_opacity == value)
                {
                    return;
                }
                _opacity = value;
                _colorDirty = true;
            }
        }

        /// <summary>
        ///     Gets the color for the characters graphic.
        /// </summary>
        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                if (_color == value)
                {
                    return;
                }
                _color = value;
                _colorDirty = true;
            }
        }

        /// <summary>
        ///     Gets the world position of the sprite's game object.
        /// </summary>
        public Vector2 WorldPosition
        {
            get
            {
                // The implicit conversion to Vector2 drops the z component.
                return _gameObject.transform.position;
            }
        }
        #endregion

        #region Shared Data

        /// <summary>
        ///     The game sprite parent that all sprites will be contained under.
        /// </summary>
        private static GameObject _parentGameObject;

        // Minimizes copying textures every frame
        private static Dictionary<string, Sprite[]> _cachedSprites = new Dictionary<string, Sprite[]>();

        /// <summary>
        ///     The previous color applied to the sprite.
        /// </summary>
        private Color? _previousColor;

        /// <summary>
        ///     The previous tint saturation applied to the sprite.
        /// </summary>
        private float _previousTintSaturation;

        #endregion

        #region Graphics

        /// <summary>
        ///     The game object that represents the event.
        /// </summary>
        private readonly GameObject _gameObject;

        /// <summary>
        ///     The sprite renderer that displays the event.
        /// </summary>
        private readonly SpriteRenderer _spriteRenderer;

        /// <summary>
        ///     The property block that allows for changing properties for individual
        ///     sprites without creating a new instance of a material for each event.
        /// </summary>
        private readonly MaterialPropertyBlock _spriteMaterialPropertyBlock;

        #endregion

        #region Event Sprite Data

        /// <summary>
        ///     The game character that represents the data behind the sprite.
        /// </summary>
        private readonly GameCharacter _character;

        /// <summary>
        ///     The displayed sprite.
        /// </summary>
        private Sprite _sprite;

        /// <summary>
        ///     The current tile id for tile graphics.
        /// </summary>
        private int _characterTileId;

        /// <summary>
        ///     The current character index from the charset. This does not correlate to the character's ID.
        /// </summary>
        private int _characterIndex;

        /// <summary>
        ///     The current direction of the character sprite.
        /// </summary>
        private int _characterDirection;

        /// <summary>
        ///     The current animation pattern of the character sprite.
        /// </summary>
        private int _characterPattern;

        /// <summary>
        ///     The current chipset name associated with tile graphics.
        /// </summary>
        private string _chipsetName;

        /// <summary>
        ///     The current sprite name used for character graphics.
        /// </summary>
        private string _spriteName;

        /// <summary>
        ///     An overlay to display certain "light" sprites on top of the actual sprite.
        /// </summary>
        private GameObject _lightOverlay;

        /// <summary>
        ///     The renderer for the light overlay.
        /// </summary>
        private SpriteRenderer _lightOverlayRenderer;

        /// <summary>
        ///     An overlay to display certain "glow" sprites on top of the actual sprite.
        /// </summary>
        private GameObject _glowOverlay;

        /// <summary>
        ///     The renderer for the glow overlay.
        /// </summary>
        private SpriteRenderer _glowOverlayRenderer;

        /// <summary>
        ///     Whether the sprite is considered to be glowing.
        /// </summary>
        private bool _isGlowing;

        /// <summary>
        ///     Whether the sprite is not tinted.
        /// </summary>
        private bool _notAffectedByScreenTint;
        #endregion

        /// <summary>
        ///     The color adjuster which support flashing and any other color related effect.
        /// </summary>
        private readonly ColorAdjuster _flashColorAdjuster;
        #region Factors

        /// <summary>
        ///     The Y-offset for how the sprite is positioned vertically.
        /// </summary>
        private int _offsetY;
        #endregion

        /// <summary>
        ///     The chipset name of the map the sprite belongs to.
        /// </summary>
        private string _mapChipsetName;

        /// <summary>
        ///     The current game screen.
        /// </summary>
        private GameScreen _screen;

        /// <summary>
        ///     The previous screen tint.
        /// </summary>
        private Color _previousScreenTint;

        /// <summary>
        ///     The previous screen tint saturation.
        /// </summary>
        private float _previousScreenTintSaturation;

        #region Constructors
        /// <summary>
        ///     Creates a new instance of the <see cref="GameSprite"/> class to represent
        ///     a character's graphic onto the screen.
        /// </summary>
        /// <param name="character">The character that has the graphic.</param>
        /// <param name="mapChipsetName">The name of the map's current chipset.</param>
        /// <param name="screen">The map in which this sprite is located.</param>
        public GameSprite(GameCharacter character, string mapChipsetName, GameScreen screen)
        {
            // Place all character GameObjects under a singular parent
            if (_parentGameObject == null)
            {
                // There is one parent for all character sprites, created lazily and recreated if
                // destroyed.
                _parentGameObject = new GameObject
                {
                    name = "Sprite Characters"
                };
            }

            _screen = screen;
            _gameObject = new GameObject();
            _gameObject.transform.SetParent(_parentGameObject.transform);
            _spriteRenderer = _gameObject.AddComponent<SpriteRenderer>();
            _spriteRenderer.material = _screen.AlphaBlendMaterial;
            // Each sprite has its own property block, so per-sprite colors do not create new
            // material instances.
            _spriteMaterialPropertyBlock = new MaterialPropertyBlock();
            _opacity = 255;
            // A mid-gray start makes the tinted color in UpdateColor equal the screen tint: tint *
            // 2 * 0.5 = tint.
            _color = new Color(0.5f, 0.5f, 0.5f, 1f);
            _flashColorAdjuster = new ColorAdjuster();
            
            // This way when the GameSprite is first created in Update() it ultimately creates the sprite and updates
            // the SpriteRenderer thanks to the if condition "_characterDirection != _character.SpriteDirection"
            _characterDirection = -1;
            // -1 is never a real pattern, so the first Update always loads a frame.
            _characterPattern = -1;

            _character = character;
            // The back-reference is set before Update, so the character already points at this
            // sprite during the first refresh.
            _character.Sprite = this;
            _mapChipsetName = mapChipsetName;
            Update();
        }
        #endregion

        #region Sprite Loading Methods

        /// <summary>
        ///     Sets the sprite given a path to a spritesheet and a cell to use as the
        ///     sprite.
        /// </summary>
        /// <param name="relativePath">
        ///     The relative path starting inside of Resources.
        /// </param>
        /// <param name="rect">The rectangle in which the sprite is contained.</param>
        private void SetSprite(string relativePath, Rect rect)
        {
            // An empty path or a zero-sized cell clears the sprite and its overlays instead of
            // loading.
            if (String.IsNullOrWhiteSpace(relativePath) || rect.width == 0 || rect.height == 0)
            {
                ClearSprite();
                return;
            }

            SpriteWidth = (int)rect.width;
            SpriteHeight = (int)rect.height;
            // The row is flipped against a 256-pixel sheet height, from top-left to bottom-left
            // origin. For y 224 and height 32: 256 - 224 - 32 = 0.
            int textureHeightRelativeToSpriteCell = rect.height == CHARSET_CELL_HEIGHT ? 256 : 256;
            rect = new Rect(
                rect.x,
                textureHeightRelativeToSpriteCell - rect.y - rect.height,
                rect.width,
                rect.height);
            _sprite = CreateSprite(relativePath, rect);
            _spriteRenderer.sprite = _sprite;
            _gameObject.name = relativePath;
            UpdateVisibility();
        }

        /// <summary>
        /// Creates a sprite from resources
        /// </summary>
        private Sprite CreateSprite(string relativePath, Rect rect)
        {
            // Cells are numbered column by column, with 256 / height cells per column. Rect (120,
            // 0, 24, 32) gives cellX 5 and cellY 0, so id = 5 * 8 + 0 = 40. This relies on LoadAll
            // returning the slices in that order.
            int cellX = (int)(rect.x / rect.width);
            int cellY = (int)(rect.y / rect.height);
            int cellId = cellX * (int)(256f / rect.height) + cellY;

            if (!_cachedSprites.ContainsKey(relativePath))
            {
                // The cache is static, keyed only by path, and never cleared. A sheet is loaded
                // once for all sprites.
                _cachedSprites[relativePath] = Resources.LoadAll<Sprite>(relativePath);
            }

            return _cachedSprites[relativePath][cellId];
        }

        /// <summary>
        ///     Clears the currently set sprite.
        /// </summary>
        protected void ClearSprite()
        {
            // Clearing also destroys both overlays. SyncOverlaySprite recreates them when needed.
            _sprite = null;
            _spriteRenderer.sprite = null;
            if (_glowOverlay != null)
            {
                UnityEngine.Object.Destroy(_glowOverlay);
                _glowOverlay = null;
            }

            if (_lightOverlay != null)
            {
                UnityEngine.Object.Destroy(_lightOverlay);
                _lightOverlay = null;
                _lightOverlayRenderer = null;
            }
        }

        #endregion

        #region Event Methods

        /// <summary>
        ///     Flashes the sprite with a color for a specified duration.
        /// </summary>
        /// <param name="color">The color to use.</param>
        /// <param name="duration">The duration to remain flashing.</param>
        public void Flash(Color color, float duration)
        {
            // The first call jumps to the flash color at once. The second fades back to the screen
            // tint over a tenth of the duration, so a duration of 20 fades over 2.
            _flashColorAdjuster.SetColor(color, 0);
            _flashColorAdjuster.SetColor(_screen.TintColor, duration / 10f);
        }

        /// <summary>
        ///     Causes the character's spritesheet to glow, which shows a slightly
        ///     transparent 'glow' version of the character's graphic over the character, or
        ///     under the character if the named glow spritesheet is prefixed with "*".
        /// </summary>
        public void Glow()
        {
            _isGlowing = true;
            // Marking the color dirty forces UpdateColor to recompute on the Update below.
            _colorDirty = true;
            // Sync runs before Update so the glow overlay exists when UpdatePosition moves
            // overlays.
            SyncOverlaySprite();
            Update();
            if (_glowOverlay != null)
            {
                // NOTE: Subsequent calls to Glow do not cause the overlay to perfectly overlap
                // so this has to be manually set. Since overlays are only created in
                // UpdateSprite things like jumping don't take overlays into account, so this
                // has to happen in glow and not the bottom of update
                _glowOverlay.transform.position = _gameObject.transform.position;
            }
            if (_lightOverlay != null)
            {
                // NOTE: Subsequent calls to Glow do not cause the overlay to perfectly overlap
                // so this has to be manually set. Since overlays are only created in
                // UpdateSprite things like jumping don't take overlays into account, so this
                // has to happen in glow and not the bottom of update
                _lightOverlay.transform.position = _gameObject.transform.position;
            }
        }

        /// <summary>
        ///     Updates the sprite overlay.
        /// </summary>
        private void SyncOverlaySprite()
        {
            if (!_isGlowing && _glowOverlay != null)
            {
                UnityEngine.Object.Destroy(_glowOverlay);
                _glowOverlay = null;
            }

            if (_isGlowing)
            {
                if (_glowOverlay == null)
                {
                    _glowOverlay = new GameObject
                    {
                        name = _gameObject.name + " - Glow Overlay"
                    };
                    _glowOverlayRenderer = _glowOverlay.AddComponent<SpriteRenderer>();
                    _glowOverlayRenderer.material = _screen.AdditiveMaterial;
                    // This matches the Z that Update assigns to glowing sprites. The light overlay
                    // uses 28899 to draw above it.
                    _glowOverlayRenderer.sortingOrder = 28815;
                    // As a child, the overlay is deactivated and destroyed along with the sprite's
                    // game object.
                    _glowOverlay.transform.SetParent(_gameObject.transform);
                }

                _glowOverlayRenderer.color = new Color(1, 1, 1, 0.3f);
                // This copies the current cell, so it must run after SetSprite to match the new
                // frame.
                _glowOverlayRenderer.sprite = _spriteRenderer.sprite;
            }

            if (NoTintTextures.IsNoTintCharacterSet(_spriteName))
            {
                if (_lightOverlay == null)
                {
                    _lightOverlay = new GameObject
                    {
                        name = _gameObject.name + " - Light Overlay"
                    };
                    _lightOverlayRenderer = _lightOverlay.AddComponent<SpriteRenderer>();

                    // NOTE: Don't make it additive or character lights can go too bright when
                    // standing over other lights
                    _lightOverlayRenderer.material = _screen.AlphaBlendMaterial;
                    _lightOverlayRenderer.sortingOrder = 28899;
                    _lightOverlay.transform.SetParent(_gameObject.transform);
                }

                // The light sheet is sliced at the same rect as the main sprite. This needs the
                // main sprite set and the light sheet laid out the same way.
                _lightOverlayRenderer.sprite = CreateSprite(
                    String.Format("Sprites/CharSet/{0}", NoTintTextures.GetLightLayerTextureName(_spriteName)),
                    _spriteRenderer.sprite.rect);
            }
            else if (_lightOverlay != null)
            {
                UnityEngine.Object.Destroy(_lightOverlay);
                _lightOverlay = null;
                _lightOverlayRenderer = null;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        ///     Updates the visuals of the sprite based on the associated game character.
        /// </summary>
        public void Update()
        {
            if (_disposed)
            {
                return;
            }

            // Update any color effects
            if (_flashColorAdjuster.IsChangingColor)
            {
                _flashColorAdjuster.Update();
            }


            // Determine if sprite should be visible on screen
            var screenX = _character.ScreenX;
            var screenY = _character.ScreenY;
            // The visible window is x in [-96, 432] and y in [-48, 288].
            bool onScreen = (screenX >= -CHARSET_CELL_WIDTH * 4 && screenX <= 432 &&
                             screenY >= -48 &&
                             screenY <= 288);

            // X and Y still hold last frame's position, so a sprite that just left the window gets
            // one more refresh.
            bool wasOnScreen = (X >= -CHARSET_CELL_WIDTH * 4 && X <= 432 &&
                                Y >= -48 &&
                                Y <= 288);

            // Don't waste time if onScreen is false here. That means there is no need to refresh this sprite.
            // Only refresh the sprite if it is onScreen or wasOnScreen. What this does is avoid having situations
            // that in theory there might be more than 1 character in the same position, visible at the same time. When
            // maps scrolls and something crosses the 0 position (meaning disappears) is not visible any more and if the
            // rendering of this object is no longer modified, the newly added object takes precedence.
            if (!onScreen && !wasOnScreen)
            {
                return;
            }

            Opacity = _character.Opacity;
            UpdateColor();

            // Render the proper sprite from the spritesheet if direction, index, or
            // sprite has changed which changes the SpriteRenderer component

            bool charTilePropertyChanged = _characterTileId != _character.TileId;

            if (charTilePropertyChanged || _spriteName != _character.SpriteName ||
                _characterIndex != _character.SpriteIndex || _characterDirection != _character.SpriteDirection ||
                _characterPattern != _character.SpritePattern)
            {
                // Don't display the sprite if it is not available for the current direction and the event is NOT an image tile.
                bool isEventNotAnImageTile = (!String.IsNullOrEmpty(_spriteName) || !String.IsNullOrEmpty(_character.SpriteName)) && _characterTileId <= 0;

                // If the character "just became" a tile, or it is back from being tile to regular image - recalculate sprite.
                isEventNotAnImageTile |= charTilePropertyChanged && _character.TileId <= 0;

                // The new state is stored before loading, so the same frame is not reloaded next
                // Update.
                _characterDirection = _character.SpriteDirection;
                _characterPattern = _character.SpritePattern;
                _characterIndex = _character.SpriteIndex;
                _characterTileId = _character.TileId;
                string filepath = String.Empty;
                Rect? spriteRect = null;

                if (isEventNotAnImageTile)
                {
                    // Event is not an image tile at this time
                    if (_spriteName != _character.SpriteName)
                    {
                        _spriteName = _character.SpriteName;
                        // Only "QuestIcon" skips screen tint, and it sorts at Z 27800 below.
                        _notAffectedByScreenTint = _spriteName == "QuestIcon";
                        if (String.IsNullOrEmpty(_spriteName))
                        {
                            ClearSprite();
                            // The early return also skips the position update, since there is
                            // nothing to place.
                            return;
                        }

                        filepath = String.Format("Sprites/CharSet/{0}", 
                            _character.SpriteName);
                    }
                    else
                    {
                        // Only index, direction or pattern changed here, so the current texture
                        // name is reused. This needs a sprite loaded earlier.
                        filepath = String.Format("Sprites/CharSet/{0}", _sprite.texture.name);
                    }

                    // Character sprites are raised by half a cell (16 px). Tiles use a quarter (8
                    // px).
                    _offsetY = CHARSET_CELL_HEIGHT / 2;

                    // Get the X and Y coordinates for sprite index [0, 7]
                    int spritesheetBlockXStart = _characterIndex % 4 * (CHARSET_CELL_WIDTH * 3);
                    int spritesheetBlockYStart = _characterIndex / 4 * (CHARSET_CELL_HEIGHT * 4);
                    spriteRect = new Rect(
                        spritesheetBlockXStart + _characterPattern * CHARSET_CELL_WIDTH,
                        spritesheetBlockYStart + _characterDirection * CHARSET_CELL_HEIGHT,
                        CHARSET_CELL_WIDTH,
                        CHARSET_CELL_HEIGHT);
                }
                else if (_characterTileId > 0)
                {
                    if (charTilePropertyChanged || _chipsetName != _mapChipsetName)
                    {
                        _characterTileId = _character.TileId;
                        _chipsetName = _mapChipsetName;

                        _offsetY = CHARSET_CELL_HEIGHT / 4;

                        if (!String.IsNullOrEmpty(_chipsetName))
                        {
                            filepath = String.Format("Sprites/ChipSet/ChipSetTileSprites/{0}",
                                _chipsetName);
                            spriteRect = ResourceUtility.Tile(_chipsetName, _characterTileId);
                        }
                        else
                        {
                            ClearSprite();
                        }
                    }
                }
                
                // Both loading branches set a path and a rect together. When neither ran, the
                // current sprite stays.
                if (!String.IsNullOrEmpty(filepath) || spriteRect != null)
                {
                    SetSprite(filepath, spriteRect.Value);
                    // Overlays are synced after SetSprite so they copy the new cell.
                    SyncOverlaySprite();
                }
            }

            if (_sprite == null)
            {
                return;
            }

            // Update sprite position
            X = screenX;
            Y = screenY;
            // A glowing sprite takes the glow overlay's sorting order. The sort order is applied
            // in UpdatePosition.
            Z = _isGlowing ? 28815 : (_notAffectedByScreenTint ? 27800 : _character.Z);
            UpdatePosition();
        }

        /// <summary>
        ///     Updates the event sprite visibility.
        /// </summary>
        public void UpdateVisibility()
        {
            if (_disposed)
            {
                return;
            }
            // AlwaysHidden overrides the character's Visible. SetActive is called only when the
            // state differs, and overlays follow the main object.
            if (AlwaysHidden && _gameObject.activeSelf)
            {
                _gameObject.SetActive(false);
                if (_glowOverlay != null)
                {
                    _glowOverlay.SetActive(false);
                }
                if (_lightOverlay != null)
                {
                    _lightOverlay.SetActive(false);
                }
            }
            else if (!AlwaysHidden && _gameObject.activeSelf != _character.Visible)
            {
                _gameObject.SetActive(_character.Visible);
                if (_glowOverlay != null)
                {
                    _glowOverlay.SetActive(_character.Visible);
                }
                if (_lightOverlay != null)
                {
                    _lightOverlay.SetActive(_character.Visible);
                }
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Updates the SpriteRenderer Component color
        /// </summary>
        private void UpdateColor()
        {
            if (_disposed)
            {
                return;
            }

            // This skips all work while no flash, no tint or saturation change, and no dirty flag
            // apply.
            if (!_flashColorAdjuster.IsChangingColor && _previousScreenTint == _screen.TintColor &&
                _previousScreenTintSaturation == _screen.TintSaturation && !_colorDirty)
            {
                return;
            }

            _previousScreenTint = _screen.TintColor;
            _previousScreenTintSaturation = _screen.TintSaturation;

            _colorDirty = false;
            // Opacity 0..255 maps to alpha. For example, 128 becomes about 0.502.
            float opacityAsAlpha = _opacity / 255f;
            // An active flash replaces the color and the tint entirely. Otherwise the tint is
            // doubled against _color, so 0.5 keeps the tint as is.
            Color color = _flashColorAdjuster.IsChangingColor
                ? new Color(_flashColorAdjuster.CurrentColor.r, _flashColorAdjuster.CurrentColor.g, _flashColorAdjuster.CurrentColor.b, opacityAsAlpha)
                : (_notAffectedByScreenTint
                    ? new Color(_color.r, _color.g, _color.b, opacityAsAlpha)
                    : new Color(_screen.TintColor.r * 2f * _color.r, _screen.TintColor.g * 2f * _color.g, _screen.TintColor.b * 2f * _color.b, opacityAsAlpha));

            // The computed color is checked again, so an identical result does not touch the
            // renderer.
            if (_previousColor != null && _previousColor == color &&
                _previousTintSaturation == _screen.TintSaturation)
            {
                return;
            }

            _previousColor = color;
            _previousTintSaturation = _screen.TintSaturation;
            SpriteUtility.SetSpriteColor(_spriteRenderer, _spriteMaterialPropertyBlock, color.r, color.g, color.b, opacityAsAlpha, _screen.TintSaturation);
            if (_lightOverlay != null)
            {
                // The light overlay shares the property block and gets the same color and
                // saturation.
                SpriteUtility.SetSpriteColor(_lightOverlayRenderer, _spriteMaterialPropertyBlock, color.r, color.g, color.b, opacityAsAlpha, _screen.TintSaturation);
            }
        }

        /// <summary>
        /// Updates this sprite position on screen to match its x,y positions
        /// </summary>
        private void UpdatePosition()
        {
            if (_sprite == null || _sprite.texture == null)
            {
                return;
            }

            float spriteX = X * 0.0625f;
            // At 16 px per unit, with Y flipped and shifted by 15: Y 100, height 32 and offset 16
            // give 84, so 15 - 5.25 = 9.75.
            float spriteY = (Y - SpriteHeight + _offsetY) * -0.0625f + 15;

            // Compensate the camera being further along than the reported screen coordinates
            //
            // The screen position doesn't accurately represent where the screen is. To make
            // up for the fact that the screen slides back and forth horizontally and
            // vertically, the screen coordinates are mathematically floored down to the
            // nearest PlayerSettings.PixelSize unity units. This creates additional space below
            // the first column and right of the bottom-most rows that needs to be accounted
            // for.
            float compensateCameraX = (_screen.ScreenX % 16 / 16f) * 0.0625f;
            // ScreenX 40 gives 40 % 16 = 8, so 8 / 16 * 0.0625 = 0.03125 units.
            spriteX -= compensateCameraX;
            float compensateCameraY = (_screen.ScreenY % 16 / 16f) * 0.0625f;
            spriteY += compensateCameraY;

            // Compensate for positions with a floor that are a subpixel off
            //
            // An example where this can be seen in game is when overlapping a chest event
            // on the far left wall of a room in Ark.
            spriteX -= Mathf.Abs(_screen.ScreenX / 16f * 0.0625f) % PlayerSettings.PixelSize;
            if (_screen.ScreenY > 0 && _screen.ScreenY < _screen.MaxScreenY)
            {
                // When the screen gets to the bottom of the map, this calculation isn't
                // needed and will cause the map to look bad.
                spriteY += Mathf.Abs(_screen.ScreenY / 16f * 0.0625f) % PlayerSettings.PixelSize;
            }

            _gameObject.transform.position = new Vector3(spriteX, spriteY, 0);
            // Sort order comes from Z, so it follows the glow and QuestIcon overrides.
            _spriteRenderer.sortingOrder = Z;

            if (_glowOverlay != null)
            {
                _glowOverlay.transform.position = _gameObject.transform.position;
            }

            if (_lightOverlay != null)
            {
                _lightOverlay.transform.position = _gameObject.transform.position;
            }
        }

        /// <summary>
        /// Removes the sprite and associated Graphics from the screen.
        /// </summary>
        public void Dispose()
        {
            // The flag is set first so Update, UpdateVisibility and UpdateColor return early from
            // now on, even before Unity's deferred destroy runs.
            _disposed = true;
            UnityEngine.Object.Destroy(_gameObject);
            if (_glowOverlay != null)
            {
                UnityEngine.Object.Destroy(_glowOverlay);
            }
            if (_lightOverlay != null)
            {
                UnityEngine.Object.Destroy(_lightOverlay);
            }
        }
        #endregion
    }
}
