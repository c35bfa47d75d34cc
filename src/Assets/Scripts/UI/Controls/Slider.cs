/*
 * Provides an integer slider: a label, optional min and max labels, a bar sprite with a movable
 * knob and a pulsing translucent highlight behind it. The value starts clamped to the given range.
 * Update moves it by one per Left or Right press or repeat, staying within range, playing a sound
 * and repositioning the knob. Active is forwarded to the label, which highlights itself. Visible
 * shows or hides every part, the highlight only while active.
 */
using System;

using Assets.Scripts.Text;

using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    /// <summary>
    /// Read-only view of the current value.
    /// </summary>
    public interface ISlider
    {
        int Value { get; }
    }

    public class Slider : ISelectableUIElement, ISlider
    {
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                _label.Active = value;
            }
        }

        public int Value { get; private set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                _slider.SetActive(_visible);
                _sliderBackground.SetActive(_visible);
                _label.Visible = _visible;
                _highlightCursor.SetActive(value && Active);
                
                if (_minLabel != null)
                    _minLabel.Visible = _visible;

                if (_maxLabel != null)
                    _maxLabel.Visible = _visible;
            }
        }

        private SelectableTextBlock _label;
        private TextBlock _minLabel, _maxLabel;
        private GameObject _sliderBackground;
        private GameObject _slider;
        private bool _active;
        private readonly int _minValue, _maxValue;
        private GameObject _highlightCursor;
        private bool _highlightCursorFadingIn;
        private bool _visible;
        private bool _showValueAsMaxLabel;

        public Slider(int x, int y, int minValue, int maxValue, int currentValue, string label, int labelWidth, string minLabel = "", string maxLabel = "", bool showValueAsMaxLabel = false)
        {
            _minValue = minValue;
            _maxValue = maxValue;
            _showValueAsMaxLabel = showValueAsMaxLabel;

            // Every part shares this base layer. The highlight is drawn at z + 4, between the bar
            // at z + 3 and the knob at z + 5.
            const int z = 32502;
            _label = new SelectableTextBlock(x, y, z, label, GameFont.GetColor(Graphics.SystemColor.ColorCritical));
            // Parts are laid out left to right: the label, a 4-pixel gap, the optional min label
            // plus 3 pixels, then the 80-pixel bar area, then the max label 3 pixels past it.
            x += labelWidth + 4;

            if (!String.IsNullOrEmpty(minLabel))
            {
                _minLabel = new TextBlock(x, y, z, minLabel, GameFont.GetColor(Graphics.SystemColor.ColorDefault));
                x += GameFont.MeasureStringWidth(minLabel, GameFontType.MenuText) + 3;
            }

            _sliderBackground = SpriteUtility.CreateSprite(x, y - 1, ResourceUtility.LoadTexture("Picture", "Slider Bar"), z: z + 3);
            _slider = SpriteUtility.CreateSprite(x - 1, y - 1, ResourceUtility.LoadTexture("Picture", "Slider Bar Slider"), z: z + 5);

            var blackPixelTexture = ResourceUtility.LoadTexture("Menus", "Pixel");
            _highlightCursor = SpriteUtility.CreateSprite(x + 2, y + 6, blackPixelTexture, z: z + 4); //Draw behind marker
            // A one-pixel texture scaled to 76 by 8 covers the track; it starts fully transparent
            // and Update fades it in and out.
            _highlightCursor.transform.localScale = new Vector3(76, 8, 1);
            _highlightCursorFadingIn = true;
            _highlightCursor.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);

            x += 80;

            // When showValueAsMaxLabel is set, the max label is created even without text, because
            // UpdateSliderPosition writes the value into it.
            if (!String.IsNullOrEmpty(maxLabel) || _showValueAsMaxLabel)
            {
                _maxLabel = new TextBlock(x + 3, y, z, maxLabel, GameFont.GetColor(Graphics.SystemColor.ColorDefault));
            }

            // Out-of-range starting values are clamped to the nearest bound.
            Value = currentValue;
            if (Value < _minValue)
                Value = _minValue;
            else if (Value > _maxValue)
                Value = _maxValue;
            
            UpdateSliderPosition();
        }

        /// <summary>
        /// Places the knob along a 74-pixel track in world units of 16 pixels. With range 0 to 10
        /// and Value 5, the offset is 5 * 7.4 = 37 pixels, or 2.3125 units, from one pixel inside
        /// the bar's left edge.
        /// </summary>
        private void UpdateSliderPosition()
        {
            const float sliderLength = 74; //pixels
            int range = _maxValue - _minValue;
            float length = (Value - _minValue) * (sliderLength / range) * .0625f;
            float left = _sliderBackground.transform.position.x + .0625f;

            if (_showValueAsMaxLabel)
            {
                _maxLabel.SetText(Value + "");
            }
            
            // The offset is never below one pixel, so at the minimum value the knob sits two
            // pixels into the bar.
            if (length < .0625f)
            {
                length = 0.0625f;
            }
            
            _slider.transform.position = new Vector3(left + length, _slider.transform.position.y, 1f);

        }

        public void Update()
        {
            if (!Active)
            {
                _highlightCursor.SetActive(false);
                return;
            }
            _highlightCursor.SetActive(true);
            Color colorTemp = _highlightCursor.GetComponent<SpriteRenderer>().color;
            float alpha = colorTemp.a;

            // Alpha rises or falls by 0.005 per call and reverses once it passes 0 or 0.2, so a
            // half cycle takes about 40 calls.
            alpha += _highlightCursorFadingIn ? .005f : - .005f;
            if (alpha < 0 || alpha > .2)
                _highlightCursorFadingIn = !_highlightCursorFadingIn;

            _highlightCursor.GetComponent<SpriteRenderer>().color = new Color(colorTemp.r, colorTemp.g, colorTemp.b, alpha);

            bool valueWasChanged = false;

            // Moves one step per press or key repeat. Left wins when both are held, and nothing
            // happens at the bounds.
            if (GameInput.Instance.IsTriggered(Input.GameButton.Left) || GameInput.Instance.IsRepeated(Input.GameButton.Left)) // [b] Left
            {
                if (Value > _minValue)
                {
                    Value--;
                    valueWasChanged = true;
                }
            }
            else if (GameInput.Instance.IsTriggered(Input.GameButton.Right) || GameInput.Instance.IsRepeated(Input.GameButton.Right)) // [a] Right
            {
                if (Value < _maxValue)
                {
                    Value++;
                    valueWasChanged = true;
                }
            }

            // The sound and knob move only follow an actual change.
            if (valueWasChanged)
            {
                Audio.SoundEffects.PlayDecision();
                UpdateSliderPosition();
            }
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(_slider);
            UnityEngine.Object.Destroy(_sliderBackground);
            UnityEngine.Object.Destroy(_highlightCursor);
            _label.Dispose();
            
            if (_minLabel != null)
                _minLabel.Dispose();

            if (_maxLabel != null)
                _maxLabel.Dispose();
        }
    }
}
