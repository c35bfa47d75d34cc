/*
 * Generic stat bar made of a left cap, a stretched background, a fill and a right cap, with
 * optional "current/max" text. Update calls the two functions on the owner every frame. When
 * either result differs from the last one seen, the fill animates to the new width over
 * BarFillAnimationDuration via a PositionAdjuster. Update also writes the adjuster's progress into
 * the fill's x scale. UpdateInstantly, SetOwner and the constructor snap the fill without
 * animating. After Dispose, Visible, Update and UpdateInstantly do nothing.
 */
using System;
using Assets.Scripts.Content;
using Assets.Scripts.Events;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.HudBars {

    public class HudBar<T> : IHudBar {
        private GameObject _barBackground;
        private GameObject _barFill;
        private GameObject _leftBarCap;
        private GameObject _rightBarCap;
        private bool _disposed;


        /// <summary>
        /// Kept so the number's position function can right-align text against the fill area later.
        /// </summary>
        private int _x;
        private T _owner;
        private Func<T, int> _stat;
        private Func<T, int> _maxStat;
        /// <summary>
        /// Last stat and max seen by Update. Both start at 0, so the first Update with nonzero
        /// values reruns UpdateBarFill.
        /// </summary>
        private int _previousCurrent;
        private int _previousMax;

        /// <summary>
        /// The fill area in pixels. The background and fill are stretched by setting their x scale
        /// to a pixel count, so this width is also the full fill scale.
        /// </summary>
        private int _barFillWidth;

        private int _leftBarCapTextureWidth;
        private int _rightBarCapTextureWidth;
        private TextBlock _number;
        private PositionAdjuster _barFillAnimator;

        /// <summary>
        /// The target width of the last change, used as the start of the next animation. A change
        /// arriving mid-animation starts from the previous target, not the displayed width.
        /// </summary>
        private float _currentBarFillWidth;

        private Color _color;
        public Color Color {
            get { return _color; }
            set {
                _color = value;
                _barFill.GetComponent<SpriteRenderer>().color = value;
            }
        }
        public bool Visible {
            get { return _barBackground.activeSelf; }
            set {
                if (_disposed)
                    return;
                _barBackground.SetActive(value);
                _barFill.SetActive(value);
                _leftBarCap.SetActive(value);
                _rightBarCap.SetActive(value);


                if (_number != null) {
                    _number.Visible = value;
                }

            }
        }

        public float BarFillAnimationDuration { get; set; }

        
        public HudBar(T owner, int x, int y, int z, int width, Func<T, int> stat, Func<T, int> maxStat, string barTextureName, Color fillColor, bool showNumber = false) {
            this.BarFillAnimationDuration = 0.25f;
            _x = x;
            _owner = owner;
            _stat = stat;
            _maxStat = maxStat;

            var leftTexture = ResourceUtility.LoadTexture("Menus", barTextureName + "_LeftCap");
            var rightTexture = ResourceUtility.LoadTexture("Menus", barTextureName + "_RightCap");

            var backgroundTexture = ResourceUtility.LoadTexture("Menus", barTextureName + "_Background");
            var fillTexture = ResourceUtility.LoadTexture("Menus", barTextureName + "_Fill");

            _leftBarCapTextureWidth = leftTexture.width;
            _rightBarCapTextureWidth = rightTexture.width;
            // For example, width 60 with 3 px caps on both sides leaves a 54 px fill area.
            _barFillWidth = width - _leftBarCapTextureWidth - _rightBarCapTextureWidth;

            _leftBarCap = SpriteUtility.CreateSprite(x, y, z, leftTexture);
            _barBackground = SpriteUtility.CreateSprite(x + _leftBarCapTextureWidth, y, z, backgroundTexture);
            _barBackground.transform.localScale = new Vector3(_barFillWidth, 1);
            _barFill = SpriteUtility.CreateSprite(x + _leftBarCapTextureWidth, y, z + 1, fillTexture);

            this._color = fillColor;
            _barFill.GetComponent<SpriteRenderer>().color = fillColor;
            
            _rightBarCap = SpriteUtility.CreateSprite(x + width - _rightBarCapTextureWidth, y, z, rightTexture);

            // Right-aligns the text with the fill area's right end, 5 px above the bar.
            if (showNumber)
                _number = new TextBlock((s) => _x + _barFillWidth + _leftBarCapTextureWidth - GameFont.MeasureStringWidth(s, GameFontType.MenuText), y - 5, z, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.OutlinedMenuText, true);

            _barFillAnimator = new PositionAdjuster();

            // Snaps the fill to the initial stats. A null owner or zero max leaves it as created.
            this.UpdateBarFill(false);
        }

        public void SetOwner(T owner) {
            _owner = owner;

            if (_owner != null)
                this.UpdateBarFill(false);
        }

        public void UpdateInstantly() {
            if (_disposed)
                return;
            this.UpdateBarFill(false);
        }

        public void Update() {
            if (_disposed)
                return;
            
            // Advances any running animation before the stats are checked, so it keeps playing
            // even on frames where the stats are unchanged.
            if (!_barFillAnimator.IsDone) {
                _barFillAnimator.Update();
                _barFill.transform.localScale = _barFillAnimator.CurrentPosition;
            }            

            var current = _stat(_owner);
            var max = _maxStat(_owner);
            if (_previousCurrent == current && _previousMax == max)
                return;

            _previousCurrent = current;
            UpdateBarFill(true);
            _previousMax = max;
        }

        private void AnimateBarFillChange(float currentFillWidth, float newFillWidth) {
            _barFillAnimator.Begin(new Vector2(currentFillWidth, 1), new Vector2(newFillWidth, 1), BarFillAnimationDuration);
        }

        private void UpdateBarFill(bool animateFillChange) {
            var totalWidth = _barFillWidth;

            // A null owner or a zero max leaves the fill, the text and _currentBarFillWidth
            // untouched.
            if (_owner == null)
                return;

            var statValue = _stat(_owner);
            var statMax = _maxStat(_owner);
            if (statMax == 0)
                return;
            // Truncates toward zero: 7 of 10 over a 54 px area gives 37.8, which becomes 37.
            var newFillWidth = (int)((((float) statValue) / (float) statMax) * totalWidth);
            
            if (animateFillChange) {
                AnimateBarFillChange(_currentBarFillWidth, newFillWidth);
            } else {
                _barFill.transform.localScale = new Vector3(newFillWidth, 1);
                // Restarts the animator at the new width with zero duration. This replaces any
                // animation still in progress, so later Update calls don't overwrite the snapped
                // scale.
                _barFillAnimator.Begin(new Vector3(newFillWidth, 1), new Vector3(newFillWidth, 1), 0);
            }

            _currentBarFillWidth = newFillWidth;

            if (_number == null)
                return;
            string statText = string.Format("{0}/{1}", statValue, statMax);
            _number.SetText(statText);
        }

        public void Dispose() {
            // Repeated calls are ignored.
            if (_disposed)
                return;
            _disposed = true;
            
            GameObject.Destroy(_barBackground);
            GameObject.Destroy(_barFill);
            GameObject.Destroy(_leftBarCap);
            GameObject.Destroy(_rightBarCap);

            if (_number != null) {
                _number.Dispose();
            }
        }       
    }
}
