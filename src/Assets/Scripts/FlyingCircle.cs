/*
 * Shows a circle marker at map tile X,Y as two stacked sprites: a base sprite and a glow layer
 * whose alpha fades in and out. Update should run every frame. It places both sprites from the
 * tile position and the screen scroll, then sets IsGlowing from the player's flying state and
 * distance. IsGlowing starts a ColorAdjuster fade, and the glow renderer's color follows that
 * fade. Dispose destroys both objects.
 */
using System;
using UnityEngine;
using Assets.Scripts.Graphics;

namespace Assets.Scripts
{
    public class FlyingCircle
    {
        // Distance from the flying player within which the circle glows
        private const float GLOW_RANGE = 5F;
        /// <summary>
        /// A reversed fade runs only GLOW_FADE_TIME minus the time left: with 0.2 left, fading back
        /// takes 0.3.
        /// </summary>
        private const float GLOW_FADE_TIME = 0.5F;

        private GameScreen _screen;
        private GameObject _sprite;
        private GameObject _glowingSprite;
        private SpriteRenderer _spriteRenderer;
        private Color _glowColor;
        private Color _normalColor;
        private ColorAdjuster _colorAdjuster;
        private bool _isGlowing;

        public int X { get; private set; }
        public int Y { get; private set; }
        /// <summary>
        /// The getter reads only the base sprite, but the setter switches both sprites together.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _sprite.activeSelf;
            }
            set
            {
                _sprite.SetActive(value);
                _glowingSprite.SetActive(value);
            }
        }

        public bool IsGlowing
        {
            get
            {
                return _isGlowing;
            }
            set
            {
                // Update assigns this every frame, so returning here keeps a running fade from
                // restarting.
                if (_isGlowing == value)
                    return;
                _isGlowing = value;
                _colorAdjuster.SetColor(_isGlowing ? _glowColor : _normalColor, GLOW_FADE_TIME - _colorAdjuster.TimeRemaining);
            }
        }

        public FlyingCircle(GameScreen screen, int x, int y)
        {
            _screen = screen;

            X = x;
            Y = y;

            // Both colors are white and differ only in alpha, so the glow layer fades between
            // invisible and opaque.
            _normalColor = new Color(1, 1, 1, 0);
            _glowColor = new Color(1, 1, 1, 1);

            _colorAdjuster = new ColorAdjuster();
            _colorAdjuster.SetColor(_normalColor, 0);

            var circlesTexture = ResourceUtility.LoadTexture("Icons", "FlyingCircles");

            var spriteRect = TilesetConfig.GetFlyingCircleSpriteRect(GameMap.Instance.Chipset.Id);
            _sprite = SpriteUtility.CreateSprite(x, y, circlesTexture, spriteRect, 1102);
            _sprite.name = string.Format("Flying circle ({0},{1})", x, y);

            // The glow frame sits 16 pixels off on y in the same texture.
            var glowingRect = new Rect(spriteRect.x, spriteRect.y - 16, spriteRect.width, spriteRect.height);
            _glowingSprite = SpriteUtility.CreateSprite(x, y, circlesTexture, glowingRect, 1103);
            _glowingSprite.name = string.Format("Flying circle glow layer ({0},{1})", x, y);
            _spriteRenderer = _glowingSprite.GetComponent<SpriteRenderer>();
            _spriteRenderer.color = _normalColor;
        }

        public void Update()
        {
            int trueCenteringX = 8;     // Align the X center of the circle to the middle of the player, not the left edge
            int trueCenteringY = 16;    // Align the Y center of the circle to the middle of the player, not the bottom edge

            int verticalRepositioning = 16;

            // X*256/16 is X*16 pixels. ScreenX/16 drops its remainder in integer division, and the
            // next line subtracts that fraction. For example, X=3 and ScreenX=0 give
            // (48+8-8)*0.0625 = 3.0 units.
            float unityScreenX = (X * 256 / 16 - _screen.ScreenX / 16 + 8 - trueCenteringX) * 0.0625f;
            float unityScreenXOffset = _screen.ScreenX % 16 / 16f * 0.0625f;
            unityScreenX -= unityScreenXOffset;

            // A negative scale plus 15 flips the axis. For example, Y=2 and ScreenY=0 give
            // (32+16-16+16)*-0.0625+15 = 12.
            float unityScreenY = (Y * 256 / 16 - _screen.ScreenY / 16 + 16 - verticalRepositioning + trueCenteringY) * -0.0625f + 15f;
            float unityScreenYOffset = _screen.ScreenY % 16 / 16f * 0.0625f;
            unityScreenY += unityScreenYOffset;

            unityScreenX -= Math.Abs(unityScreenX) % PlayerSettings.PixelSize;
            unityScreenY += Math.Abs(unityScreenY) % PlayerSettings.PixelSize;

            _sprite.transform.position = new Vector3(unityScreenX, unityScreenY);
            _glowingSprite.transform.position = new Vector3(unityScreenX, unityScreenY);

            // The range is a square, not a circle: a player 5 columns and 5 rows away still makes
            // the circle glow.
            if (!MainData.GamePlayer.IsFlying)
                IsGlowing = false;
            else
                IsGlowing =  Mathf.Abs(X - MainData.GamePlayer.X) <= GLOW_RANGE && 
                             Mathf.Abs(Y - MainData.GamePlayer.Y) <= GLOW_RANGE;

            // The renderer color is copied only while a fade is in progress.
            if (!_colorAdjuster.IsChangingColor)
                return;
            _colorAdjuster.Update();
            _spriteRenderer.color = _colorAdjuster.CurrentColor;
        }

        public void Dispose()
        {
            GameObject.Destroy(_sprite);
            GameObject.Destroy(_glowingSprite);
        }
    }
}
