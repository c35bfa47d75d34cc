/*
 * Shows a scrollable column of PlaythroughFileWindow entries, three at a time, and moves a
 * selection through them with the Up and Down buttons. The constructor reparents every entry under
 * one list parent and adds black bars, two bobbing arrow sprites and a highlight cursor. It then
 * selects the starting index without animation. Update must run each frame: it animates the arrows
 * and cursor, plays out any pending scroll through a PositionAdjuster, and reads input only once
 * that scroll is done. UpdateIndex is where the selection moves, recomputing the first visible
 * row, list offset, arrows and cursor together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Graphics;
using Assets.Scripts.UI.Controls;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Serialization
{
    public class PlaythroughWindowList
    {
        /// <summary>
        /// Null until an index inside the list is selected, so it stays null for an empty list.
        /// </summary>
        public PlaythroughFileWindow SelectedSaveFile { get; private set; }
        /// <summary>
        /// True while a scroll started by UpdateIndex is still running; Update ignores input during
        /// that time.
        /// </summary>
        public bool IsScrolling => !_listPositionAdjuster.IsDone;

        private const int PAGE_SIZE = 3;
        private const float SCROLL_INTERVAL = 0.1f;
        private const float TIME_PER_DOWN_ARROW_FRAME = 0.4f;

        /// <summary>
        /// The arrows signal entries hidden above the first visible row or below the last of the
        /// PAGE_SIZE rows.
        /// </summary>
        private bool ShowUpArrow => _currentTopIndex > 0;
        private bool ShowDownArrow => _currentTopIndex + PAGE_SIZE < _saveFileList.Count;

        private int _currentTopIndex = 0;
        private int _selectedSaveFileIndex;

        private List<PlaythroughFileWindow> _saveFileList;

        private GameObject _listParent;
        private GameObject _downArrowSprite;
        private GameObject _upArrowSprite;
        private bool _disposed;
        /// <summary>
        /// Height of one entry, taken from the first window and used as the scroll step for every
        /// row; it falls back to 24 when there are no entries.
        /// </summary>
        private int _saveWindowHeight;

        private PositionAdjuster _listPositionAdjuster = new PositionAdjuster();
        private float _topY;
        private GameObject _topBar;
        private GameObject _bottomBar;
        private HighlightCursor _cursor;
        private float _timeUntilArrowMove;
        /// <summary>
        /// Signed step, +1 or -1, for the next arrow bob; the two arrows start with opposite signs,
        /// so they move in opposite directions.
        /// </summary>
        private int _nextDownArrowPositionChange;
        private int _nextUpArrowPositionChange;

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                _saveFileList.ForEach(x => x.Visible = value);

                _topBar.SetActive(value);
                _bottomBar.SetActive(value);

                _upArrowSprite.SetActive(ShowUpArrow);
                _downArrowSprite.SetActive(ShowDownArrow);

                _cursor.Visible = value;
            }
        }

        private bool _visible;

        public PlaythroughWindowList(int z, int selectedIndex, List<PlaythroughFileWindow> playthroughWindows)
        {
            _saveFileList = playthroughWindows;
            _selectedSaveFileIndex = selectedIndex;
            _saveWindowHeight = playthroughWindows.Count > 0 ? playthroughWindows[0].Height : 24;
            // Opaque black bars at z + 10 cover y 0–15 and from 224 down; the list's top is placed
            // at 15, just below the top bar.
            _topBar = TransitionManager.CreateAlphaWindow(0, 0, 320, 15, new Color(0f, 0f, 0f, 1f), z + 10);
            _bottomBar = TransitionManager.CreateAlphaWindow(0, 224, 320, 50, new Color(0f, 0f, 0f, 1f), z + 10);

            _topY = 15;

            _listParent = new GameObject {name = "Save List Parent"};
            // The parent's y is _topY scaled by 0.0625; UpdateIndex applies the same scaling when
            // it shifts the list.
            _listParent.transform.position = new Vector3(0, _topY * 0.0625f);

            foreach (var saveFile in playthroughWindows)
            {
                saveFile.GameObject.transform.SetParent(_listParent.transform);
            }

            var arrowSheet = ResourceUtility.LoadTexture("System", "system3");
            _downArrowSprite = SpriteUtility.CreateSprite(152, 228, arrowSheet, new Rect(40, 56, 16, 8), z + 11, "");
            _upArrowSprite = SpriteUtility.CreateSprite(152, 3, arrowSheet, new Rect(40, 64, 16, 8), z + 11, "");
            _timeUntilArrowMove = TIME_PER_DOWN_ARROW_FRAME;

            _nextDownArrowPositionChange = 1;
            _nextUpArrowPositionChange = -1;

            var cursorX = 2;
            // The cursor spans the full width less 2 on each side and one entry's height less 2;
            // its y of 17 matches the offset UpdateIndex uses.
            _cursor = new HighlightCursor(cursorX, 15 + cursorX, z + 12, 320 - cursorX * 2, _saveWindowHeight - cursorX,
                0.2f, SCROLL_INTERVAL, .0025f);

            // For example, selectedIndex 5 gives 3 here. UpdateIndex then recomputes the top from
            // this value and, with scrollInstantly, jumps the list there without animating.
            _currentTopIndex = (selectedIndex > PAGE_SIZE ? selectedIndex - PAGE_SIZE + 1 : 0);

            UpdateIndex(selectedIndex, true);
        }

        private void UpdateIndex(int newIndex, bool scrollInstantly = false)
        {
            if (SelectedSaveFile != null)
            {
                SelectedSaveFile.Highlighted = false;
            }

            // Keeps the selection inside the PAGE_SIZE visible rows. Moving above the top makes it
            // the top, and reaching the last visible row makes it the last. With top 0, index 2
            // leaves top at 0, while index 3 moves it to 1. Moving back to 0 from top 1 resets top
            // to 0.
            _currentTopIndex =
                newIndex < _currentTopIndex
                    ? newIndex
                    : newIndex >= _currentTopIndex + PAGE_SIZE - 1
                        ? newIndex - PAGE_SIZE + 1
                        : _currentTopIndex;

            // Each hidden row raises the parent by one entry height: with height 60 and top 2, y =
            // (15 + 120) * 0.0625 = 8.4375.
            var targetPosition = new Vector2(_listParent.transform.position.x,
                (_topY + _saveWindowHeight * _currentTopIndex) * 0.0625f);

            if (scrollInstantly)
            {
                _listParent.transform.position = targetPosition;
            }
            else
            {
                // An animated scroll is applied in Update, which copies the adjuster's position
                // each frame until it reports done.
                _listPositionAdjuster.Begin(_listParent.transform.position, targetPosition, SCROLL_INTERVAL);
            }

            _selectedSaveFileIndex = newIndex;

            // An out-of-range index, such as 0 on an empty list, updates the index but leaves
            // SelectedSaveFile holding its previous value, now unhighlighted.
            if (_selectedSaveFileIndex < _saveFileList.Count)
            {
                SelectedSaveFile = _saveFileList[_selectedSaveFileIndex];
                SelectedSaveFile.Highlighted = true;
            }

            _upArrowSprite.SetActive((ShowUpArrow));
            _downArrowSprite.SetActive((ShowDownArrow));

            // The cursor follows the selected row's slot on screen: height 60, selected 4 and top
            // 2 give 17 + 120 = 137.
            _cursor.SetPosition(2, 17 + _saveWindowHeight * (_selectedSaveFileIndex - _currentTopIndex));
        }

        public void Update()
        {
            if (_disposed)
            {
                return;
            }

            // The bob timer only runs while at least one arrow is shown.
            if (_downArrowSprite.activeSelf || _upArrowSprite.activeSelf)
            {
                _timeUntilArrowMove -= GameTime.DeltaTime;

                if (_timeUntilArrowMove <= 0)
                {
                    _timeUntilArrowMove = TIME_PER_DOWN_ARROW_FRAME;
                    
                    // Each tick nudges both arrows by 0.0625 and then flips each step's sign, so
                    // after two ticks both arrows are back at their start.
                    _downArrowSprite.transform.position = new Vector3(_downArrowSprite.transform.position.x, _downArrowSprite.transform.position.y + _nextDownArrowPositionChange * 0.0625f);
                    _upArrowSprite.transform.position = new Vector3(_upArrowSprite.transform.position.x, _upArrowSprite.transform.position.y + _nextUpArrowPositionChange * 0.0625f);

                    _nextDownArrowPositionChange = _nextDownArrowPositionChange == 1 ? -1 : 1;
                    _nextUpArrowPositionChange = _nextUpArrowPositionChange == 1 ? -1 : 1;
                }
            }

            _cursor.Update();

            // Returning here while scrolling keeps a new move from starting mid-scroll.
            if (!_listPositionAdjuster.IsDone)
            {
                _listPositionAdjuster.Update();
                _listParent.transform.position = _listPositionAdjuster.CurrentPosition;
                return;
            }

            // Down is checked first, so it wins when both buttons register. Movement stops at
            // either end, with no wrap-around and no sound.
            if (GameInput.Instance.IsTriggered(Input.GameButton.Down) ||
                GameInput.Instance.IsRepeated(Input.GameButton.Down))
            {
                if (_selectedSaveFileIndex + 1 < _saveFileList.Count)
                {
                    SoundEffects.PlayCursor();
                    UpdateIndex(_selectedSaveFileIndex + 1);
                }
            }
            else if (GameInput.Instance.IsTriggered(Input.GameButton.Up) ||
                     GameInput.Instance.IsRepeated(Input.GameButton.Up))
            {
                if (_selectedSaveFileIndex > 0)
                {
                    SoundEffects.PlayCursor();
                    UpdateIndex(_selectedSaveFileIndex - 1);
                }
            }
        }

        /// <summary>
        /// The guard makes repeated calls harmless, and setting _disposed makes Update return at
        /// once. Entries are disposed before the list parent that holds their objects is destroyed.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            _saveFileList.ForEach(x => x.Dispose());

            UnityEngine.Object.Destroy(_listParent);
            UnityEngine.Object.Destroy(_topBar);
            UnityEngine.Object.Destroy(_bottomBar);
            UnityEngine.Object.Destroy(_downArrowSprite);
            UnityEngine.Object.Destroy(_upArrowSprite);

            _cursor.Dispose();
        }
    }
}
