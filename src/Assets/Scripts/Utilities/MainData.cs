/*
 * Keeps the global game state for the current playthrough: the save file, the player's map state,
 * and two sparse tables of numbered switches (booleans) and variables (integers). Reset or
 * LoadFromSave must run first, because PlayerData and PrepareSave read through SaveData. Every
 * SetSwitch or SetVariable call tells the live map to recheck its event triggers, and some
 * specific writes unlock achievements. PrepareSave turns the sparse tables into dense arrays on
 * SaveData.System, where id n is stored at index n - 1.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Content;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Save;
using Assets.Scripts.DataManagers;

namespace Assets.Scripts
{
    public static class MainData 
    {
        /// <summary>
        /// Sparse tables; an id with no entry reads as false in GetSwitch and as 0 in GetVariable.
        /// </summary>
        private static Dictionary<int, bool> GameSwitches = new Dictionary<int, bool>();
        private static Dictionary<int, int> GameVariables = new Dictionary<int, int>();

        public enum SwitchId
        {
            DisintegrationAmulet = 4960,
            GargoyleKey = 4961,
            UnlockBlueAstralGate = 4962,
            Kanitos15ObtainedEasterEgg = 4963
        }

        public enum VariableId
        {
            TobaccowadCanisters = 4960,
            JournalChapters = 4961,
            ArtificerSeals = 4962
        }

        //encapsultates the meta data about the saved game file
        public static SaveFile SaveData { get; private set; }

        //manages the general state of the player when travelling through a map, 
        //ie: what room they're in, what map nodes, what NPCs spawned there, etc.
        public static GamePlayer GamePlayer;

        public static string PlaythroughId { get; set; }

        //manages the solo battle party
        public static PlayerData PlayerData { get { return SaveData.PlayerData; } }


        public static bool GetSwitch(int id)
        {
            return GameSwitches.ContainsKey(id) && GameSwitches[id];
        }

        /// <summary>
        /// Returns the value it stores. Setting the Dracula switch to true unlocks an achievement
        /// each time it is set, so the unlock call must tolerate repeats.
        /// </summary>
        public static bool SetSwitch(int id, bool value)
        {
            if (id == (int)GameSwitchesETG.DEFEATED_DRACULA && value)
            {
                AchievementHandler.UnlockAchievement(Achievements.DefeatAVampire);
            }

            // The recheck flags let map events whose conditions depend on this switch respond to
            // the change; when no map instance exists, only the table is updated.
            if (GameMap.Instance != null){
                GameMap.Instance.RecheckEventTriggers = true;
                GameMap.Instance.RecheckCommonEventTriggers = true;
            }

            return GameSwitches[id] = value;
        }

        public static int GetVariable(int id)
        {
            if (GameVariables.ContainsKey(id))
            {
                return GameVariables[id];
            }
            return 0;
        }

        public static void SetVariable(int index, int value)
        {
            if (index == (int)GameVariablesETG.Rotters_Stone_Curse_1_Index && value == 21)
            {
                AchievementHandler.UnlockAchievement(Achievements.BreakStoneCurse);
            }
            if (GameMap.Instance != null)
            {
                GameMap.Instance.RecheckEventTriggers = true;
                GameMap.Instance.RecheckCommonEventTriggers = true;
            }

            // Stored before the teleporter check below, so that the loop reads the new value
            // through GetVariable.
            GameVariables[index] = value;

            //teleporters turn on
            if (value == 9 && index >= (int)GameVariablesETG.Teleport_to_Avenglar_Town && index <= (int)GameVariablesETG.Teleport_to_Last_Teleporter_Seen)
            {
                GameMap.Instance.ShowTutorial(Tutorials.Teleporting);
                var allTeleportersAreOn = true;

                // Scans every teleporter variable in the range; the achievement unlocks only if
                // all of them hold 9, and the first one that does not ends the scan.
                for (int i = (int) GameVariablesETG.Teleport_to_Avenglar_Town; i <= (int) GameVariablesETG.Teleport_to_Last_Teleporter_Seen; i++)
                {
                    if (GetVariable(i) != 9)
                    {
                        allTeleportersAreOn = false;
                        break;
                    }
                }

                if (allTeleportersAreOn)
                {
                    AchievementHandler.UnlockAchievement(Achievements.UnlockAllTeleports);    
                }
            }
        }

        public static void Reset(GameScreen screen, GameMap gameMap)
        {
            SaveData = new SaveFile();
            SaveData.PlayerData.GameMap = gameMap;
            SaveData.PlayerData.Screen = screen;

            // The tables are replaced before TogglePersistentSwitches runs, so the settings-driven
            // switches survive the reset rather than being cleared.
            GameSwitches = new Dictionary<int, bool>();
            GameVariables = new Dictionary<int, int>();
            VendorInventoryManager.Instance.Reset();

            TogglePersistentSwitches();
            GamePlayer = new GamePlayer(gameMap, screen);
        }

        public static void LoadFromSave(SaveFile saveData)
        {
            SaveData = saveData;
            VendorInventoryManager.LoadFromSave();

            // The play timer resumes from the elapsed time recorded in the loaded file's metadata.
            SaveData.SecondsElapsed = SaveData.MetaData.ElapsedTime; //last save file

            TogglePersistentSwitches();
        }

        /// <summary>
        /// Copies two user settings into switches, so that map events can test them like any other
        /// switch; both Reset and LoadFromSave call it.
        /// </summary>
        private static void TogglePersistentSwitches()
        {
            SetSwitch((int)GameSwitchesETG.COLORBLIND_MODE, Config.CustomSettings.ColorblindMode);
            SetSwitch((int)GameSwitchesETG.ShowTutorialMessages, Config.CustomSettings.ShowTutorialMessages);
        }

        public static void PrepareSave()
        {
            //"values not found in the set are false"

            var numSwitches = GameSwitches.Keys.Count > 0 ? GameSwitches.Keys.Max() : 0;
            // The array length is the highest id, not the entry count. Keys {3, 7} give length 7,
            // with id 3 at index 2 and id 7 at index 6; every unset slot stays false. An empty
            // table gives length 0.
            SaveData.System.Switches = new bool[numSwitches];
            foreach (var switchId in GameSwitches.Keys)
            {
                // Ids of 0 or below have no slot under the id - 1 mapping, so they are logged and
                // skipped.
                if (switchId <= 0)
                {
                    Logging.LogWarning($"Skipped saving invalid switch ID {switchId}, has value: {GameSwitches[switchId]}");
                    continue;
                }
                SaveData.System.Switches[switchId - 1] = GameSwitches[switchId];
            }

            numSwitches = GameVariables.Keys.Count > 0 ? GameVariables.Keys.Max() : 0;
            SaveData.System.Variables = new int[numSwitches];
            foreach (var variableId in GameVariables.Keys)
            {
                if (variableId <= 0)
                {
                    // An invalid variable id that holds 0 is dropped without a warning, since 0 is
                    // already what an absent variable reads as.
                    if (GameVariables[variableId] != 0)
                    {
                        Logging.LogWarning($"Skipped saving invalid variable ID {variableId}, has value: {GameVariables[variableId]}");
                    }
                    continue;
                }
                SaveData.System.Variables[variableId - 1] = GameVariables[variableId];
            }

            PlayerData.PrepareSave();
            VendorInventoryManager.Instance.PrepareSave();
        }
    }
}
