// Stand-in for Steamworks.NET (the Steam client's API): only what the game calls.
// No Steam client, sign-in, callbacks or servers; Init always succeeds and
// achievements live in memory for the run; each new one is logged, as the overlay's popup shows it.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool IsRunning { get; private set; }

        public static bool Init()
        {
            IsRunning = true;
            return true;
        }

        public static void Shutdown()
        {
            IsRunning = false;
        }
    }

    public static class SteamUserStats
    {
        private static readonly HashSet<string> _achieved = new HashSet<string>();

        public static bool RequestCurrentStats()
        {
            return SteamAPI.IsRunning;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = _achieved.Contains(name);
            return SteamAPI.IsRunning;
        }

        public static bool SetAchievement(string name)
        {
            if (!SteamAPI.IsRunning)
            {
                return false;
            }
            if (_achieved.Add(name))
            {
                // as the Steam overlay's popup
                UnityEngine.Debug.Log("Steam: Achievement Unlocked! " + name);
            }
            return true;
        }

        public static bool ClearAchievement(string name)
        {
            if (!SteamAPI.IsRunning)
            {
                return false;
            }
            _achieved.Remove(name);
            return true;
        }

        public static bool StoreStats()
        {
            return SteamAPI.IsRunning;
        }
    }

    public static class SteamFriends
    {
        public static string PersonaName { get; set; } = "Player";

        public static string GetPersonaName()
        {
            return PersonaName;
        }
    }
}
