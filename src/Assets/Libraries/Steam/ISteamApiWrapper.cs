/*
 * Declares the calls the game makes to the Steam API: starting and shutting down, reading the
 * user's name, and reading, setting, clearing and storing achievements and stats.
 */
namespace Assets.Libraries.Steam
{
    public interface ISteamApiWrapper
    {
        bool Init();
        void Shutdown();
        bool ClearAchievement(string name);
        bool StoreStats();
        bool RequestCurrentStats();
        string GetUsername();
        bool GetAchievement(string name, out bool unlocked);
        bool SetAchievement(string name);
        void ClearAllAchievements();
    }
}
