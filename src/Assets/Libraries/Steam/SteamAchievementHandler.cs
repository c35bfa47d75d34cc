/*
 * Implements the game's achievement handler on top of Steam by delegating every call to a
 * SteamApiWrapper it creates in its constructor. Each Achievements value is identified to Steam by
 * the string from its GetDescription. Initialize starts the Steam API and Shutdown ends it, and
 * the calls in between rely on that running session.
 */
using Assets.Scripts;
using Assets.Scripts.Utilities;

namespace Assets.Libraries.Steam
{
    public class SteamAchievementHandler : IAchievementHandler
    {
        private ISteamApiWrapper _steamApiWrapper;
        private readonly ISteamApiWrapper _steamApi;

        public SteamAchievementHandler()
        {
            _steamApi = new SteamApiWrapper();
        }

        public bool Initialize()
        {
            if (_steamApi == null)
            {
                return false;
            }

            return _steamApi.Init();
        }

        public bool HasAchievement(Achievements achievement)
        {
            if (_steamApi == null)
            {
                return false;
            }

            bool unlocked = false;
            // A false return means Steam could not answer (for example an unknown name), and the
            // achievement is then reported as locked whatever the out value holds.
            if (!_steamApi.GetAchievement(achievement.GetDescription(), out unlocked))
            {
                return false;
            }

            return unlocked;
        }

        public void UnlockAchievement(Achievements achievement)
        {
            if (_steamApi == null)
            {
                return;
            }

            _steamApi.SetAchievement(achievement.GetDescription());
            // SetAchievement only changes Steam's local stat state; StoreStats is needed to commit
            // the unlock.
            _steamApi.StoreStats();
        }

        /// <summary>
        /// Empty: this handler does no per-frame work.
        /// </summary>
        public void Update()
        {
        }

        public void Shutdown()
        {
            if (_steamApi == null)
            {
                return;
            }

            _steamApi.Shutdown();
        }
    }
}
