/*
 * Builds a scrolling list of save slot windows for one playthrough and moves a selection through
 * it. The constructor reads each slot's metadata, creates one window per slot under a shared
 * parent object, and selects the most recently saved slot. Update animates the arrows and cursor,
 * slides the parent toward its target, and accepts up and down input only after a slide ends.
 * UpdateIndex moves the selection, visible page, arrows and cursor together.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Data.Save;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Serialization;
using Assets.Scripts.UI.Controls;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Serialization
{
    public class SaveWindowList
    {
        private const int PAGE_SIZE = 3;

        private const float SCROLL_INTERVAL = 0.10f;
        /// <summary>
        /// Seconds between each one-pixel bob of the scroll arrows.
        /// </summary>
        private const float TIME_PER_DOWN_ARROW_FRAME = 0.4f;

        private int _currentTopIndex;
        private int _selectedSaveFileIndex;

        private List<SaveFileWindow> _saveFileList;

        private GameObject _listParent;
        private GameObject _downArrowSprite;
        private GameObject _upArrowSprite;
        private bool _disposed;
        private int _saveWindowHeight;
        private PositionAdjuster _listPositionAdjuster;
        private float _topY;
        private GameObject _topBar;
        private GameObject _bottomBar;
        private HighlightCursor _cursor;
        private float _timeUntilArrowMove;
        private int _nextDownArrowPositionChange;
        private int _nextUpArrowPositionChange;

        public SaveFileWindow SelectedSaveFile { get; private set; }
        public bool IsScrolling { get { return !_listPositionAdjuster.IsDone; } }

        public SaveWindowList(string playthroughId, bool isSaveMode, int z)
        {
            _listPositionAdjuster = new PositionAdjuster();
            _saveFileList = new List<SaveFileWindow>();

            // Opaque bars above y = 15 and from y = 224 sit in front of the list, so windows
            // scrolled off the page are covered. The arrows and cursor are drawn above the bars.
            _topBar = TransitionManager.CreateAlphaWindow(0, 0, 320, 15, new Color(0, 0, 0, 1), z + 10);
            _bottomBar = TransitionManager.CreateAlphaWindow(0, 224, 320, 50, new Color(0, 0, 0, 1), z + 10);

            const int X = 0;
            int y = 15;
            _topY = y;

            _listParent = new GameObject() { name = "Save List Parent" };
            _listParent.transform.position = new Vector3(0, _topY * PlatformSettings.SpritePixelSize);

            IOWrapper.BeginOperation();
            int startIndex = 0;
            DateTime mostRecentSaveTime = DateTime.MinValue;

            // In load mode the loop starts at -1 to add the autosave slot, number 0, before the
            // numbered slots. Save mode lists only the numbered slots.
            for (int i = isSaveMode ? 0 : -1; i < PlatformSettings.SavesPerPlaythrough; ++i)
            {
                bool isAutoSlot = !isSaveMode && i == -1;
                string fileName = SaveFileWindow.GetSaveSlotFileName(i + 1, playthroughId, isAutoSlot);
                SaveMetaData metaData = null;
                byte[] previewImage = null;
                // Any failure while reading metadata is swallowed; when the read fails, the slot
                // is shown with no metadata.
                try
                {
                    if (IOWrapper.FileExists(IOWrapper.CombinePaths(IOWrapper.GetSaveFilePath(), fileName) + ".json"))
                    {
                        metaData = new DataFileReader("").LoadSaveMetaData(fileName);
                        DateTime timeStamp = DateTime.MinValue;
                        // A missing or unparsable timestamp stays at DateTime.MinValue, so it
                        // never counts as the newest.
                        DateTime.TryParse(metaData.Timestamp, out timeStamp);
                        if (timeStamp > mostRecentSaveTime)
                        {
                            mostRecentSaveTime = timeStamp;
                            // The count before adding is the index this slot's window will get.
                            startIndex = _saveFileList.Count;
                        }
                    }
                }
                catch { }

                // The autosave slot is left out entirely when it has no save.
                if (isAutoSlot && metaData == null)
                {
                    continue;
                }

                SaveFileWindow saveFile = new SaveFileWindow(X, y, z, i + 1, metaData == null ? playthroughId : metaData.PlaythroughId, metaData, previewImage, isSaveMode, isAutoSlot);
                _saveFileList.Add(saveFile);
                saveFile.GameObject.transform.SetParent(_listParent.transform);

                // Each window's height less one pixel is the row pitch, so neighbouring windows
                // overlap by a pixel. The last window's value is kept for scrolling and for the
                // cursor.
                _saveWindowHeight = saveFile.Height - 1;
                y += _saveWindowHeight;
            }
            IOWrapper.EndOperation();

            var boxGraphics = ResourceUtility.LoadTexture("System", "system3");

            _downArrowSprite = SpriteUtility.CreateSprite(152, 228, boxGraphics, new Rect(40, 56, 16, 8), z + 11);
            _upArrowSprite = SpriteUtility.CreateSprite(152, 3, boxGraphics, new Rect(40, 64, 16, 8), z + 11);

            _timeUntilArrowMove = TIME_PER_DOWN_ARROW_FRAME;
            _nextDownArrowPositionChange = 1;
            _nextUpArrowPositionChange = -1;

            const int padding = 2;
            _cursor = new HighlightCursor(padding, 15 + padding, z + 12, 320 - padding * 2, _saveWindowHeight - padding, 0.2f, SCROLL_INTERVAL, 0.0025f);

            // Starts the page two rows above a recent save deep in the list; index 5 gives top 3,
            // so that save shows in the third row. UpdateIndex then corrects the page if needed.
            _currentTopIndex = (startIndex > 3) ? (startIndex - 2) : 0;
            UpdateIndex(startIndex, true);
        }

        /// <summary>
        /// Moves the selection to newIndex, which must be within the list, and scrolls only as far
        /// as needed to keep it on the three-row page.
        /// </summary>
        private void UpdateIndex(int newIndex, bool scrollInstantly = false)
        {
            if (SelectedSaveFile != null)
            {
                SelectedSaveFile.Highlighted = false;
            }

            // An entry above the page becomes the top row. An entry at or past the third row
            // shifts the page so it becomes the third row; with top 0, index 3 gives top 1.
            _currentTopIndex = (newIndex < _currentTopIndex) ? (newIndex) : (newIndex >= (_currentTopIndex + PAGE_SIZE - 1)) ? (newIndex - (PAGE_SIZE - 1)) : _currentTopIndex;
            // The parent is offset by one row pitch per hidden row, measured from the list's
            // starting y.
            Vector2 pos = new Vector2(_listParent.transform.position.x, (_topY + _saveWindowHeight * _currentTopIndex) * PlatformSettings.SpritePixelSize);

            if (scrollInstantly)
            {
                _listParent.transform.position = pos;
            }
            else
            {
                _listPositionAdjuster.Begin(_listParent.transform.position, pos, SCROLL_INTERVAL);
            }

            _selectedSaveFileIndex = newIndex;
            SelectedSaveFile = _saveFileList[_selectedSaveFileIndex];
            SelectedSaveFile.Highlighted = true;
            _downArrowSprite.SetActive(_currentTopIndex + PAGE_SIZE < _saveFileList.Count);
            _upArrowSprite.SetActive(_currentTopIndex > 0);

            // The value 17 is the list's top at 15 plus the 2-pixel cursor padding.
            _cursor.SetPosition(2, 17 + _saveWindowHeight * (_selectedSaveFileIndex - _currentTopIndex));
        }

        public void Update()
        {
            if (_disposed)
                return;

            // The arrows alternate between two positions, moving in opposite directions at each
            // step.
            if (_downArrowSprite.activeSelf || _upArrowSprite.activeSelf)
            {
                _timeUntilArrowMove -= GameTime.DeltaTime;

                if (_timeUntilArrowMove <= 0)
                {
                    _timeUntilArrowMove = TIME_PER_DOWN_ARROW_FRAME;

                    _downArrowSprite.transform.position = new Vector3(_downArrowSprite.transform.position.x, _downArrowSprite.transform.position.y + _nextDownArrowPositionChange * PlatformSettings.SpritePixelSize);
                    _upArrowSprite.transform.position = new Vector3(_upArrowSprite.transform.position.x, _upArrowSprite.transform.position.y + _nextUpArrowPositionChange * PlatformSettings.SpritePixelSize);

                    _nextDownArrowPositionChange = _nextDownArrowPositionChange == 1 ? -1 : 1;
                    _nextUpArrowPositionChange = _nextUpArrowPositionChange == 1 ? -1 : 1;
                }
            }

            _cursor.Update();

            // Input is ignored while a slide is running, so the selection cannot run ahead of the
            // list.
            if (!_listPositionAdjuster.IsDone)
            {
                _listPositionAdjuster.Update();
                _listParent.transform.position = _listPositionAdjuster.CurrentPosition;
                return;
            }

            if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
            {
                // The selection stops at either end of the list and does not wrap.
                if (_selectedSaveFileIndex + 1 < _saveFileList.Count)
                {
                    SoundEffects.PlayCursor();
                    UpdateIndex(_selectedSaveFileIndex + 1);
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
            {
                if (_selectedSaveFileIndex > 0)
                {
                    SoundEffects.PlayCursor();
                    UpdateIndex(_selectedSaveFileIndex - 1);
                }
            }
        }

        /// <summary>
        /// A second call does nothing, and after the first call Update returns at once.
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;

            _saveFileList.ForEach(x => x.Dispose());

            GameObject.Destroy(_listParent);
            GameObject.Destroy(_topBar);
            GameObject.Destroy(_bottomBar);
            GameObject.Destroy(_downArrowSprite);
            GameObject.Destroy(_upArrowSprite);

            _cursor.Dispose();
        }
    }
}
