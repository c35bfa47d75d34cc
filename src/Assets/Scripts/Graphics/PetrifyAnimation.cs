/*
 * Plays a petrify effect on a battle animation: the animation is paused and its cells switched to
 * the grayscale material while they fade over one second to light grey, then it holds for one more
 * second, restores normal drawing and calls the given callback once. A ColorAdjuster carries the
 * fade, and Update must be called each frame to advance both phases.
 */
namespace Assets.Scripts.Graphics {
    using System;
    using Audio;
    using UnityEngine;

    public class PetrifyAnimation : IAnimation, IColorable {
        private bool _isDone;
        private ColorAdjuster _colorAdjuster;
        private BattleAnimation _sprite;
        private float _pauseTimeRemaining;
        private Action _postAnimationAction;

        private bool _visible;

        public int Frame {
            get { return 0; }
        }
        public bool IsDone {
            get { return _isDone; }
        }
        public Color Color { get; set; }

        public bool Visible {
            get { return _visible; }
            set {
                _visible = value;
                if (_sprite != null) {
                    _sprite.Visible = value;
                }
            }
        }

        public PetrifyAnimation(BattleAnimation sprite, Action postAnimationAction) {
            _visible = true;
            _postAnimationAction = postAnimationAction;
            _colorAdjuster = new ColorAdjuster();
            // Snapping to white first makes white the starting point of the one-second fade set
            // below.
            _colorAdjuster.SetColor(new Color(1f, 1f, 1f, 1f), 0);

            _sprite = sprite;
            _sprite.Animate = false;
            _sprite.ActiveCells.ForEach(x => {
                x.GetComponent<SpriteRenderer>().material = GameScreen.Instance.GrayscaleMaterial;
            });
            // Over that second each channel goes from 1 to 0.8, reaching 0.9 after half a second.
            _colorAdjuster.SetColor(new Color(0.8f, 0.8f, 0.8f, 1f), 1f);
            AudioInterface.PlaySound("Sword1", 100, 50, 50);
        }

        public void Update() {
            if (_isDone) { return; }

            // The hold ends by restoring the alpha-blend material with a mid-grey colour and
            // restarting the animation; IsDone is set before the callback, so a nested Update does
            // nothing.
            if (_pauseTimeRemaining > 0f) {
                _pauseTimeRemaining -= GameTime.DeltaTime;
                if (_pauseTimeRemaining <= 0f) {
                    _sprite.ActiveCells.ForEach(x => {
                        x.GetComponent<SpriteRenderer>().material = GameScreen.Instance.AlphaBlendMaterial;
                    });
                    _sprite.ActiveCells.ForEach(x => {
                        x.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                    });
                    _isDone = true;
                    _sprite.Animate = true;
                    _postAnimationAction();
                }
                return;
            }

            _colorAdjuster.Update();
            _sprite.ActiveCells.ForEach(x => {
                x.GetComponent<SpriteRenderer>().color = _colorAdjuster.CurrentColor;
            });
            // The fade's final step writes the exact target colour in the same call that starts
            // the one-second hold.
            if (!_colorAdjuster.IsChangingColor) {
                _pauseTimeRemaining = 1f;
            }
        }
        
        public void Dispose() {
        }
    }
}
