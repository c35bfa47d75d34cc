using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Quests;
using Assets.Scripts.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Testing
{
    /// <summary>
    /// Testing tools for LQA.  Allows them to unlock quests, items, levels and more.
    /// </summary>
    public class LqaTools : MonoBehaviour
    {
        /// <summary>
        /// Static and reassigned on every ShowModal call; CloseModal deactivates whatever it points
        /// to.
        /// </summary>
        private static GameObject _modal;
        public GameObject ModalContent;
        private bool _setContentToVisible;

        public Button ApplyQuestAdvancementButton;
        public Button AddLevelButton;
        public Button AddItemsButton;
        public Button AddQuestsButton;
        public Button AddRecipesButton;
        public Button AddQuestItemsButton;
        public Button UnlockAchievementButton;
        public Button TriggerSpecClassButton;
        public Button TeleportButton;
        public Toggle InvulnerableCheckbox;
        public Dropdown QuestDropdown;
        public Dropdown SpecClassCharacterDropdown;
        public Dropdown AchievementsDropdown;
        
        public InputField TeleportMapX;
        public InputField TeleportMapY;
        public InputField TeleportMapId;

        public static void ShowModal()
        {
            //Turn on the mouse cursor
            Cursor.visible = true;
            //Try to find it already loaded into the scene graph, in case we've already found it earlier.
            _modal = GameObject.Find("LQATools");
            if (_modal == null)
            {
                //Otherwise, load the modal prefab.  It will automatically attach itself to the UI component of the scene graph.
                _modal =
                    Instantiate(Resources.Load("Testing/LQATools")) as GameObject;
            }
        }

        //when the modal is loaded
        private void Start()
        {
            //attach actions to the buttons
            ApplyQuestAdvancementButton.GetComponent<Button>().onClick.AddListener(ApplyQuestAdvancement);
            AddLevelButton.GetComponent<Button>().onClick.AddListener(AddLevel);
            AddItemsButton.GetComponent<Button>().onClick.AddListener(AddItems);
            AddQuestsButton.GetComponent<Button>().onClick.AddListener(AddQuests);
            AddRecipesButton.GetComponent<Button>().onClick.AddListener(AddRecipes);
            AddQuestItemsButton.GetComponent<Button>().onClick.AddListener(AddQuestItems);
            TriggerSpecClassButton.GetComponent<Button>().onClick.AddListener(TriggerSpecClass);
            TeleportButton.GetComponent<Button>().onClick.AddListener(Teleport);
            UnlockAchievementButton.GetComponent<Button>().onClick.AddListener(UnlockAchievement);
            InvulnerableCheckbox.isOn = PlayerSettings.InvulnerabilityEnabled;
            //finish initializing
            Display();
        }

        //the method called from the Start method.  Fills the achievement and quest dropdowns.
        private void Display()
        {
            //the UI element for the content is turned off in the inspector, so this tells
            //it that we are finished setting it up, so the update method can safely turn
            //it back on.
            _setContentToVisible = true;

            // The options are the numeric values of Achievements. UnlockAchievement parses this
            // text back into the enum.
            AchievementsDropdown.options = new List<Dropdown.OptionData>(Enum.GetValues(typeof(Achievements)).Cast<int>().Select(x => new Dropdown.OptionData($"{x}")));

            // Lists only incomplete quests, labelled by their current part name and sorted. Every
            // player quest needs a matching Database.Quests entry and a valid PartNumber, or this
            // throws.
            QuestDropdown.options = new List<Dropdown.OptionData>(MainData.PlayerData.Quests
                .Where(q => !q.Completed)
                .Select(x => new Dropdown.OptionData(Database.Quests.FirstOrDefault(q => q.Id == x.QuestId).QuestParts[x.PartNumber].Name))
                .OrderBy(x => x.text));
        }

        //Triggers when user clicks the quest advancement button
        private void ApplyQuestAdvancement()
        {
            // The lookup matches by name across all player quests, including completed ones, so
            // the first quest whose current part has this name is the one advanced.
            var questName = QuestDropdown.options[QuestDropdown.value].text;
            var questStatus =
                MainData.PlayerData.Quests.FirstOrDefault(x =>
                    Database.Quests.FirstOrDefault(q => q.Id == x.QuestId).QuestParts[x.PartNumber].Name == questName);
            if (questStatus == null)
            {
                return;
            }

            // Completes only the current part of the quest.
            questStatus.CompletePart(Database.Quests.FirstOrDefault(q => q.Id == questStatus.QuestId));
        }

        private void AddLevel()
        {
            // Each click gives every party member exactly one level.
            foreach (var partyMember in MainData.PlayerData.Party)
            {
                partyMember.AddLevels(1);
            }
        }

        private void AddItems()
        {
            // Gold is set to 5000, not added to it.
            MainData.PlayerData.Gold = 5000;
            foreach (var item in Database.Items)
            {
                // Quest and recipe items are left to their own buttons. Every other item gets 5
                // copies.
                if ((item.ItemType == ItemType.Quest) || (item.ItemType == ItemType.Recipe))
                    continue;
                MainData.PlayerData.AddItem(item.Id, 5, true, true);
            }
        }
        private void AddRecipes()
        {
            foreach (var item in Database.Items)
            {
                if ((item.ItemType != ItemType.Recipe))
                    continue;
                MainData.PlayerData.AddItem(item.Id, 5, true, true);
            }
        }

        private void AddQuests()
        {
            foreach (var quest in Database.Quests)
            {
                // Skips any quest the player already has, whatever its state.
                if (MainData.PlayerData.Quests.Any(x => x.QuestId == quest.Id))
                {
                    continue;
                }
                MainData.PlayerData.AddQuest(new QuestStatus { QuestId = quest.Id });
            }
        }
        
        private void AddQuestItems()
        {
            foreach (var item in Database.Items)
            {
                if (item.ItemType != ItemType.Quest)
                    continue;
                MainData.PlayerData.AddItem(item.Id, 5, true, true);
            }
        }

        private void TriggerSpecClass()
        {
            // Picks the first party member whose name contains the selected text, so a partial
            // name can match.
            var character = MainData.PlayerData.Party.FirstOrDefault(x => x.Name.Contains(SpecClassCharacterDropdown.options[SpecClassCharacterDropdown.value].text));
            if (character == null)
            {
                return;
            }

            // This only queues the menu; opening it happens elsewhere.
            GameTemp.QueuedSpecClassSelectionMenu = new QueuedSpecClassSelectionMenu { Actor = character };
        }

        private void UnlockAchievement()
        {
            AchievementHandler.UnlockAchievement((Achievements)int.Parse(AchievementsDropdown.options[AchievementsDropdown.value].text));
        }

        private void Teleport()
        {
            try
            {
                // Parsed in the order map id, X, Y. Empty or non-numeric fields throw and are
                // logged below. The player ends up facing down.
                SceneMap.Instance.TeleportPlayer(int.Parse(TeleportMapId.text), int.Parse(TeleportMapX.text), int.Parse(TeleportMapY.text), Direction.Down);
            }
            catch (Exception e)
            {
                Logging.LogError("Failed to perform LQA teleport.  Reason: " +  e);
            }
        }

        //called every update, used mostly for monitoring key input and
        //the dirty bits to display various messages, etc.
        private void Update()
        {

            //if it's time to display the content, turn it on!
            if (_setContentToVisible)
            {
                ModalContent.SetActive(true);
                _setContentToVisible = false;
            }
            // Written every frame, so while the modal is open the checkbox decides
            // invulnerability.
            PlayerSettings.InvulnerabilityEnabled = InvulnerableCheckbox.isOn;
            //tie the escape key to closing the modal
            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
            {
                CloseModal();
                return;
            }

            //the tab key could help the LQAs navigate
            if (UnityEngine.Input.GetKeyDown(KeyCode.Tab))
            {
                // Tab moves Id -> X -> Y; from Y it does nothing.
                if (TeleportMapId.isFocused)
                {
                    EventSystem.current.SetSelectedGameObject(TeleportMapX.gameObject);
                    return;
                }
                else if (TeleportMapX.isFocused)
                {
                    EventSystem.current.SetSelectedGameObject(TeleportMapY.gameObject);
                    return;
                }
            }
            // Enter teleports only while one of the teleport fields has focus.
            if (UnityEngine.Input.GetKeyDown(KeyCode.KeypadEnter) || UnityEngine.Input.GetKeyDown(KeyCode.Return))
            {
                if (TeleportMapX.isFocused || TeleportMapY.isFocused || TeleportMapId.isFocused)
                {
                    Teleport();
                }
            }
        }

        //hide the modal, do any needed cleanup.
        private void CloseModal()
        {
            Cursor.visible = false;
            //likely needed so that whichever button they used to close the modal
            //doesn't register as still being pressed by the game.
            GameInput.Instance.Update();
            //tell the player's keyboard/gamepad input that a modal isn't present
            PlayerSettings.ShowingLqaTools = false;
            //closes the main modal.
            _modal.SetActive(false); 
            ModalContent.SetActive(false);
        }
    }
}
