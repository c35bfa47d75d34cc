/*
 * Presents a left/right chooser: one option's text drawn between two arrow sprites, centered on a
 * point derived from the widest option so the arrows stay put as the text changes. SetOptions
 * builds the layout once from the constructor and SetPosition moves it later; both size the gap
 * from the widest option text. Update steps the index with wrap-around on Left, Right or a touch
 * Action press, plays the cursor sound and calls the optional change callback. The arrows turn
 * grayscale when there is at most one option or the control is disabled. The text color follows
 * the Active and Disabled flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Text;

using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public class SideScrollSelector<T> : ISelectableUIElement
    {
        public bool Active
        {
            get { return _active; }
            set
            {
                if (_active == value)
                    return;

                _active = value;
                UpdateColor();
            }
        }

        /// <summary>
        /// default(T) when there are no options.
        /// </summary>
        public T SelectedValue { get { return _options.Count != 0 ? _options[_selectedIndex].Value : default(T); } }

        public bool Disabled
        {
            get { return _disabled; }
            set
            {
                _disabled = value;
                // Same rule as in SetOptions: the arrows are gray with one option or fewer, or
                // when disabled.
                _leftArrow.GetComponent<SpriteRenderer>().material = (_options.Count <= 1 || _disabled)
                    ? GameScreen.Instance.GrayscaleMaterial
                    : GameScreen.Instance.DefaultSpriteMaterial;
                _rightArrow.GetComponent<SpriteRenderer>().material = (_options.Count <= 1 || _disabled)
                    ? GameScreen.Instance.GrayscaleMaterial
                    : GameScreen.Instance.DefaultSpriteMaterial;
                UpdateColor();
            }
        }

        public bool Visible
        {
            get { return _text.Visible; }

            set
            {
                _text.Visible = value;
                _leftArrow.SetActive(value);
                _rightArrow.SetActive(value);
            }
        }

        /// <summary>
        /// Stops the Action button from stepping the value on touch platforms.
        /// </summary>
        public bool DisableOkButton { get; set; }

        private bool _active;
        private int _selectedIndex;
        private List<UsableOption<T>> _options;
        private Texture2D _leftArrowTexture, _rightArrowTexture;
        private GameObject _leftArrow, _rightArrow;
        private TextBlock _text;
        private Color _fontColor;
        private readonly int _x, _y, _z;
        private readonly bool _centerOnX;
        private int _xPositionToCenterTextOn;
        private bool _disabled;
        private Action _onValueChanged;
        /// <summary>
        /// False while the constructor runs, so building the options never fires the change
        /// callback.
        /// </summary>
        private bool _initialized;

        public SideScrollSelector(int x, int y, int z, IEnumerable<UsableOption<T>> options, Color fontColor, bool centerOnX = false, bool noTextShadow = false, Action onValueChanged = null)
        {
            _x = x;
            _y = y;
            _z = z;
            _fontColor = fontColor;
            _centerOnX = centerOnX;
            _onValueChanged = onValueChanged;

            SetOptions(options, false, noTextShadow, false);

            _initialized = true;
        }

        private void UpdateColor()
        {
            // Priority is disabled and active, then disabled, then active, then the plain font
            // color.
            Color color = _disabled && _active
                ? GameFont.GetColor(Graphics.SystemColor.DisabledAndHighlighted)
                : _disabled
                    ? GameFont.GetColor(Graphics.SystemColor.ColorDisabled)
                    : _active
                        ? GameFont.GetColor(Graphics.SystemColor.Highlight)
                        : _fontColor;
            _text.SetColor(color);
        }

        public void Refresh()
        {
            UpdateColor();
        }

        private void SetOptions(IEnumerable<UsableOption<T>> options, bool maintainCurrentSelection, bool noTextShadow, bool canFireValueChangedEvent)
        {
            int nextXPosition = _x;

            // Captured before the list is replaced so a change of value can be detected
            // afterwards.
            T previousValue = _options != default(List<UsableOption<T>>) && _options.Count > 0
                ? SelectedValue
                : default(T);

            _options = options.ToList();

            // Don't select an index that doesn't exist.
            if (_selectedIndex > _options.Count && _selectedIndex > 0)
            {
                // The previous value is looked up only when the old index lies past the end of the
                // new list; otherwise the first option is selected.
                for (int i = 0; i < _options.Count; i++)
                {
                    if (_options[i].Value.Equals(previousValue))
                    {
                        _selectedIndex = i;
                        break;
                    }
                }
            }
            else
            {
                _selectedIndex = 0;
            }

            // Need to expand the length of the selected option in the middle
            int lengthPixels = 0;
            for (int i = 0; i < _options.Count; i++)
            {
                var length = GameFont.MeasureStringWidth(_options[i].Text, GameFontType.MenuText);

                if (length > lengthPixels)
                    lengthPixels = length;
            }
            // lengthPixels is the widest option in MenuText plus 16 pixels, and the text slot
            // between the arrows has this fixed width.
            lengthPixels += 16;

            // Textures are loaded only on the first layout, when no arrow exists yet.
            if (_leftArrow == default(GameObject))
            {
                _leftArrowTexture = ResourceUtility.LoadTexture("Menus", "LeftArrow");
                _rightArrowTexture = ResourceUtility.LoadTexture("Menus", "RightArrow");
            }

            const int padding = 4;

            if (_centerOnX)
            {
                // Centering shifts the start left by half the total width. Example: with an
                // 8-pixel arrow texture and a 40-pixel widest option, lengthPixels is 56 and the
                // total is 16 + 8 + 56 = 80. An x of 160 then starts the left arrow at 120,
                // centers the text on 120 + 8 + 4 + 28 = 160 and puts the right arrow at 192.
                nextXPosition -= (_leftArrowTexture.width * 2 + padding * 2 + lengthPixels) / 2;
            }

            _xPositionToCenterTextOn = nextXPosition + _leftArrowTexture.width + padding + lengthPixels / 2;

            if (_leftArrow != default(GameObject))
            {
                // Existing arrows are moved in world units, 16 pixels per unit, keeping their Y.
                _leftArrow.transform.position = new Vector3(nextXPosition * .0625f, _leftArrow.transform.position.y);
            }
            else
            {
                _leftArrow = SpriteUtility.CreateSprite(nextXPosition, _y, _z, _leftArrowTexture);
            }

            nextXPosition += _leftArrowTexture.width + padding;
            // The X function recenters the text on _xPositionToCenterTextOn for each string it
            // draws.
            _text = new TextBlock(
                s => _xPositionToCenterTextOn - GameFont.MeasureStringWidth(s, GameFontType.MenuText, false) / 2,
                _y + 1,
                _z,
                String.Empty,
                _fontColor,
                GameFontType.MenuText,
                noTextShadow);

            nextXPosition += lengthPixels + padding;

            if (_rightArrow != default(GameObject))
            {
                _rightArrow.transform.position = new Vector3(nextXPosition * .0625f, _leftArrow.transform.position.y);
            }
            else
            {
                _rightArrow = SpriteUtility.CreateSprite(nextXPosition, _y, _z, _rightArrowTexture);
            }

            _leftArrow.GetComponent<SpriteRenderer>().material = (_options.Count <= 1 || Disabled)
                                                                     ? GameScreen.Instance.GrayscaleMaterial
                                                                     : GameScreen.Instance.DefaultSpriteMaterial;
            _rightArrow.GetComponent<SpriteRenderer>().material = (_options.Count <= 1 || Disabled)
                                                                      ? GameScreen.Instance.GrayscaleMaterial
                                                                      : GameScreen.Instance.DefaultSpriteMaterial;

            UpdatedSelectedText();
            if (!_initialized)
                return;

            if (!canFireValueChangedEvent)
                return;

            // Fires when the list became empty with a non-null previous value, or when the
            // selected value differs from the previous one.
            if (_options.Count == 0 && previousValue != null
                || _selectedIndex < _options.Count && !SelectedValue.Equals(previousValue))
            {
                _onValueChanged.Invoke();
            }
        }

        /// <summary>
        /// Repeats the SetOptions layout at a new position. It converts pixels to world units with
        /// the same 16-per-unit scale and Y flip used for sprites, and offsets the arrows' Y by the
        /// arrow texture height.
        /// </summary>
        public void SetPosition(int x, int y)
        {
            int lengthPixels = 0;
            for (int i = 0; i < _options.Count; i++)
            {
                var length = GameFont.MeasureStringWidth(_options[i].Text, GameFontType.MenuText);

                if (length > lengthPixels)
                    lengthPixels = length;
            }
            lengthPixels += 16;

            const int padding = 4;

            if (_centerOnX)
            {
                x -= (_leftArrowTexture.width * 2 + padding * 2 + lengthPixels) / 2;
            }

            _leftArrow.transform.position = new Vector3(x * .0625f, (y + _leftArrowTexture.height) * -.0625f + 15);
            x += _leftArrowTexture.width + padding;

            _xPositionToCenterTextOn = x + lengthPixels / 2;
            _text.Y = y + 1;

            x += lengthPixels + padding;

            _rightArrow.transform.position = new Vector3(x * .0625f, (y + _leftArrowTexture.height) * -.0625f + 15);
        }

        /// <summary>
        /// Selects the first option equal to value. With no match the index is unchanged, yet the
        /// callback still fires when allowed, when it exists and once construction has finished.
        /// </summary>
        public void SetSelectedValue(T value, bool canFireValueChangedEvent = true)
        {
            for (int i = 0; i < _options.Count; i++)
            {
                if (_options[i].Value.Equals(value))
                {
                    _selectedIndex = i;
                    break;
                }
            }
            UpdatedSelectedText();

            if (canFireValueChangedEvent && _onValueChanged != default(Action) && _initialized)
            {
                _onValueChanged();
            }
        }

        private void UpdatedSelectedText()
        {
            var newText = (_options.Count == 0 ? String.Empty : _options[_selectedIndex].Text);
            _text.SetText(newText);
        }

        public void Update()
        {
            // Inactive or disabled selectors ignore input.
            if (!Active || Disabled)
                return;

            var previouslySelectedIndex = _selectedIndex;

            // Left moves to the next option and Right to the previous, both wrapping. On touch
            // platforms Action also steps back unless DisableOkButton is set.
            if (GameInput.Instance.IsTriggered(Input.GameButton.Left) || GameInput.Instance.IsRepeated(Input.GameButton.Left)) // [b] Left
            {
                _selectedIndex++;
                if (_selectedIndex >= _options.Count)
                    _selectedIndex = 0;
            }
            else if (GameInput.Instance.IsTriggered(Input.GameButton.Right) || GameInput.Instance.IsRepeated(Input.GameButton.Right) || //[a] Right
                (GameInput.Instance.IsTriggered(Input.GameButton.Action) && !DisableOkButton && PlatformSettings.EnableTouchInput))
            {
                _selectedIndex--;
                if (_selectedIndex < 0)
                    _selectedIndex = _options.Count - 1;
            }

            // Sound, text and callback only follow an actual index change, so a one-option list
            // stays silent.
            if (_selectedIndex != previouslySelectedIndex)
            {
                Audio.SoundEffects.PlayCursor();
                UpdatedSelectedText();

                if (_onValueChanged != default(Action))
                {
                    _onValueChanged();
                }
            }
        }

        public void Dispose()
        {
            _text.Dispose();
            UnityEngine.Object.Destroy(_leftArrow);
            UnityEngine.Object.Destroy(_rightArrow);
        }
    }
}
