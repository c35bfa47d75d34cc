/*
 * Dims the screen behind a skill by fading a black sprite layer up to 75% opacity and later back
 * to clear. DarkenScreen and LightenScreen only set a fade target or a timer; Update must run
 * every frame to count timers down with GameTime.DeltaTime, step the ColorAdjuster and copy its
 * colour onto the sprite. IsDone turns true once no pause or fade is pending.
 */
using Assets.Scripts.Graphics;
using UnityEngine;

namespace Assets.Scripts.Battle
{
    public class ScreenDarkenAnimation : IAnimation, IColorable
    {
        private const float SKILL_DARKEN_LAYER_OPACITY = 0.75f;
        private const float SKILL_SCREEN_DARKEN_DURATION = 0.4f;
        private const float SKILL_SCREEN_LIGHTEN_DURATION = 0.30f;
        private const float SKILL_SCREEN_PAUSE_AFTER_DARKEN_DURATION = 0.001f;
        private const float SKILL_SCREEN_PAUSE_BEFORE_LIGHTEN_DURATION = 0.30f;

        private GameObject _skillActiveDarkenedLayer;
        private ColorAdjuster _skillActiveDarkener;
        private float _pauseBeforeScreenLightenTimeRemaining;
        private float _pauseAfterScreenDarkenTimeRemaining;
        private bool _isScreenDarkened;


        public Color Color { get; set; }
        public int Frame { get; private set; }

        public bool IsDone { get; private set; }
        public bool Visible { get; set; }

        public ScreenDarkenAnimation()
        {
			_skillActiveDarkenedLayer = TransitionManager.CreateTransition("Skill Use Darken Layer", new Color(0.0f, 0.0f, 0.0f, 0.0f));
            _skillActiveDarkenedLayer.GetComponent<SpriteRenderer>().sortingOrder = 26999;
            _skillActiveDarkener = new ColorAdjuster();
            // The layer starts fully transparent, with zero fade time.
            _skillActiveDarkener.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f), 0.0f);
        }

        public void DarkenScreen()
        {
            // A second call while already dark returns early, so the fade-in is not restarted.
            if (_isScreenDarkened) return;

            IsDone = false;

            _isScreenDarkened = true;
            _skillActiveDarkener.SetColor(new Color(0.0f, 0.0f, 0.0f, SKILL_DARKEN_LAYER_OPACITY), SKILL_SCREEN_DARKEN_DURATION);
            _pauseAfterScreenDarkenTimeRemaining = SKILL_SCREEN_PAUSE_AFTER_DARKEN_DURATION;
        }

        public void LightenScreen()
        {
            if (!_isScreenDarkened) return;

            IsDone = false;

            _isScreenDarkened = false;
            // The fade-out does not start here; Update starts it after this pause.
            _pauseBeforeScreenLightenTimeRemaining = SKILL_SCREEN_PAUSE_BEFORE_LIGHTEN_DURATION;
        }

        public void Update()
        {
            if (_pauseBeforeScreenLightenTimeRemaining > 0.0f)
            {
                _pauseBeforeScreenLightenTimeRemaining -= GameTime.DeltaTime;

                // This branch starts the fade once. With a 0.30 s pause and 0.016 s frames, it
                // runs on the 19th frame, and the outer check fails from then on.
                if (_pauseBeforeScreenLightenTimeRemaining <= 0.0f)
                {
                    _skillActiveDarkener.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f), SKILL_SCREEN_LIGHTEN_DURATION);
                }
            }
            // This pause counts down only after the fade-in ends, so IsDone stays false for the
            // 0.4 s fade plus 0.001 s.
            if (_pauseAfterScreenDarkenTimeRemaining > 0.0f && !_skillActiveDarkener.IsChangingColor)
            {
                _pauseAfterScreenDarkenTimeRemaining -= GameTime.DeltaTime;
            }

            if (_skillActiveDarkener.IsChangingColor)
            {
                _skillActiveDarkener.Update();
				// The sprite's colour changes only while a fade is running.
				_skillActiveDarkenedLayer.GetComponent<SpriteRenderer>().color = _skillActiveDarkener.CurrentColor;
            }

            IsDone = (_pauseBeforeScreenLightenTimeRemaining <= 0.0f && _pauseAfterScreenDarkenTimeRemaining <= 0.0f && !_skillActiveDarkener.IsChangingColor);
        }

        public void Dispose()
        {
            // Destroys the layer, so this animation cannot be used afterwards.
            Object.Destroy(_skillActiveDarkenedLayer);
        }
    }
}
