/*
 * Plays a short flash on an enemy sprite: a wait, a grey brightness pulse up and back down, then a
 * brief hold before reporting done. Update must be called each frame; it walks these phases with
 * the countdown fields and writes the result straight into the wrapped EnemyAnimation's Color,
 * keeping that sprite's alpha.
 */
namespace Assets.Scripts.Graphics {
    using UnityEngine;

    public class EnemyActionAnimation : IAnimation, IColorable {
        private bool _isDone;
        private EnemyAnimation _sprite;
        private bool _increasingFlash;
        private float _currentColorOffset;
        private float _preActionDelayRemaining;
        private float _postActionDelayRemaining;

        private const float PRE_ACTION_DELAY = 0.2f;
        private const float POST_ACTION_DELAY = 0.15f;
        private const float FLASH_DURATION = 0.25f;
        private const float MIN_COLOR_CHANGE = 0.5f;
        private const float MAX_COLOR_CHANGE = 0.3f;

        private bool _visible;

        public int Frame {
            get { return 0; }
        }
        public bool IsDone {
            get { return _isDone; }
        }
        public bool Visible {
            get { return _visible; }
            set {
                _visible = value;
                if (_sprite != null) {
                    _sprite.Visible = value;
                }
            }
        }
        public Color Color { get; set; }

        public EnemyActionAnimation(EnemyAnimation sprite) {
            _visible = true;
            _sprite = sprite;
            _increasingFlash = true;
            _preActionDelayRemaining = PRE_ACTION_DELAY;
        }

        public void Update() {
            if (_isDone) { return; }

            // When the pre-action wait runs out, the same call falls through to the flash, so the
            // frame is not wasted.
            if (_preActionDelayRemaining > 0) {
                _preActionDelayRemaining -= GameTime.DeltaTime;
                if (_preActionDelayRemaining > 0) { return; }
            }

            // The post-action hold is armed only when the flash offset returns to zero, and
            // finishing it is the only way IsDone becomes true.
            if (_postActionDelayRemaining > 0) {
                _postActionDelayRemaining -= GameTime.DeltaTime;
                if (_postActionDelayRemaining <= 0f) {
                    _isDone = true;
                }
                return;
            }

            // The offset changes by 0.3 per 0.25 s, i.e. 1.2 per second, so the grey level climbs
            // from 0.5 to 0.8 in about 0.25 s and falls back over about as long.
            _currentColorOffset += GameTime.DeltaTime / FLASH_DURATION * MAX_COLOR_CHANGE * (_increasingFlash ? 1f : -1f);
            // At the peak the offset is clamped and the direction flips; on the way down, reaching
            // zero ends the flash.
            if (_currentColorOffset >= MAX_COLOR_CHANGE) {
                _currentColorOffset = MAX_COLOR_CHANGE;
                _increasingFlash = !_increasingFlash;
            } else if (_currentColorOffset <= 0f) {
                _postActionDelayRemaining = POST_ACTION_DELAY;
                _currentColorOffset = 0f;
            }

            _sprite.Color = new Color(MIN_COLOR_CHANGE + _currentColorOffset, MIN_COLOR_CHANGE + _currentColorOffset,
                MIN_COLOR_CHANGE + _currentColorOffset, _sprite.Color.a);
        }

        public void Dispose() {
        }
    }
}
