/*
 * A translucent rectangle, made from a scaled one-pixel sprite, that pulses to mark a selected
 * entry. Update is meant to run every frame and moves the alpha between the minimum and maximum
 * opacity by a fixed step, reversing at each bound. SetPosition moves the rectangle and records
 * the new Y, applying the same height offset that the constructor uses.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public class HighlightCursor
    {
        private GameObject _gameObject;
        private int _height;
        public int Y { get; private set; }

        private const float OPACITY_INCREMENT = 0.0025f;
        private const float MIN_OPACITY = 0.1f;
        private const float MAX_OPACITY = 0.2f;
        private float _minOpacity, _maxOpacity, _opacityIncrement;
        private bool _fadingIn;
        private float _opacity;

        public bool Visible
        {
            get
            {
                return _gameObject.activeSelf;
            }
            set
            {
                _gameObject.SetActive(value);
            }
        }

        public HighlightCursor(
            int x,
            int y,
            int z,
            int width,
            int height,
            float maxOpacity = MAX_OPACITY,
            float minOpacity = MIN_OPACITY,
            float opacityIncrement = OPACITY_INCREMENT)
        {
            Y = y;
            _height = height;
            _minOpacity = minOpacity;
            _maxOpacity = maxOpacity;
            _opacityIncrement = opacityIncrement;

            _opacity = minOpacity;
            _fadingIn = true;

            Texture2D cursorTexture = ResourceUtility.LoadTexture("Menus", "Pixel");
            _gameObject = SpriteUtility.CreateSprite(x, y + height, cursorTexture, null, z, "Highlight Cursor", 1.0f);
            _gameObject.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, _opacity);
            _gameObject.transform.localScale = new Vector3(width, height, 1f);
        }

        public void SetPosition(int x, int y)
        {
            Y = y;
            y += _height;

            // Converts pixel coordinates to world units at 16 pixels per unit, with y flipped and
            // shifted by 15. For example, x 32 and y 40 with height 8 give the world position (2,
            // 12).
            _gameObject.transform.position = new Vector3(x * 0.0625f, y * -0.0625f + 15f);
        }

        public void Update()
        {
            _opacity += _opacityIncrement * (_fadingIn ? 1 : -1);

            // A step that reaches or passes a bound is clamped to that bound before the direction
            // reverses. With the defaults, the alpha climbs from 0.1 to 0.2 in about 40 steps and
            // then falls back.
            if (_opacity <= _minOpacity || _opacity >= _maxOpacity)
            {
                _opacity = _opacity <= _minOpacity ? _minOpacity : _maxOpacity;

                _fadingIn = !_fadingIn;
            }

            _gameObject.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, _opacity);
        }

        public void Dispose()
        {
            Object.Destroy(_gameObject);
        }
    }
}
