/*
 * Shows a list of typed options inside a ListWindow, building one text item per option on a scroll
 * panel obtained from FontCanvasFactory. An option with an icon or a first quantity label gets an
 * icon-and-quantities item instead of a plain one. The option list in _options and the display
 * items in ListItems share indices, so every per-option setter writes the model and then repaints
 * the matching item. Selection is tracked both as the base Index and as SelectedOption;
 * UpdateSelectedItem reconciles them by repainting the old item in its normal color and
 * highlighting the option at Index while the window is active. Update and SetOptions skip over
 * options marked unselectable in the direction the cursor moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Windows;

using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    /// <summary>
    /// Generic over the value carried by each option; SelectedValue returns that value, or
    /// default(T) when nothing is selected.
    /// </summary>
    public class OptionListWindow<T> : ListWindow
    {
        /// <summary>
        /// Subtracted from the window width in CreateListItem before that width is split into
        /// columns, reserving that many pixels on the right.
        /// </summary>
        private const int DEFAULT_ITEM_HEIGHT = 16;

        public enum CursorType
        {
            ArrowPointingRight
        }

        public GameFontType Font { get; set; }
        protected UsableOption<T> SelectedOption { get; set; }
        /// <summary>
        /// Both selection properties fall back to an empty string or default(T) when no option is
        /// selected, for example after Clear or on an empty list.
        /// </summary>
        public string SelectedText => SelectedOption == default(UsableOption<T>) ? "" : SelectedOption.Text;
        public T SelectedValue => SelectedOption == default(UsableOption<T>) ? default(T) : SelectedOption.Value;
        public int SelectedIndex => Index;
        public List<UsableOption<T>> Options => _options;
        protected override int ItemHeight => _itemHeight;

        public int PaddingBetweenColumns { get; set; }

        /// <summary>
        /// Parallel to ListItems, so the item at position i displays _options[i]; null until
        /// SetOptions is first called, which CreateContents checks for.
        /// </summary>
        private List<UsableOption<T>> _options;
        private int _itemHeight;
        /// <summary>
        /// Parent of every item built by CreateListItem; handed back to FontCanvasFactory in
        /// Dispose.
        /// </summary>
        private GameObject _scrollListContentsPanel;

        public OptionListWindow(string name, int columns, int x, int y, int width, int height, int zOffset, int itemHeight = 16, WindowCorner topLeft = WindowCorner.Bejeweled, WindowCorner topRight = WindowCorner.Bejeweled, WindowCorner bottomLeft = WindowCorner.Bejeweled, WindowCorner bottomRight = WindowCorner.Bejeweled) : base(name, columns, x, y, width, height, zOffset, topLeft, topRight, bottomLeft, bottomRight)
        {
            // The panel's layer is the 32501 base plus the window's z offset.
            _scrollListContentsPanel = FontCanvasFactory.GetScrollPanel(32501 + zOffset);
            Font = GameFontType.ListText;

            // Moving the top up 3 pixels here and adding 2 to the height below makes the panel
            // slightly larger than the window it sits in.
            y -= 3;

            // Apply additional height
            height += 2;

            // Resize the panel
            RectTransform rt = _scrollListContentsPanel.GetComponent<RectTransform>();
            // Offsets are in doubled units against a 640 by 480 canvas, measured in from its
            // bottom-left and top-right corners. For x 10, y 20, width 100 and height 50 (17 and
            // 52 after adjustment), offsetMin is (20, 342) and offsetMax is (-420, -34).
            rt.offsetMin = new Vector2(x * 2, 480 - (height * 2 + y * 2));
            rt.offsetMax = new Vector2((640 - (width * 2 + x * 2)) * -1, y * 2 * -1);

            _itemHeight = itemHeight;
            PaddingBetweenColumns = 8;
        }

        /// <summary>
        /// The cursor type is not passed on; this overload always builds a single-column list.
        /// </summary>
        public OptionListWindow(string name, CursorType cursorType, int x, int y, int width, int height, int zOffset, int itemHeight, WindowCorner topLeft, WindowCorner topRight, WindowCorner bottomLeft, WindowCorner bottomRight)
            : this(name, 1, x, y, width, height, zOffset, itemHeight, topLeft, topRight, bottomLeft, bottomRight)
        {
        }

        /// <summary>
        /// Replaces the option and its display item at index, disposing the old item first. Setting
        /// SelectedOption to the new option lets UpdateSelectedItem paint the new item in its
        /// normal color. It then re-derives the selection from Index and highlights that item if
        /// the window is active.
        /// </summary>
        public void OverwriteOption(int index, UsableOption<T> newOption)
        {
            _options[index] = newOption;
            ListItems[index].Dispose();
            TextBlock newItem = CreateListItem(index);
            ListItems[index] = (IListItemDisplay)newItem;

            SelectedOption = newOption;
            UpdateSelectedItem();
        }

        /// <summary>
        /// Returns early when the color is unchanged. Only the item under the cursor shows its
        /// highlight color, so other items need no repaint; they use the stored value when the
        /// cursor reaches them.
        /// </summary>
        public void SetOptionHighlightColor(int optionIndex, SystemColor color)
        {
            if (_options[optionIndex].HighlightedColor == color)
                return;

            _options[optionIndex].HighlightedColor = color;

            if (Index == optionIndex)
            {
                TextBlock listItem = (TextBlock)ListItems[optionIndex];
                listItem.SetColor(GameFont.GetColor(color));
            }
        }

        /// <summary>
        /// Comparison and storage use the converted Color, so two SystemColor values that map to
        /// the same color count as unchanged.
        /// </summary>
        public void SetOptionTextColor(int optionIndex, SystemColor color)
        {
            if (_options[optionIndex].Color == GameFont.GetColor(color))
                return;

            _options[optionIndex].Color = GameFont.GetColor(color);

            ((TextBlock)ListItems[optionIndex]).SetText(_options[optionIndex].Text, color);

            // SetText draws the text in the normal color, so the item under the cursor gets its
            // highlight color back here.
            if (Index == optionIndex)
                ((TextBlock)ListItems[optionIndex]).SetColor(GameFont.GetColor(_options[optionIndex].HighlightedColor));
        }

        /// <summary>
        /// Requires the item at optionIndex to be an IconTextBlock, which CreateListItem builds
        /// only when the option had an icon or a first quantity label. The item under the cursor
        /// stays highlighted on screen while the new normal color is stored. A null or empty
        /// quantity leaves that label unchanged.
        /// </summary>
        public void SetOptionProperties(int optionIndex, string quantity1, string quantity2, string quantity3, SystemColor color)
        {
            _options[optionIndex].Color = GameFont.GetColor(color);
            ((IconTextBlock)ListItems[optionIndex]).SetColor(GameFont.GetColor(optionIndex == Index ? _options[optionIndex].HighlightedColor : color));

            if (!string.IsNullOrEmpty(quantity1))
            {
                _options[optionIndex].QuantityLabel1 = quantity1;
                ((IconTextBlock)ListItems[optionIndex]).SetQuantityLabel1Text(quantity1);
            }

            if (!string.IsNullOrEmpty(quantity2))
            {
                _options[optionIndex].QuantityLabel2 = quantity2;
                ((IconTextBlock)ListItems[optionIndex]).SetQuantityLabel2Text(quantity2);
            }

            if (!string.IsNullOrEmpty(quantity3))
            {
                _options[optionIndex].QuantityLabel3 = quantity3;
                ((IconTextBlock)ListItems[optionIndex]).SetQuantityLabel3Text(quantity3);
            }
        }

        /// <summary>
        /// Updates quantity 2 text for the currently selected item.
        /// </summary>
        public void SetSelectedItemQuantity2Text(string text)
        {
            if (SelectedOption == null)
                return;

            // Plain TextBlock items have no quantity labels, so they are left alone.
            if (!(ListItems[Index] is IconTextBlock))
                return;

            ((IconTextBlock)ListItems[Index]).SetQuantityLabel2Text(text);
        }

        public void SetSelectedOptionDefaultColor(SystemColor color)
        {
            if (SelectedOption == null)
                return;

            // Changes only the normal color; UpdateSelectedItem then paints the highlight over it
            // again while the window is active.
            SelectedOption.Color = GameFont.GetColor(color);
            ListItems[_options.IndexOf(SelectedOption)].SetColor(GameFont.GetColor(color));
            UpdateSelectedItem();
        }

        public override void Clear()
        {
            base.Clear();
            // Cleared so that UpdateSelectedItem does not try to repaint an item of the old list.
            SelectedOption = null;
        }

        /// <summary>
        /// Rebuilds all display items from a copy of options and puts the cursor at startingIndex.
        /// If that option is unselectable, the cursor moves down, wrapping, to the next selectable
        /// one.
        /// </summary>
        public void SetOptions(IEnumerable<UsableOption<T>> options, int startingIndex = 0)
        {
            Clear();

            _options = new List<UsableOption<T>>(options);
            // CreateContents lays items out from the window's own X, Y and Width and does not use
            // these arguments.
            CreateContents(X, Y, Width, Z - 32501);
            ShowScrollbarIfNecessary();

            Index = startingIndex;
            UpdateSelectedItem();

            if (SelectedOption != null && SelectedOption.Unselectable)
                SelectFirstUsableOption(true, false);

            UpdateArrows();
        }

        /// <summary>
        /// The previous item is first returned to its normal color; the bounds check covers an
        /// Index left beyond a shortened list. index itself must lie inside _options, or the
        /// indexer throws.
        /// </summary>
        public void SetSelectedIndex(int index)
        {
            if (SelectedOption != null && SelectedIndex < _options.Count)
                ListItems[SelectedIndex].SetColor(SelectedOption.Color);

            Index = index;
            SelectedOption = _options[index];
            UpdateSelectedItem();
        }

        /// <summary>
        /// Searches from the current option in the pressed direction, wrapping once around the
        /// list, then moves the cursor by the difference in positions through MoveIndex. Example:
        /// with options A, B (unselectable), C, B current and down pressed, the result is C and
        /// MoveIndex(1). With neither direction pressed nothing moves; when every option is
        /// unselectable the selection is cleared.
        /// </summary>
        private void SelectFirstUsableOption(bool downWasPressed, bool upWasPressed)
        {
            if (_options.All(x => x.Unselectable))
            {
                SelectedOption = null;
                return;
            }

            UsableOption<T> optionToSelect = null;

            if (downWasPressed)
            {
                for (int i = _options.IndexOf(SelectedOption) ; i < _options.Count ; i++)
                {
                    if (_options[i].Unselectable == false)
                    {
                        optionToSelect = _options[i];
                        break;
                    }
                }

                if (optionToSelect == null)
                {
                    // Wraps to the start and stops before the current option.
                    for (int i = 0 ; i < _options.IndexOf(SelectedOption) ; i++)
                    {
                        if (_options[i].Unselectable == false)
                        {
                            optionToSelect = _options[i];
                            break;
                        }
                    }
                }
            }
            else if (upWasPressed)
            {
                for (int i = _options.IndexOf(SelectedOption); i >= 0; i--)
                {
                    if (_options[i].Unselectable == false)
                    {
                        optionToSelect = _options[i];
                        break;
                    }
                }

                if (optionToSelect == null)
                {
                    // Wraps to the end and searches back down to the current option.
                    for (int i = _options.Count - 1; i >= _options.IndexOf(SelectedOption); i--)
                    {
                        if (_options[i].Unselectable == false)
                        {
                            optionToSelect = _options[i];
                            break;
                        }
                    }
                }
            }

            if (optionToSelect == null)
                return;

            MoveIndex(_options.IndexOf(optionToSelect) - _options.IndexOf(SelectedOption));
        }

        public override void Update()
        {
            // The selection before base.Update runs; a different one afterwards means the cursor
            // moved this frame.
            UsableOption<T> temp = SelectedOption;

            base.Update();

            if (SelectedOption == temp)
                return;

            // Only a move onto an unselectable option needs correcting, in the direction of the
            // held Up or Down button.
            if (SelectedOption.Unselectable == false)
                return;

            bool downWasTriggered = GameInput.Instance.IsRepeated(Input.GameButton.Down) || GameInput.Instance.IsTriggered(Input.GameButton.Down);
            bool upWasTriggered = GameInput.Instance.IsRepeated(Input.GameButton.Up) || GameInput.Instance.IsTriggered(Input.GameButton.Up);
            SelectFirstUsableOption(downWasTriggered, upWasTriggered);
        }

        protected override void CreateContents(int x, int y, int width, int zOffset)
        {
            if (Options == null)
                return;

            for (int i = 0; i < _options.Count; i++)
            {
                ListItems.Add((IListItemDisplay)CreateListItem(i));
            }
        }

        /// <summary>
        /// Items are laid out row by row, with column index % Columns and row index / Columns. With
        /// Width 176, 2 columns and padding 8, the column width is 80, so item 3 sits at X + 80 + 8
        /// / 2 = X + 84 and Y + ItemHeight.
        /// </summary>
        private TextBlock CreateListItem(int index)
        {
            var width = (Width - DEFAULT_ITEM_HEIGHT) / Columns;
            var x = X + index % Columns * width + index % Columns * PaddingBetweenColumns / 2;
            var y = Y + index / Columns * ItemHeight;

            // Each quantity color falls back to the option's normal color when unset.
            if (_options[index].Icon != null || !string.IsNullOrEmpty(_options[index].QuantityLabel1))
                return new IconTextBlock(
                    x,
                    y,
                    Z + 1,
                    _options[index].Text,
                    _options[index].Color,
                    Font,
                    _options[index].Icon,
                    false,
                    _options[index].QuantityLabel1,
                    _options[index].QuantityLabel1Width,
                    _options[index].QuantityLabel2,
                    _options[index].QuantityLabel2Width,
                    _options[index].QuantityLabel3,
                    _options[index].QuantityLabel3Width,
                    _options[index].Quantity1Color.HasValue ? GameFont.GetColor(_options[index].Quantity1Color.Value) : _options[index].Color,
                    _options[index].Quantity2Color.HasValue ? GameFont.GetColor(_options[index].Quantity2Color.Value) : _options[index].Color,
                    _options[index].Quantity3Color.HasValue ? GameFont.GetColor(_options[index].Quantity3Color.Value) : _options[index].Color,
                    _scrollListContentsPanel);

            return new TextBlock(
                x,
                y,
                Z + 1,
                _options[index].Text,
                _options[index].Color,
                Font,
                false, _scrollListContentsPanel);
        }

        /// <summary>
        /// Repaints the previously selected item in its normal color, then takes SelectedOption
        /// from Index. An empty list or an Index past the end leaves nothing selected. The
        /// highlight is drawn only while the window is Active.
        /// </summary>
        protected override void UpdateSelectedItem()
        {
            if (SelectedOption != null)
            {
                var index = _options.IndexOf(SelectedOption);

                if (index >= 0)
                    ListItems[index].SetColor(SelectedOption.Color);
            }

            if (ListItems == null || _options == null || ListItems.Count == 0 || Index >= _options.Count)
            {
                SelectedOption = null;
                return;
            }

            SelectedOption = _options[Index];
            
            if (SelectedOption != null && Active)
                ListItems[_options.IndexOf(SelectedOption)].SetColor(GameFont.GetColor(SelectedOption.HighlightedColor));
        }

        public override void Dispose()
        {
            base.Dispose();
            // The scroll panel is handed back to the factory after the base class has disposed the
            // items.
            FontCanvasFactory.ReleaseScrollPanel(_scrollListContentsPanel);
        }
    }
}
