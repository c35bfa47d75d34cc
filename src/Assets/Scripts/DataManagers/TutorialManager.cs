/*
 * Shows each tutorial only once per save. It records the tutorial in the player's viewed list and
 * starts one fixed common event, passing the tutorial through a game variable. The common event is
 * looked up lazily from the current map.
 */
using System.Linq;
using Assets.Scripts.Config;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.DataManagers
{
    public class TutorialManager
    {
        public const int TUTORIALS_ENABLED_SWITCH_ID = 16;
        private const int TUTORIAL_COMMON_EVENT_ID = 1496;
        private const int TUTORIAL_TO_DISPLAY_VARIABLE_ID = 3;

        private GameCommonEvent _tutorialCommonEvent;
        private bool _initialized;

        /// <summary>
        /// _initialized is set only once GameMap.Instance exists, so lookup is retried on later
        /// calls; First throws if no common event has the tutorial id.
        /// </summary>
        private void Initialize()
        {
            if (GameMap.Instance == null)
            {
                return;
            }

            _initialized = true;
            _tutorialCommonEvent = GameMap.Instance.CommonEvents.First(x => x.Id == TUTORIAL_COMMON_EVENT_ID);
        }

        /// <summary>
        /// If the player has never seen this Tutorial before, then set the variable, and call the
        /// tutorial display event.
        /// </summary>
        public bool ShowTutorial(Tutorials tutorial)
        {
            if (!_initialized)
            {
                Initialize();
            }

            if (!CustomSettings.ShowTutorialMessages)
            {
                return false;
            }

            if (MainData.PlayerData.TutorialsViewed.Contains(tutorial))
            {
                return false;
            }

            // A request made while the tutorial event is running is dropped without marking it
            // viewed, so a later call can still show it.
            if (_tutorialCommonEvent != null && _tutorialCommonEvent.InterpreterRunning)
            {
                return false;
            }

            // The tutorial is marked viewed and its enum value is stored before the event runs, so
            // the event can read which tutorial to display.
            MainData.PlayerData.TutorialsViewed = MainData.PlayerData.TutorialsViewed.Add(tutorial);
            MainData.SetVariable(TUTORIAL_TO_DISPLAY_VARIABLE_ID, (int)tutorial);

            if (GameScene.CurrentSceneType == GameSceneType.Battle)
            {
                BattleScene.Instance.RunCommonEvent(_tutorialCommonEvent);
            }
            else
            {
                _tutorialCommonEvent.Run();
            }

            return true;
        }
    }
}
