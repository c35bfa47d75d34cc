/*
 * A toggle control made of an optional text label, a box sprite, a checkmark sprite and a pulsing
 * highlight. The constructor lays out the label first and places the box after it. Update is meant
 * to run every frame: while Active, it pulses the highlight's alpha and flips Value when the
 * Action button is triggered, then plays a sound and calls OnChanged.
 * SetValueWithoutTriggeringEvents changes the state from code with no sound and no callback.
 * Visible shows or hides every part and keeps the checkmark tied to Value. Dispose destroys the
 * three sprites and the label.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Menus;
using System;
using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public class Checkbox : ISelectableUIElement
    {
        public Action OnChanged;

        public bool Value { get; private set; }

        private SelectableTextBlock _label;
        private GameObject _checkbox, _checkmark, _highlightCursor;
        /// <summary>
        /// True while the highlight alpha is rising and false while it is falling; Update flips it
        /// at the ends of the pulse.
        /// </summary>
        private bool _highlightCursorFadingIn;

        private bool _active;
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;

                if (_label != null)
                {
                    _label.Active = value;
                }
                _highlightCursor.SetActive(value && Active);
            }
        }

        private bool _visible;
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;

                _checkbox.SetActive(value);
                // The checkmark appears only when the control is visible and checked.
                _checkmark.SetActive(value && Value);
                _highlightCursor.SetActive(value && Active);

                if (_label != null)
                {
                    _label.Visible = value;
                }
            }
        }

        public Checkbox(
            int x,
            int y,
            bool currentValue,
            string label,
            int labelWidth,
            int z = 32502,
            Color? color = null,
            bool noTextShadow = false)
        {
            Value = currentValue;

            // Make the Label
            if (!String.IsNullOrEmpty(label))
            {
                _label = new SelectableTextBlock(
                    x,
                    y,
                    z,
                    label,
                    color.HasValue ? color.Value : GameFont.GetColor(SystemColor.ColorCritical),
                    GameFontType.MenuText,
                    noTextShadow);

                // The box follows the label by labelWidth plus 4 pixels. Without a label the box
                // sits at the given x.
                x += labelWidth + 4; // pixel padding
            }

            y -= 2; // move it up by two pixels

            Texture2D checkboxTexture = ResourceUtility.LoadTexture("Menus", "Checkbox");
            _checkbox = SpriteUtility.CreateSprite(x, y, z + 1, checkboxTexture);
            _checkmark = SpriteUtility.CreateSprite(x + 1, y + 1, z + 2, ResourceUtility.LoadTexture("Menus", "Check"));
            Texture2D cursorTexture = ResourceUtility.LoadTexture("Menus", "Pixel");
            // The highlight is a one-pixel texture scaled to 11 wide and half the box height,
            // centered vertically on the box. For example, a box 10 pixels tall gives a highlight
            // 5 tall placed at y + 4.
            _highlightCursor = SpriteUtility.CreateSprite(x, y + checkboxTexture.height / 2 - 1, cursorTexture, null, z, "", 1.0f);
            _highlightCursor.transform.localScale = new Vector3(11f, checkboxTexture.height / 2, 1f);

            _checkmark.SetActive(Value);

            _highlightCursorFadingIn = true;
            // The highlight starts fully transparent and fades in on the first active Update.
            _highlightCursor.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
        }

        public void SetValueWithoutTriggeringEvents(bool value)
        {
            Value = value;
            _checkmark.SetActive(value);
        }

        public void Update()
        {
            if (!Active)
            {
                return;
            }

            _highlightCursor.SetActive(true);
            Color highlightColor = _highlightCursor.GetComponent<SpriteRenderer>().color;
            // Alpha moves 0.005 per Update call, not scaled by elapsed time. Direction flips only
            // after the value leaves 0 to 0.2, and that overshoot is still applied for one frame:
            // 0.2 + 0.005 gives 0.205, after which it falls. Each half of the pulse lasts about 40
            // calls.
            float newOpacity = highlightColor.a + (_highlightCursorFadingIn ? 0.005f : -0.005f);
            if (newOpacity < 0 || newOpacity > 0.2)
            {
                _highlightCursorFadingIn = !_highlightCursorFadingIn;
            }

            _highlightCursor.GetComponent<SpriteRenderer>().color = new Color(highlightColor.r, highlightColor.g, highlightColor.b, newOpacity);

            // Only a fresh press toggles the box, so holding the button does not flip it every
            // frame.
            if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                Value = !Value;
                _checkmark.SetActive(Value);
                SoundEffects.PlayDecision();

                if (OnChanged != null)
                {
                    OnChanged();
                }
            }
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(_checkbox);
            UnityEngine.Object.Destroy(_checkmark);
            UnityEngine.Object.Destroy(_highlightCursor);
            if (_label != null)
            {
                _label.Dispose();
            }
        }
    }
}
