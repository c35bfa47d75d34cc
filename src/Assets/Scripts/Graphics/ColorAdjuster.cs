/*
 * Blends a colour from its current value to a target over a set number of seconds, advanced by the
 * caller calling Update once per frame with the global frame delta. SetColor records the start
 * point and duration, and Update recomputes CurrentColor from the elapsed fraction, so a new fade
 * started mid-fade begins from wherever the colour currently is.
 */
namespace Assets.Scripts.Graphics {
    using UnityEngine;

    public class ColorAdjuster {
        private float _colorChangeSpeed;
        private Color _startingColor;
        private Color _targetColor;

        public Color CurrentColor { get; private set; }
        public bool IsChangingColor { get; private set; }
        public float TimeRemaining { get; private set; }

        public ColorAdjuster() {
            CurrentColor = new Color(1f, 1f, 1f, 1f);
        }

        /// <summary>
        /// A duration of zero or less snaps straight to the colour and cancels any fade in
        /// progress.
        /// </summary>
        public void SetColor(Color color, float duration) {
            if (duration <= 0) {
                CurrentColor = color;
                IsChangingColor = false;
            } else {
                _startingColor = CurrentColor;
                CurrentColor = _startingColor;
                IsChangingColor = true;
                _targetColor = color;
                _colorChangeSpeed = duration;
                TimeRemaining = duration;
            }
        }

        public void Update() {
            if (IsChangingColor) {
                TimeRemaining -= GameTime.DeltaTime;
                if (TimeRemaining <= 0) {
                    TimeRemaining = 0;
                    IsChangingColor = false;
                }
                // Each channel moves by the elapsed fraction: fading 1 to 0.8 over 1 second, after
                // 0.25 s the factor is 0.25 and r is 0.95. Because TimeRemaining is clamped to 0
                // first, the last step lands exactly on the target.
                var r = _startingColor.r + (_targetColor.r - _startingColor.r) * (1 - TimeRemaining / _colorChangeSpeed);
                var g = _startingColor.g + (_targetColor.g - _startingColor.g) * (1 - TimeRemaining / _colorChangeSpeed);
                var b = _startingColor.b + (_targetColor.b - _startingColor.b) * (1 - TimeRemaining / _colorChangeSpeed);
                var a = _startingColor.a + (_targetColor.a - _startingColor.a) * (1 - TimeRemaining / _colorChangeSpeed);
                CurrentColor = new Color(r, g, b, a);
            }
        }
    }
}
