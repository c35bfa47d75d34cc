namespace Assets.Scripts
{
    using System;
    using Assets.Scripts.Data.Save;
    using Assets.Scripts.Graphics;
    using UnityEngine;
    using UnityEngine.Rendering;

    /// <summary>
    ///     Represents a picture that appears on the screen via an Event Command.
    /// </summary>
    public class GamePicture
    {
        #region Data

        /// <summary>
        ///     Gets the data.
        /// </summary>
        public PictureSaveData Data { get; private set; }

        /// <summary>
        ///     The GameObject of the sprite, effectively used to represent the x, y, and
        ///     z location of the picture.
        /// </summary>
        private GameObject _sprite;

        /// <summary>
        ///     The width of the sprite texture itself.
        /// </summary>
        private float _spriteWidth;

        /// <summary>
        ///     The height of the sprite texture itself.
        /// </summary>
        private float _spriteHeight;

        /// <summary>
        ///     Facilitates transform a picture over a specified amount of time.
        /// </summary>
        private readonly ColorAdjuster _colorAdjuster;

        /// <summary>
        ///     Facilitates transform a picture's position over a specified amount of time.
        /// </summary>
        private readonly PositionAdjuster _positionAdjuster;

        /// <summary>
        ///     Indicates whether the sprite should remain visible or not.
        /// </summary>
        private bool _visible;

        /// <summary>
        ///     Indicates whether the texture is a light source (e.g. Beam* pictures)
        /// </summary>
        private bool _isLightSource;

        /// <summary>
        ///     Indicates whether the picture started at an x-coordinate of less than zero.
        /// </summary>
        private bool _startingPositionBelowZero;

        /// <summary>
        ///     Indicates whether the picture's ScreenPositionWhenCreated property has been set
        ///     or not.
        /// </summary>
        private bool _hasRecordedScreenStartingPosition;

        /// <summary>
        ///     Represents all Graphics that are generated as a direct result from a GamePicture.
        ///     This is useful as a singular parent for organization purposes.
        /// </summary>
        private static GameObject _pictureParent;

        /// <summary>
        ///     Gets or sets whether picture should remain visible or not.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                if (_sprite != null)
                {
                    _sprite.SetActive(value);
                }
            }
        }

        #endregion

        /// <summary>
        ///     Computes the offset for the X axis for the picture's position, which can move
        ///     depending on the current X-offset of the tilemap itself. The offset is
        ///     computed such that a picture whose starting position >= 0 will be offset to
        ///     the left half of the screen and a picture whose starting position is < 0
        ///     will be offset to the right half of the screen. This means that "top-left"
        ///     is not always (0, 0) for pictures.
        /// </summary>
        protected int OffsetX
        {
            get
            {
                // Rescale frames need to ignore the screen position because they span the
                // entire screen.
                if (_spriteWidth >= 426f && _spriteWidth <= 432f)
                {
                    return 0;
                }

                // If a picture is scrolling with a map, it scrolls with the screen position
                // so the offset should never be changed.
                if (Data.ScrollWithMap)
                {
                    return 0;
                }

                // Map 0 pictures start at coordinate (160, 120) instead of (0, 0). This
                // prevents the ZoomData Status Screen graykit zoom-in effect.
                if (Data.Position.x == 160f)
                {
                    return 0;
                }

                // For a screen width of 426, (426 - 320) / 2 = 53 in integer math. A picture that
                // started at x >= 0 is shifted 53 left, and one that started below zero is shifted
                // 53 right.
                return ((GameScreen.Width - 320) / 2) * (_startingPositionBelowZero ? 1 : -1);
            }
        }

        /// <summary>
        ///     Creates a new instance of the <see cref="GamePicture"/> class with all necessary Graphics.
        /// </summary>
        /// <param name="screen">The GameScreen instance.</param>
        /// <param name="saveData">The picture save data.</param>
        public GamePicture(GameScreen screen, PictureSaveData saveData)
        {
            Data = saveData;
            Visible = true;
            // A zero vector means "not recorded yet", so Update records the screen position on its
            // first call.
            _hasRecordedScreenStartingPosition = saveData.ScreenPositionWhenCreated != Vector2.zero;

            // Place all Picture Sprites under a single holder
            if (_pictureParent == null)
            {
                // The parent is shared by every picture and created only when missing. If it has
                // been destroyed, Unity's null check makes the next picture create it again.
                _pictureParent = new GameObject
                {
                    name = "Pictures"
                };
            }

            // Create the sprite
            _sprite = SpriteUtility.CreateSprite(
                (int)Data.Position.x,
                (int)Data.Position.y,
                (int)Data.ZLayer + Data.Id,
                ResourceUtility.LoadTexture("Picture", Data.TextureName),
                _pictureParent);
            _sprite.name = "Picture " + Data.Id + " - " + Data.TextureName;
            // This is captured once from the creation X, so later moves never change which side
            // OffsetX shifts the picture to.
            _startingPositionBelowZero = Data.Position.x < 0;

            // Collect additional data about the sprite
            SpriteRenderer spriteRenderer = _sprite.GetComponent<SpriteRenderer>();
            _spriteWidth = spriteRenderer.sprite.rect.width;
            _spriteHeight = spriteRenderer.sprite.rect.height;
            // The "beam" prefix is matched case-insensitively. Such textures use the additive
            // material and skip screen tint in UpdateSpriteColor.
            _isLightSource = Data.TextureName.ToLower(PlayerSettings.CultureInfo).StartsWith("beam");
            spriteRenderer.material = _isLightSource ? screen.AdditiveMaterial : screen.AlphaBlendMaterial;

            // Create adjusters
            _colorAdjuster = new ColorAdjuster();
            _positionAdjuster = new PositionAdjuster();
            // This must run after _sprite and _isLightSource are set, because UpdateSpriteColor
            // reads both.
            UpdateSpriteColor(screen);

            // Get PictureSaveData's transform objects and set their time to 0 initially
            if (saveData.Transform != null && saveData.Transform.TransformTimeRemaining > 0)
            {
                // A transform restored from a save is restarted from the current Data.Position and
                // Data.Color. The saved remaining time becomes the full length of the new
                // transform.
                this.Move(
                    screen,
                    saveData.Transform.HasDestinationPosition ? (Vector2?)saveData.Transform.DestinationPosition : null,
                    saveData.Transform.HasDestinationColor ? (Color?)saveData.Transform.DestinationColor : null,
                    saveData.Transform.TransformTimeRemaining);
            }

            // Update it before showing it so that positioning is correct
            Update(screen);
        }

        #region Public Methods

        /// <summary>
        ///     Transforms the position and the color of the picture over a period of time.
        /// </summary>
        /// <param name="screen">The game screen instance.</param>
        /// <param name="position">The position to transform to, which can be null.</param>
        /// <param name="color">The color to transform to, which can be null.</param>
        /// <param name="time">The length of the transformation.</param>
        public void Move(GameScreen screen, Vector2? position, Color? color, float time)
        {
            Data.Transform = new PictureTransform
            {
                HasDestinationColor = color != null,
                DestinationColor = color ?? Color.clear,
                HasDestinationPosition = position != null,
                DestinationPosition = position ?? Vector2.zero,
                TransformTimeRemaining = time
            };

            // Set both objects' time to 0 initially so that the current value in case the
            // object is currently changing its value
            if (position != null)
            {
                // Both calls start from Data.Position. The zero-length call comes first so the new
                // transform begins at the picture's current position.
                _positionAdjuster.Begin(Data.Position, Data.Position, 0);
                _positionAdjuster.Begin(Data.Position, (Vector2)position, time);
            }

            // Set both objects' time to 0 initially so that the current value in case the
            // object is currently changing its value
            if (color != null)
            {
                _colorAdjuster.SetColor(Data.Color, 0);
                _colorAdjuster.SetColor((Color)color, time);
                // Data.Color holds the adjuster's current color at once, so saved data and the
                // sprite show the start of the fade this frame.
                Data.Color = _colorAdjuster.CurrentColor;
                UpdateSpriteColor(screen);
            }
        }

        #endregion

        #region Game Loop

        /// <summary>
        ///     Updates the picture's position and color transformations if it is transforming.
        ///     This acts as the game loop for picture data. 
        /// </summary>
        /// <param name="screen">The game screen instance.</param>
        public void Update(GameScreen screen)
        {
            // Reached from the constructor, so a new picture records the screen position at
            // creation. A picture loaded with a non-zero value keeps it.
            if (!_hasRecordedScreenStartingPosition)
            {
                Data.ScreenPositionWhenCreated = new Vector2(screen.ScreenX, screen.ScreenY);
                _hasRecordedScreenStartingPosition = true;
            }

            if (Data.Transform != null)
            {
                if (!_positionAdjuster.IsDone)
                {
                    _positionAdjuster.Update();
                    Data.Position = _positionAdjuster.CurrentPosition;
                }

                if (_colorAdjuster.IsChangingColor)
                {
                    _colorAdjuster.Update();
                    Data.Color = _colorAdjuster.CurrentColor;
                }

                // The countdown bounds the transform. Once it reaches zero, Transform is cleared
                // and the adjusters are no longer stepped.
                Data.Transform.TransformTimeRemaining -= GameTime.DeltaTime;
                if (Data.Transform.TransformTimeRemaining <= 0)
                {
                    Data.Transform = null;
                }
            }

            // Update sprite color
            UpdateSpriteColor(screen);

            // Update sprite position
            if (Data.ScrollWithMap)
            {
                // If a picture scrolls with a map, the picture's position does not reference
                // the screen's position, but the tilesets since the picture is the backdrop.
                // Since it's not the actual event, this must be computed manually instead of
                // referencing _map.*Offset or OffsetX.
                const float subpixel = 1 / 32f;
                // ScreenX / 16 * 0.0625 equals ScreenX / 256 units. For example, 4096 gives 16
                // units.
                float mapX = (screen.ScreenX / 16f) * 0.0625f;
                float mapY = (screen.ScreenY / 16f - _spriteHeight) * 0.0625f + 15;
                // This snaps to 1/32 unit: 0.1 % 0.03125 = 0.00625, so 0.1 becomes 0.09375.
                // Negative values snap toward zero because % keeps the sign.
                mapX -= mapX % subpixel;
                mapY -= mapY % subpixel;
                _sprite.transform.localPosition = new Vector3(-mapX, mapY, 1);
            }
            else
            {
                float shakeX = Data.AffectedByScreenShake ? (screen.ShakeOffset.x / 16f) : 0;
                // Position is the picture's center, so half the sprite size is subtracted to get
                // the top-left corner.
                float x = Data.Position.x + OffsetX - (_spriteWidth / 2) - shakeX;
                float y = Data.Position.y - (_spriteHeight / 2);
                // Pixels become units at 16 per unit, with Y flipped and shifted by 15. For
                // position (100, 50), a 32x32 sprite and OffsetX 0: x = 84 and y = 34, so the
                // result is (5.25, 15 - 66 * 0.0625 = 10.875).
                _sprite.transform.position = new Vector3(x * 0.0625f, (y + _spriteHeight) * -0.0625f + 15);
            }
        }

        /// <summary>
        ///     Updates the picture's color to account for tints and light sources.
        /// </summary>
        /// <param name="screen">The game screen instance.</param>
        private void UpdateSpriteColor(GameScreen screen)
        {
            Color c = Data.Color;

            // Light sources must be additively blended, so no need to apply tint manually
            const float lightSourceMultiplier = 2f;

            if (_isLightSource)
            {
                // Light sources set the renderer color directly and ignore screen tint and tint
                // saturation.
                _sprite.GetComponent<SpriteRenderer>().color = new Color(
                    Data.Color.r * lightSourceMultiplier,
                    Data.Color.g * lightSourceMultiplier,
                    Data.Color.b * lightSourceMultiplier,
                    Data.Color.a);
            }
            else if (Data.AffectedByTint)
            {
                SpriteUtility.SetSpriteColor(
                    _sprite,
                    c.r * screen.TintColor.r * lightSourceMultiplier,
                    c.g * screen.TintColor.g * lightSourceMultiplier,
                    c.b * screen.TintColor.b * lightSourceMultiplier,
                    c.a,
                    screen.TintSaturation);
            }
            else
            {
                SpriteUtility.SetSpriteColor(
                    _sprite,
                    c.r,
                    c.g,
                    c.b,
                    c.a,
                    screen.TintSaturation);
            }
        }

        #endregion

        /// <summary>
        ///     Destroys the game object for this effect, meaning that it should be removed
        ///     from the screen and can no longer function.
        /// </summary>
        public void Dispose()
        {
            // Only this picture's sprite is destroyed. The shared "Pictures" parent stays.
            UnityEngine.Object.Destroy(_sprite);
        }
    }
}
