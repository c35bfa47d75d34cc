/*
 * Base class for scrolling list menus. A derived class fills ListItems through CreateContents, and
 * this class tracks the selected Index and the first visible index and moves them on directional
 * input. It scrolls the view by shifting every item's Y. When a move crosses the edge of the
 * visible rows, Scroll only records a distance and a duration. Update then applies that offset
 * over the following frames and ignores input until it is done. After each move, UpdateArrows
 * places the scrollbar marker and UpdateSelectedItem lets the derived class redraw its highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Input;
using Assets.Scripts.UI.Windows;
using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public abstract class ListWindow
    {
        /// <summary>
        /// Seconds an animated one-row scroll lasts; scrolls meant to look instant use 0.001
        /// instead.
        /// </summary>
        private const float SCROLL_INTERVAL = 0.075f;

        private float _scrollTimeRemaining;
        /// <summary>
        /// Unsigned pixels still to apply from the current scroll; _scrollDistance keeps the sign
        /// and the total.
        /// </summary>
        private int _scrollDistanceRemaining;
        private int _scrollDistance;
        private float _scrollInterval;
        private bool _active;
        private bool _visible;


        /// <summary>
        /// Set when a held key would step past either end, so wrapping to the other end needs a
        /// fresh press.
        /// </summary>
        private bool _repeatDisabledUntilNextTrigger;

        private Scrollbar _scrollbar;

        /// <summary>
        /// Called from the base constructor and from RefreshCurrentSelection; it must add the item
        /// displays to ListItems. When called from the constructor, the derived constructor body
        /// has not run yet, so fields assigned there are still at their defaults.
        /// </summary>
        protected abstract void CreateContents(int x, int y, int width, int zOffset);
        protected abstract void UpdateSelectedItem();
        protected int Index { get; set; }
        /// <summary>
        /// Index of the first item in the top visible row; MoveIndex changes it a whole row at a
        /// time.
        /// </summary>
        protected int FirstIndexShown { get; private set; }
        protected int Columns { get; private set; }
        protected List<IListItemDisplay> ListItems { get; private set; }

        public bool NoScrollbar { get; set; }

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                UpdateSelectedItem();
            }
        }

        public bool Visible
        {
            get { return _visible; }
            // Shows or hides the items and the scrollbar together; because it writes to
            // _scrollbar, it must not run before the constructor creates it.
            set
            {
                _visible = value;
                ListItems.ForEach(x => x.Visible = _visible);
                _scrollbar.ParentNotVisible = !_visible;
            }
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Z { get; private set; }
        public int Height { get; private set; }
        public int Width { get; private set; }

        /// <summary>
        /// Row height in pixels, taken from the first item. It falls back to 1 when the list is
        /// empty or the text has no height, so the divisions in MoveIndex and UpdateArrows never
        /// divide by zero.
        /// </summary>
        protected virtual int ItemHeight
        {
            get
            {
                var height = ListItems.FirstOrDefault();
                return height == null || height.TextHeight == 0 ? 1 : height.TextHeight;
            }
        }

        protected ListWindow(string name,
                             int columns,
                             int x,
                             int y,
                             int width,
                             int height,
                             int zOffset,
                             WindowCorner topLeft = WindowCorner.Bejeweled,
                             WindowCorner topRight = WindowCorner.Bejeweled,
                             WindowCorner bottomLeft = WindowCorner.Bejeweled,
                             WindowCorner bottomRight = WindowCorner.Bejeweled)
        {
            Columns = columns;
            Width = width;
            Height = height;
            X = x;
            Y = y;
            Z = 32501 + zOffset;

            ListItems = new List<IListItemDisplay>();

            // Contents come first, then the scrollbar, then Visible, because the Visible setter
            // needs the scrollbar.
            CreateContents(x, y, width, zOffset);
            _scrollbar = new Scrollbar(X, Y, Z, Width, Height, Height);
            ShowScrollbarIfNecessary();

            Visible = true;
            Active = true;
            UpdateSelectedItem();
            UpdateArrows();
        }

        public void ResetIndex()
        {
            Index = 0;
            FirstIndexShown = 0;
            _scrollDistanceRemaining = 0;
            _scrollTimeRemaining = 0;
            // Undoes any scroll by moving all items so the first one sits back at Y. For example,
            // with the first item at Y-32 the offset is -32, and every item's Y rises by 32.
            var listyOffset = ListItems.Count == 0 ? 0 : ListItems[0].Y - Y;
            for (var i = 0; i < ListItems.Count; i++)
                ListItems[i].Y -= listyOffset;
            UpdateSelectedItem();
            UpdateArrows();
        }

        public virtual void Update()
        {
            // While a scroll runs, each frame moves the items by the share matching the frame
            // time, then returns before reading input, so the selection cannot change mid-scroll.
            if (_scrollTimeRemaining > 0)
            {
                _scrollTimeRemaining -= GameTime.DeltaTime;
                if (_scrollTimeRemaining < 0)
                    _scrollTimeRemaining = 0;

                // Example: -16 pixels over 0.075 s with a 0.025 s frame gives (int)(-5.33) = -5.
                // The last step (time out, or a step larger than what is left) applies the whole
                // remainder with the original sign.
                int distance = (int)(GameTime.DeltaTime / _scrollInterval * _scrollDistance);
                if (Mathf.Abs(distance) > _scrollDistanceRemaining 
                    || _scrollTimeRemaining <= 0)
                    distance = _scrollDistance < 0 ? -_scrollDistanceRemaining : _scrollDistanceRemaining;

                _scrollDistanceRemaining -= Mathf.Abs(distance);
                
                ListItems.ForEach(i => i.Y += distance);
                return;
            }
            bool repeat = false;
            var moveAmount = 0;
            if (Active)
            {
                if (GameInput.Instance.IsRepeated(GameButton.Down) || GameInput.Instance.IsTriggered(GameButton.Down))
                {
                    repeat = GameInput.Instance.IsRepeated(GameButton.Down);
                    // In a multi-column list, Down moves a single item once the cursor is within
                    // the last Columns items. For example, with Columns 3, 10 items and Index 8,
                    // 10-8=2 <= 3, so the cursor moves to 9.
                    moveAmount = Columns > 1 && ListItems.Count - Index <= Columns ? 1 : Columns;
                }
                else if (GameInput.Instance.IsRepeated(GameButton.Up) || GameInput.Instance.IsTriggered(GameButton.Up))
                {
                    repeat = GameInput.Instance.IsRepeated(GameButton.Up);
                    moveAmount = -Columns;
                }
                else if (Columns > 1)
                {
                    if (GameInput.Instance.IsRepeated(GameButton.Left) || GameInput.Instance.IsTriggered(GameButton.Left))
                    {
                        repeat = GameInput.Instance.IsRepeated(GameButton.Left);
                        moveAmount = -1;
                    }
                    else if (GameInput.Instance.IsRepeated(GameButton.Right) || GameInput.Instance.IsTriggered(GameButton.Right))
                    {
                        repeat = GameInput.Instance.IsRepeated(GameButton.Right);
                        moveAmount = 1;
                    }
                }

                // A fresh press, or no key at all, clears the block so the next press can wrap.
                if (!repeat)
                    _repeatDisabledUntilNextTrigger = false;

                if (moveAmount != 0 && !_repeatDisabledUntilNextTrigger)
                {
                    // A held key that would leave the list stops here; only a fresh press reaches
                    // MoveIndex, which wraps.
                    if (repeat && (Index + moveAmount < 0 || Index + moveAmount >= ListItems.Count))
                    {
                        _repeatDisabledUntilNextTrigger = true;
                    }
                    else
                    {
                        MoveIndex(moveAmount);
                    }
                }
            }

            ListItems.ForEach(x => x.Update());
        }

        /// <summary>
        /// Moves the selection by amount and wraps at either end. Apart from wrapping, it scrolls
        /// one row per call. noScroll makes that scroll near-instant, and noSound skips the cursor
        /// sound.
        /// </summary>
        protected void MoveIndex(int amount, bool noScroll = false, bool noSound = false)
        {
            if (!ListItems.Any())
            {
                FirstIndexShown = 0;
                Index = 0;
                return;
            }
            else if (!noSound && amount != 0)
            {
                SoundEffects.PlayCursor();
            }

            // Whole rows that fit, times Columns; Height 100, ItemHeight 16 and Columns 2 give 6*2
            // = 12.
            int numShown = Height / ItemHeight * Columns;
            Index += amount;
            if (Index < 0)
            {
                Index = ListItems.Count - 1;
                if (numShown < ListItems.Count)
                {
                    // Wrapping to the last item shows the final page: rows in the list minus rows
                    // shown, counted in items. For example, 10 items, Columns 2 and numShown 6
                    // give (5-3)*2 = 4, and the items shift up by two rows.
                    FirstIndexShown = ((int)Mathf.Ceil((float)ListItems.Count / Columns) - numShown / Columns) * Columns;
                    int scrollAmount = (FirstIndexShown / Columns * ItemHeight) * -1;
                    Scroll(scrollAmount, 0.001f);
                }
            }
            else if (Index >= ListItems.Count)
            {
                // The rows above the view are read before FirstIndexShown is reset, so the items
                // scroll back by exactly that much.
                int scrollAmount = (int)Math.Floor((double)FirstIndexShown / Columns) * ItemHeight;
                Index = 0;
                FirstIndexShown = 0;
                if (numShown < ListItems.Count)
                {
                    Scroll(scrollAmount, 0.001f);
                }
            }
            else if (Index - FirstIndexShown >= numShown)
            {
                FirstIndexShown += Columns;
                Scroll(ItemHeight * -1, noScroll ? 0.001f : SCROLL_INTERVAL);
            }
            else if (Index < FirstIndexShown)
            {
                FirstIndexShown -= Columns;
                Scroll(ItemHeight, noScroll ? 0.001f : SCROLL_INTERVAL);
            }

            UpdateArrows();
            UpdateSelectedItem();
        }

        protected void UpdateArrows()
        {
            if (!_scrollbar.Visible)
                return;

            // Here a partly shown row counts, unlike in MoveIndex. The marker is 0 while Index is
            // within the first screen, 1 once Index reaches difference, and linear in between.
            int amountDisplayed = Mathf.CeilToInt((float)Height / ItemHeight) * Columns;
            int difference = ListItems.Count - amountDisplayed;
            float value;
            if (Index <= amountDisplayed)
            {
                value = 0;
            }
            else if (Index >= difference)
            {
                value = 1.0f;
            }
            else
            {
                value = (float)(Index - amountDisplayed) / difference;
            }

            _scrollbar.UpdateScrollMarkerPosition(value);
        }

        /// <summary>
        /// Only records the request, replacing any scroll still running; Update carries it out.
        /// </summary>
        private void Scroll(int distance, float duration)
        {
            _scrollInterval = duration;
            _scrollTimeRemaining = _scrollInterval;
            _scrollDistance = distance;
            _scrollDistanceRemaining = Mathf.Abs(_scrollDistance);
        }

        /// <summary>
        /// Disposes and drops all items and resets both indices; scroll state and item offsets are
        /// left as they are.
        /// </summary>
        public virtual void Clear()
        {
            ListItems.ForEach(x => x.Dispose());
            ListItems = new List<IListItemDisplay>();

            FirstIndexShown = 0;
            Index = 0;
        }

        public virtual void Dispose()
        {
            ListItems.ForEach(x => x.Dispose());
            _scrollbar.Dispose();
        }

        /// <summary>
        /// Rebuilds the items with a z offset of 0 and clamps Index to the new last item; the Index
        /// &gt; 0 test keeps an empty list at 0. Fresh items start unscrolled, so they are shifted
        /// by the rows above FirstIndexShown. The final Update applies that 0.001 s scroll at once
        /// when the frame time reaches that duration.
        /// </summary>
        public void RefreshCurrentSelection()
        {
            ListItems.ForEach(x => x.Dispose());
            ListItems = new List<IListItemDisplay>();
            CreateContents(X, Y, Width, 0);
            Visible = true;
            if (Index >= ListItems.Count && Index > 0)
                Index = ListItems.Count - 1;
            ShowScrollbarIfNecessary();

            int scrollAmount = (int)Math.Floor((double)FirstIndexShown / Columns) * ItemHeight * -1;
            Scroll(scrollAmount, 0.001f);

            Update();
        }

        /// <summary>
        /// The base version always hides the scrollbar, which also makes UpdateArrows return early.
        /// </summary>
        protected virtual void ShowScrollbarIfNecessary()
        {
            _scrollbar.Visible = false;
        }
    }
}
