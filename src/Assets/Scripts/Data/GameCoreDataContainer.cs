/*
 * Holds the switch and variable counts, which LoadFromDisk fills from the data file named by
 * FILE_NAME.
 */
using Assets.Scripts.Serialization;
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class GameCoreDataContainer
    {
        private const string FILE_NAME = "gameCoreData";

        public int SwitchesCount;
        public int VariablesCount;

        /// <summary>
        /// Reads a separate instance through DataFileReader and copies only its two counts into
        /// this object, so existing references see the loaded values.
        /// </summary>
        public void LoadFromDisk()
        {
            var gameCoreDataContainer = new DataFileReader("").LoadData<GameCoreDataContainer>(FILE_NAME);

            SwitchesCount = gameCoreDataContainer.SwitchesCount;
            VariablesCount = gameCoreDataContainer.VariablesCount;
        }
    }
}
