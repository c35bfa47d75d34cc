/*
 * Lets the player pick a save to load, grouping save files by the playthrough id stored in each
 * file's metadata. Start scans the save folder once, builds the playthrough list with the most
 * recently played playthrough preselected, and then opens either the save list directly (zero or
 * one playthrough) or the playthrough picker. Update routes each frame's input by mode. Three
 * chained confirmation dialogs must each be answered yes before every save of the selected
 * playthrough is deleted. Otherwise input goes to whichever list is active.
 * _showingPlaythroughList and whether _saveWindowList exists decide how Action and Cancel behave.
 * Static helpers reuse the same folder scan for callers outside the menu.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Save;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Serialization;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.Map;
using Assets.Scripts.UI.Windows.Party;
using Assets.Scripts.UI.Windows.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.UI.Menus
{
    public class LoadMenu : MenuScene
    {
        private SaveWindowList _saveWindowList;
        private ButtonTooltip _selectPlaythroughButtonTooltip;
        private ButtonTooltip _loadGameButtonTooltip;
        private ButtonTooltip _backButtonTooltip;
        private ButtonTooltip _deleteButtonTooltip;
        private Dictionary<string, List<SaveFileInfo>> _playthroughs;
        private PlaythroughWindowList _playthroughList;
        private bool _showingPlaythroughList;
        private int _selectedPlaythroughIndex;
        private bool _awaitingConfirmation1;
        private bool _awaitingConfirmation2;
        private bool _awaitingConfirmation3;
        private ConfirmationWindow _deleteConfirmation1;
        private ConfirmationWindow _deleteConfirmation2;
        private ConfirmationWindow _deleteConfirmation3;

        protected override bool PauseTimerWhileActive
        {
            get { return true; }
        }
        public override void Start()
        {
            base.Start();
            // When the base scene reports it cannot start, none of this menu's windows or tooltips
            // are created.
            if (!CanStart)
            {
                return;
            }
            // The alpha layer is made fully opaque black, so nothing behind the menu shows
            // through.
            AlphaLayer.GetComponent<UnityEngine.SpriteRenderer>().color = new UnityEngine.Color(0f, 0f, 0f, 1f);
            // Every element is layered from 255 above the generic menu z-order. Tooltips sit at
            // +15 and the confirmation windows at +70, so the dialogs draw over the lists.
            int zOrder = GameRenderer.GenericMenuZOrder + 255;
            _selectPlaythroughButtonTooltip = new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Bottom, zOrder + 15, GameButton.Action, "Select Playthrough");
            _loadGameButtonTooltip = new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Bottom, zOrder + 15, GameButton.Action, "Load Game");
            _backButtonTooltip = new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, zOrder + 15, GameButton.Cancel, "Back");
            string deleteTooltip = "Delete";
            // The Delete tooltip is placed to the left of Back by the measured widths of both
            // labels plus a fixed 48 pixels, and it shares Back's Y.
            int deleteTooltipXOffset = GameFont.MeasureStringWidth(deleteTooltip, GameFontType.MenuText, true) + 32 + 16 + GameFont.MeasureStringWidth("Back", GameFontType.MenuText, true);
            _deleteButtonTooltip = new ButtonTooltip(_backButtonTooltip.X - deleteTooltipXOffset, _backButtonTooltip.Y, zOrder + 15, GameButton.MoreInfo, deleteTooltip, false);

            _playthroughs = LoadAllSaveFiles();

            // The list is built from the scanned playthroughs before the "Default" fallback below
            // is added, so with no saves at all it holds no rows.
            CreatePlaythroughList(zOrder);

            // With no save files at all, an empty "Default" playthrough is added so that
            // ShowSaveFiles has a key to open.
            if (_playthroughs.Count < 1)
            {
                _playthroughs["Default"] = new List<SaveFileInfo>();
            }
            // With one playthrough the picker is skipped. Keys.First always finds a key because
            // the step above guarantees at least one entry.
            if (_playthroughs.Count <= 1)
            {
                ShowSaveFiles(_playthroughs.Keys.First());
            }
            else
            {
                ShowPlaythroughs();
            }
            // The three delete confirmations are built up front and stay hidden until Update calls
            // Show on them one after another.
            _deleteConfirmation1 = new ConfirmationWindow(new string[] { "Delete the selected playthrough?" }, null, GameRenderer.GenericMenuZOrder + 255 + 70, true, false, false, true);
            _deleteConfirmation2 = new ConfirmationWindow(new string[] { "Are you sure?  This cannot be undone!" }, null, GameRenderer.GenericMenuZOrder + 255 + 70, true, false, false, true);
            _deleteConfirmation3 = new ConfirmationWindow(new string[] { "You are absolutely sure?" }, null, GameRenderer.GenericMenuZOrder + 255 + 70, true, false, false, true);
        }
        /// <summary>
        /// Builds one row per playthrough, stacked downward from y = 15 and numbered from 1, each
        /// labelled with the metadata of that playthrough's newest save. It preselects the row
        /// whose newest save is newest overall. Example: keys A (newest save Monday) then B (newest
        /// save Tuesday) give rows 1 and 2, and _selectedPlaythroughIndex becomes 1.
        /// </summary>
        private void CreatePlaythroughList(int z)
        {
            List<PlaythroughFileWindow> playthroughFileWindows = new List<PlaythroughFileWindow>();
            int x = 0;
            int y = 15;

            SaveFileInfo latest = null;
            int latestIndex = 0;
            foreach (string playthroughKey in _playthroughs.Keys)
            {
                SaveFileInfo playthroughLatest = null;
                for (int i = 0; i < _playthroughs[playthroughKey].Count; i++)
                {
                    // The strict comparison keeps the first save found among equal timestamps.
                    if (playthroughLatest == null || playthroughLatest.SaveTitle.ParsedTimestamp < _playthroughs[playthroughKey][i].SaveTitle.ParsedTimestamp)
                    {
                        playthroughLatest = _playthroughs[playthroughKey][i];
                    }
                }

                // Ties across playthroughs keep the earlier row. latestIndex is read before Add,
                // so it equals the zero-based index of the row about to be added.
                if (latest == null || latest.SaveTitle.ParsedTimestamp < playthroughLatest.SaveTitle.ParsedTimestamp)
                {
                    latest = playthroughLatest;
                    latestIndex = playthroughFileWindows.Count;
                }

                playthroughFileWindows.Add(new PlaythroughFileWindow(x, y, z, playthroughFileWindows.Count + 1, playthroughKey, playthroughLatest.SaveTitle));

                // The next row starts directly below this one, using the height of the window just
                // added.
                y += playthroughFileWindows[playthroughFileWindows.Count - 1].Height;
            }

            _selectedPlaythroughIndex = latestIndex;
            _playthroughList = new PlaythroughWindowList(z, _selectedPlaythroughIndex, playthroughFileWindows);
        }
        /// <summary>
        /// Switches to picker mode. Disposing the save list and setting it to null matters because
        /// Update only updates _playthroughList when _saveWindowList is null.
        /// </summary>
        private void ShowPlaythroughs()
        {
            if (_saveWindowList != null)
            {
                _saveWindowList.Dispose();
                _saveWindowList = null;
            }
            _backButtonTooltip.Visible = true;
            _deleteButtonTooltip.Visible = true;
            _showingPlaythroughList = true;
            _selectPlaythroughButtonTooltip.Visible = true;
            _loadGameButtonTooltip.Visible = false;

            _playthroughList.Visible = true;
        }
        /// <summary>
        /// Switches to save-list mode for one playthrough, showing only the Load Game tooltip.
        /// </summary>
        private void ShowSaveFiles(string playthroughId)
        {
            _backButtonTooltip.Visible = false;
            _showingPlaythroughList = false;
            _deleteButtonTooltip.Visible = false;
            _selectPlaythroughButtonTooltip.Visible = false;
            _loadGameButtonTooltip.Visible = true;
            _playthroughList.Visible = false;
            
            // Any earlier save list is disposed before a new one replaces it, so only one save
            // list's windows exist at a time.
            if (_saveWindowList != null)
            {
                _saveWindowList.Dispose();
            }
            _saveWindowList = new SaveWindowList(playthroughId, false, GameRenderer.GenericMenuZOrder + 255);
        }
        /// <summary>
        /// Rescans the save folder on every call and counts distinct playthrough keys other than
        /// "epilogue". Saves with an empty id count once, under "Default".
        /// </summary>
        public static int GetNumberOfPlaythroughs()
        {
            Dictionary<string, List<SaveFileInfo>> playthroughs = LoadAllSaveFiles();

            int numberOfPlaythroughs = 0;
            foreach (string playthroughKey in playthroughs.Keys)
            {
                //We don't want to count the epilogue save as a distinct playthrough
                if (playthroughKey != "epilogue")
                {
                    numberOfPlaythroughs++;
                }
            }

            return numberOfPlaythroughs;
        }
        /// <summary>
        /// Returns null for a blank id or for an id that has no saves. Otherwise it returns the
        /// save with the newest ParsedTimestamp; among equal timestamps the stable sort keeps the
        /// first in scan order. "Default" finds saves whose stored id was empty, because the loader
        /// maps them to that key.
        /// </summary>
        public static SaveFileInfo GetLatestSaveForPlaythrough(string playthroughId)
        {
            if (string.IsNullOrWhiteSpace(playthroughId))
            {
                return null;
            }
            Dictionary<string, List<SaveFileInfo>> playthroughs = LoadAllSaveFiles();
            if (!playthroughs.ContainsKey(playthroughId))
            {
                return null;
            }
            return playthroughs[playthroughId].OrderByDescending(x => x.SaveTitle.ParsedTimestamp).FirstOrDefault();
        }

        /// <summary>
        /// Reads every .json file in the save folder whose name starts with "Autosave" or "Save"
        /// and groups its metadata by playthrough id. Other .json files are ignored. BeginOperation
        /// and EndOperation bracket the whole scan.
        /// </summary>
        private static Dictionary<string, List<SaveFileInfo>> LoadAllSaveFiles()
        {
            IOWrapper.BeginOperation();
            Dictionary<string, List<SaveFileInfo>> playthroughs = new Dictionary<string, List<SaveFileInfo>>();
            string[] array = IOWrapper.GetFiles(IOWrapper.GetSaveFilePath(), "*.json");
            for (int i = 0; i < array.Length; i++)
            {
                string fileName = IOWrapper.GetFileNameWithoutExtension(array[i]);
                // A name starting with "Autosave" is flagged as an autosave. Names starting with
                // "Save" are treated as manual saves.
                bool isAutoSave = fileName.StartsWith("Autosave");
                if (isAutoSave || fileName.StartsWith("Save"))
                {
                    SaveMetaData saveMetaData = null;
                    try
                    {
                        DataFileReader dataFileReader = new DataFileReader("");
                        // Metadata is requested by the file name without its extension.
                        saveMetaData = dataFileReader.LoadSaveMetaData(fileName);
                        //The first playthrough always had an empty GUID, bizarrely.
                        if (string.IsNullOrEmpty(saveMetaData.PlaythroughId))
                        {
                            saveMetaData.PlaythroughId = "Default";
                        }
                    }
                    catch(Exception ex)
                    {
                        // A file whose metadata fails to load is logged and skipped, and the scan
                        // continues with the next file.
                        Logging.LogMessage("Failed to load save file: " + array[i] + ". Reason: " + ex.ToString());
                    }
                    if (saveMetaData != null)
                    {
                        // A key's list is created only when its first save is added, so every list
                        // in the result holds at least one entry.
                        if (!playthroughs.ContainsKey(saveMetaData.PlaythroughId))
                        {
                            playthroughs[saveMetaData.PlaythroughId] = new List<SaveFileInfo>();
                        }
                        List<SaveFileInfo> playthroughFiles = playthroughs[saveMetaData.PlaythroughId];

                        SaveFileInfo item = new SaveFileInfo();
                        item.FileName = fileName;
                        // The display name is the part before the first " - ", for example "Save 3
                        // - Forest" becomes "Save 3". A name without that separator is used whole.
                        item.SaveDisplayName = fileName.Split(new string[] { " - " }, StringSplitOptions.None)[0];
                        item.SaveTitle = saveMetaData;
                        item.PlaythroughId = saveMetaData.PlaythroughId;
                        item.IsAutosave = isAutoSave;

                        playthroughFiles.Add(item);
                    }
                }
            }
            IOWrapper.EndOperation();
            return playthroughs;
        }
        private void LoadGame(string filename)
        {
            // The save is loaded inside the transition callback, so it happens during the screen
            // transition rather than immediately.
            TransitionManager.Transition(delegate
            {
                PlayerSettings.LoadSavegame(filename);
            }, 0.65f, 0.65f, 0.01f);
        }
        /// <summary>
        /// Each frame is handled in priority order: a pending confirmation, list scrolling, the
        /// delete button, Cancel, then Action. Each earlier stage that acts returns and ends the
        /// frame.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            // While a confirmation is open it takes the whole frame. A "no" answer just clears the
            // flag and returns to normal input; only "yes" advances to the next dialog.
            if (_awaitingConfirmation1)
            {
                _deleteConfirmation1.Update();
                if (_deleteConfirmation1.HasResult)
                {
                    _awaitingConfirmation1 = false;
                    if (_deleteConfirmation1.Result)
                    {
                        SoundEffects.PlayDecision();
                        _awaitingConfirmation2 = true;
                        _deleteConfirmation2.Show();
                    }
                }
                return;
            }
            else if (_awaitingConfirmation2)
            {
                _deleteConfirmation2.Update();
                if (_deleteConfirmation2.HasResult)
                {
                    _awaitingConfirmation2 = false;
                    if (_deleteConfirmation2.Result)
                    {
                        SoundEffects.PlayDecision();
                        _awaitingConfirmation3 = true;
                        _deleteConfirmation3.Show();
                    }
                }
                return;
            }
            else if (_awaitingConfirmation3)
            {
                _deleteConfirmation3.Update();
                if (_deleteConfirmation3.HasResult)
                {
                    _awaitingConfirmation3 = false;
                    if (_deleteConfirmation3.Result)
                    {
                        SoundEffects.PlayDecision();

                        // After the third yes, the .json and .json.meta files of every save in the
                        // selected playthrough are deleted inside a transition. The scene is then
                        // replaced with a fresh LoadMenu, so the folder is rescanned.
                        TransitionManager.Transition(delegate
                        {
                            // The playthrough to delete is taken from the row currently selected
                            // in the playthrough list.
                            List<SaveFileInfo> saves = _playthroughs[_playthroughList.SelectedSaveFile.PlaythroughId];

                            if (saves != null)
                            {
                                for (int i = 0; i < saves.Count; i++)
                                {
                                    IOWrapper.DeleteFile(IOWrapper.CombinePaths(IOWrapper.GetSaveFilePath(), saves[i].FileName + ".json"));
                                    IOWrapper.DeleteFile(IOWrapper.CombinePaths(IOWrapper.GetSaveFilePath(), saves[i].FileName + ".json.meta"));
                                }
                            }

                            GameScene.ReplaceScene(new LoadMenu(), true, false);
                        }, 0.65f, 0.65f, 0.01f);
                    }
                }
                return;
            }

            // Only the active list is updated. While it is scrolling, button input is ignored for
            // that frame.
            if (_saveWindowList != null)
            {
                _saveWindowList.Update();
                if (_saveWindowList.IsScrolling)
                {
                    return;
                }
            }
            else if (_playthroughList != null)
            {
                _playthroughList.Update();
                if (_playthroughList.IsScrolling)
                {
                    return;
                }
            }

            // Delete is offered only in picker mode and starts the first of the three
            // confirmations.
            if (_showingPlaythroughList && GameInput.Instance.IsTriggered(GameButton.MoreInfo))
            {
                SoundEffects.PlayDecision();

                _awaitingConfirmation1 = true;
                _deleteConfirmation1.Show();

                return;
            }
            if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                SoundEffects.PlayCancel();
                // Cancel closes the menu from the picker, or from the save list when there is no
                // picker to return to (one playthrough or none). Otherwise it goes back to the
                // picker.
                if (_showingPlaythroughList || _playthroughs.Keys.Count <= 1)
                {
                    GameScene.RemoveCurrentScene(0.4f, 0.4f, null);
                    return;
                }
                ShowPlaythroughs();
                return;
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                if (_showingPlaythroughList)
                {
                    SoundEffects.PlayDecision();
                    ShowSaveFiles(_playthroughList.SelectedSaveFile.PlaythroughId);
                    return;
                }
                // A save marked invalid for loading plays the buzzer and stays on the list.
                if (_saveWindowList.SelectedSaveFile.InvalidForLoad)
                {
                    SoundEffects.PlayBuzzer();
                    return;
                }
                SoundEffects.PlayDecision();
                LoadGame(_saveWindowList.SelectedSaveFile.FileName);
            }
        }
        public override void Dispose()
        {
            base.Dispose();
            // The save list can be null after ShowPlaythroughs, so it is checked. The other
            // objects here are created in Start.
            if (_saveWindowList != null)
            {
                _saveWindowList.Dispose();
            }
            _deleteButtonTooltip.Dispose();
            _playthroughList.Dispose();
            _backButtonTooltip.Dispose();
            _selectPlaythroughButtonTooltip.Dispose();
            _loadGameButtonTooltip.Dispose();
            _deleteConfirmation1.Dispose();
            _deleteConfirmation2.Dispose();
            _deleteConfirmation3.Dispose();
        }
    }
}
