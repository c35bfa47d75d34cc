/*
 * Runs a modal form in which the player sets the GameManager's Twitch channel.
 * ShowTwitchChannelForm shows the cursor and reuses an active object named TwitchNameModal, or
 * instantiates one from Resources, then fills the textbox with the current channel. When the
 * instance starts, it wires the submit button, focuses the textbox and reveals the content on its
 * first Update. If the name changed, Submit stores it, turns Twitch mode off and turns it back on
 * only for a non-blank name, then closes the modal.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class TwitchChannelFormHandler : MonoBehaviour
    {
        public GameObject ModalContent;
        public Button SubmitButton;
        public InputField TitleTextbox;

        /// <summary>
        /// Static so the static IsModalActive and ShowTwitchChannelForm see the latest modal.
        /// </summary>
        private static GameObject _modal;

        private bool _setContentToVisible;

        public static bool IsModalActive => _modal != null && _modal.activeSelf;

        public static void ShowTwitchChannelForm()
        {
            Cursor.visible = true;

            // GameObject.Find skips inactive objects, so a modal hidden by CloseModal is not
            // found, and a new copy is instantiated.
            _modal = GameObject.Find("TwitchNameModal");

            if (_modal == null)
            {
                _modal = Instantiate(Resources.Load("UI/TwitchNameModal")) as GameObject;
            }

            var gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

            _modal.GetComponent<TwitchChannelFormHandler>().TitleTextbox.text = gameManager.TwitchChannel;
        }

        private void Start()
        {
            SubmitButton.GetComponent<Button>().onClick.AddListener(Submit);
            EventSystem.current.SetSelectedGameObject(TitleTextbox.gameObject);
            _setContentToVisible = true;
        }

        private void Submit()
        {
            var gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

            if (gameManager.TwitchChannel != TitleTextbox.text)
            {
                gameManager.TwitchChannel = TitleTextbox.text;
                gameManager.DeactivateTwitchMode();
                if (!string.IsNullOrWhiteSpace(TitleTextbox.text))
                {
                    gameManager.ActivateTwitchMode();
                }
            }

            CloseModal();
        }


        private void Update()
        {
            // Content is activated in the first Update after Start, not in Start itself.
            if (_setContentToVisible)
            {
                ModalContent.SetActive(true);
                _setContentToVisible = false;
            }

            // Escape closes without saving and skips the submit check for this frame.
            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
            {
                CloseModal();
                return;
            }

            // The Action button submits even while the textbox is being edited; Tab refocuses the
            // textbox only when focus has left it.
            if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                Submit();
            }
            else if (UnityEngine.Input.GetKeyDown(KeyCode.Tab) && !TitleTextbox.isFocused)
            {
                EventSystem.current.SetSelectedGameObject(TitleTextbox.gameObject);
            }
        }

        private void CloseModal()
        {
            // Hides the cursor that ShowTwitchChannelForm made visible and refreshes GameInput
            // before deactivating both the modal root and its content.
            Cursor.visible = false;
            GameInput.Instance.Update();
            _modal.SetActive(false);
            ModalContent.SetActive(false);
        }
    }
}
