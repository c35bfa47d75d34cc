using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Testing
{
    /// <summary>
    /// For submitting bug reports.  Also copies local files that we need to track down the bug.
    /// </summary>
    public class BugReportHandler : MonoBehaviour
    {
        //reference to the class that will communicate our bug report to Trello
        private TrelloApi _trelloApi;
        //a reference to the modal object.  Usually finds it by name, but we're keeping this is to reduce the number of times
        //we need to scour the scene graph looking for it.
        private static GameObject _bugReportModal;
        //the content within the modal that can be turned on and off.
        public GameObject BugReportContent;

        //the three buttons
        public Button SubmitButton;
        public Button CancelButton;

        //the user-submitted data (title and description of the bug)
        public InputField TitleTextbox;
        public InputField DescriptionTextbox;

        //the generic modal that handles popups for the Bug Report utility
        public GameObject ErrorModal;
        //The text for the generic modal
        public UnityEngine.UI.Text ErrorModalText;
        //a button to close the generic modal
        public Button CloseModalButton;

        //this becomes true once all the files for upload have been copied
        //to the bug report folder
        private bool _readyToSubmit;
        //a string to hold any error messages, in the event that anything fails.
        private string _submissionFailureMessage;
        //this becomes true if the user has clicked the submit button, but we're not yet done gathering the files
        private bool _userWaitingOnFiles;

        //the name of the bug (also the name of the folder where the files are kept)
        private static string _bugName;
        //the local path to the folder where the files for the bug are kept (i.e. /Bug Reports/2020-01-01 1 52 53 PM)
        private static string _bugFolderPath;

        //dirty bits to track what the UI needs to display
        private bool _setContentToVisible;
        /// <summary>
        /// Set by the failure path in SubmitReport and consumed by Update on a later frame.
        /// </summary>
        private bool _redisplayBugReport;
        private string _redisplayErrorMessage;

        /// <summary>
        /// Shows the bug report modal, which is normally invisible/not in the scene graph.
        /// </summary>
        /// <param name="title">Optional prefill for the modal's text boxes.</param>
        /// <param name="description">Optional prefill for the modal's text boxes.</param>
        public static void ShowBugReportModal(string title = "", string description = "")
        {
            //Turn on the mouse cursor
            Cursor.visible = true;
            //Try to find it already loaded into the scene graph, in case we've already found it earlier.
            _bugReportModal = GameObject.Find("BugReport");
            // GameObject.Find only returns active objects, so an inactive instance is not found
            // here.
            if (_bugReportModal == null)
            {
                //Otherwise, load the modal prefab.  It will automatically attach itself to the UI component of the scene graph.
                _bugReportModal =
                    Instantiate(Resources.Load("Testing/BugReport")) as GameObject;
                // Renamed so later Find("BugReport") calls match it; Instantiate would otherwise
                // add a "(Clone)" suffix.
                _bugReportModal.name = "BugReport";
            }
            else
            {
                //the modal already ran Start earlier, so gather a fresh report here.
                _bugReportModal.GetComponent<BugReportHandler>().Display();
            }
            // On a new instance Start has not run yet. It never touches the text boxes, so the
            // prefill survives.
            _bugReportModal.GetComponent<BugReportHandler>().TitleTextbox.text = title;
            _bugReportModal.GetComponent<BugReportHandler>().DescriptionTextbox.text = description;
        }

        //when the modal is loaded
        private void Start()
        {
            _trelloApi = new TrelloApi();
            //attach actions to the 3 buttons
            SubmitButton.GetComponent<Button>().onClick.AddListener(SubmitReport);
            CancelButton.GetComponent<Button>().onClick.AddListener(CloseModal);
            CloseModalButton.GetComponent<Button>().onClick.AddListener(CloseModal);
            //deactivate the generic modal, which we only show if there's a problem
            ErrorModal.SetActive(false);
            //finish initializing
            Display();
        }
        
        //the method called from the Start method.  Copies the local log file, save files, and attempts to take a screenshot, storing them all in the local folder for bug reports
        private void Display()
        {
            //the UI element for the content is turned off in the inspector, so this tells
            //it that we are finished setting it up, so the update method can safely turn
            //it back on.
            _setContentToVisible = true;

            //store a unique name for the time that they filed the report.
            _bugName = DateTime.Now.ToString("yyyy-MM-dd h mm ss tt");
            //copy a unique name for this folder
            _bugFolderPath = IOWrapper.CombinePaths(Application.persistentDataPath, IOWrapper.CombinePaths("Bug Reports", _bugName + "/"));
            // The folder name only has one-second precision. File.Copy is called without
            // overwrite, so a file already present throws and ends up in the outer catch.
            Directory.CreateDirectory(_bugFolderPath);

            //try to take a screenshot.
            ScreenCapture.CaptureScreenshot(_bugFolderPath + "Screenshot.png");

            //get the save path
            var savePath = Application.persistentDataPath;

            //Here's where we are going to try to copy everything
            var fileReader = new Serialization.DataFileReader("");
            // Any failure records its message and calls SubmitReport, which shows that message
            // instead of uploading.
            try
            {
                Directory.CreateDirectory(_bugFolderPath);
                //if the user has a SavePoint ID, then they have at least one autosave, attempt to copy it to the bug folder.
                if (!string.IsNullOrEmpty(MainData.PlaythroughId))
                {
                    //get the name of the autosave.
                    var saveName = $"Autosave - {MainData.PlaythroughId}.json";
                    //get the path of where that autosave is on the local drive
                    var savePathForAutosave = IOWrapper.CombinePaths(savePath, saveName);
                    //if that file exists..
                    if (IOWrapper.FileExists(savePathForAutosave))
                    {
                        //copy it to the local bug folder.
                        File.Copy(savePathForAutosave, _bugFolderPath + saveName);
                    }
                    // A nested try, so a failed fresh save only gets logged and the log copy below
                    // still runs.
                    try
                    {
                        //generate a save file
                        var saveData = PlayerSettings.SaveCreator.PrepGameForSave();
                        //save it wherever Unity allows (will be specified in the Debug.Log output for the game)
                        fileReader.Save(_bugName, saveData, null);
                        //copy that to our local bug files folder
                        File.Move(IOWrapper.CombinePaths(savePath, _bugName + ".json"), _bugFolderPath + _bugName + ".json");
                        // Both the save and its .meta file are expected beside savePath. If either
                        // is missing, File.Move throws and the inner catch logs it.
                        File.Move(IOWrapper.CombinePaths(savePath, _bugName + ".json.meta"), _bugFolderPath + _bugName + ".json.meta");

                    }
                    catch (Exception e)
                    {
                        Logging.LogError("Failed to create save for bug report: " + e.Message);
                    }
                }

                //copy the Player.Log file to the local bug files folder
                var playerLogPath = IOWrapper.CombinePaths(savePath, "Player.log");
                if (IOWrapper.FileExists(playerLogPath))
                {
                    File.Copy(playerLogPath, _bugFolderPath + "Player.log");
                }
                //tell the SubmitButton to actually submit.
                _readyToSubmit = true;
                //if the user has tried to submit..
                if (_userWaitingOnFiles)
                {
                    //hide the modal
                    _userWaitingOnFiles = false;
                    // The user already pressed Submit while files were gathering, so the
                    // submission finishes automatically here.
                    ErrorModal.SetActive(false);
                    //press the "go" button.
                    SubmitReport();
                }
            }
            catch (Exception e)
            {
                //store the exception if some problem occurs
                _submissionFailureMessage = e.Message;
                SubmitReport();
            }
        }
        

        //Triggers when user clicks "Submit"
        private void SubmitReport()
        {
            // Clears any pending error redisplay from an earlier attempt.
            _redisplayBugReport = false;
            var title = TitleTextbox.text;
            var description = DescriptionTextbox.text;
            //if the user hasn't entered a title or description, show a quick message and don't send.
            if (string.IsNullOrEmpty(description.Trim()) && string.IsNullOrEmpty(title.Trim()))
            {
                ErrorModalText.text = "Please enter a title or description.";
                ErrorModal.SetActive(true);
                return;
            }

            //this is only for the slim chance that gathering files for the submission fails.
            //it should never occur, but the code is here in case another LQA runs into a buggy
            //drive we couldn't account for.
            if (!string.IsNullOrEmpty(_submissionFailureMessage))
            {
                ErrorModalText.text = "Failed to gather files for bug submission.  Reason: " + _submissionFailureMessage;
                ErrorModal.SetActive(true);
                return;
            }

            //get a string that describes all of the gamepads current connected to the system.
            var gamePads = "\n\nGamepads connected:";
            foreach (var joystick in GameInput.Instance.InputManager.GetConnectedJoysticks())
            {
                gamePads += $"\n- {joystick}";
            }
            //write it in for the report.
            gamePads += $"\n\n Framerate anomaly count: {PlayerSettings.RefreshRateAnomalyCount}";
            // Only this local copy gets the gamepad and framerate lines; the text box is left
            // unchanged.
            description += gamePads;

            //if the files for the report haven't been gathered yet, display a waiting message.
            if (!_readyToSubmit)
            {
                // Display calls SubmitReport again once gathering finishes.
                _userWaitingOnFiles = true;
                ErrorModalText.text = "Hang on, gathering files to upload..";
                ErrorModal.SetActive(true);
                return;
            }

            ErrorModalText.text = "Done!";
            ErrorModal.SetActive(true);
            
            //this gets a list of all of the local files in the bug folder.
            var files = Directory.GetFiles(_bugFolderPath);
            //send the gathered info to Trello
            try
            {
                var steamUser = "Steam Disabled";
                if (string.IsNullOrWhiteSpace(steamUser))
                {
                    steamUser = "Unknown";
                }
                // The title is read again from the text box, without the appended system info.
                StartCoroutine(PostCard($"{TitleTextbox.text} ({steamUser})", description, files));
            }
            catch (Exception e)
            {
                //if something happens during transmission of the bug report, just save it to the local folder.  This too should never happen during LQA.
                PlayerSettings.ShowingBugReport = true;
                _redisplayBugReport = true;
                _redisplayErrorMessage = "Trello API failed, bug info saved locally.  Please check your network connection.  Details: " + e.Message;
            }

            // The modal closes straight away while the upload keeps running as a coroutine on this
            // component.
            CloseModal();
        }

        //transmit the information to Trello
        private IEnumerator PostCard(string title, string description, string[] files)
        {
            // Wraps AddCard so its nested yields run under StartCoroutine.
            yield return _trelloApi.AddCard(title, description, files);
        }

        //called every update, used mostly for monitoring key input and
        //the dirty bits to display various messages, etc.
        private void Update()
        {
            // An error redisplay takes the whole frame; showing content and key handling resume on
            // the next frame.
            if (_redisplayBugReport)
            {
                ErrorModal.SetActive(true);
                ErrorModalText.text = _redisplayErrorMessage;
                _redisplayErrorMessage = string.Empty;
                _redisplayBugReport = false;
                return;
            }

            //if it's time to display the content, turn it on!
            if (_setContentToVisible)
            {
                BugReportContent.SetActive(true);
                _setContentToVisible = false;
            }
            //tie the escape key to closing the modal
            if ((BugReportContent.activeSelf || ErrorModal.activeSelf) && UnityEngine.Input.GetKeyDown(KeyCode.Escape))
            {
                CloseModal();
                return;
            }

            //the tab key could help the LQAs navigate
            if (UnityEngine.Input.GetKeyDown(KeyCode.Tab))
            {
                // Tab only moves focus from the title to the description.
                if (TitleTextbox.isFocused)
                {
                    EventSystem.current.SetSelectedGameObject(DescriptionTextbox.gameObject);
                }
            }
        }

        //hide the modal, do any needed cleanup.
        private void CloseModal()
        {
            // The object is hidden, not destroyed, so ShowBugReportModal can reuse it.
            Cursor.visible = false;
            //likely needed so that whichever button they used to close the modal
            //doesn't register as still being pressed by the game.
            GameInput.Instance.Update();
            //tell the player's keyboard/gamepad input that a modal isn't present
            PlayerSettings.ShowingBugReport = false;
            //closes the potential generic modal
            ErrorModal.SetActive(false);
            //closes the main modal.
            BugReportContent.SetActive(false);
        }
    }   
}
