/*
 * Thin forwarding layer over the Steamworks.NET static classes so callers can work through
 * ISteamApiWrapper. Each construction overwrites the static Instance, so it refers to the most
 * recently created wrapper. Achievement methods take the string name Steam uses, and
 * ClearAllAchievements builds those names from the Achievements enum before committing them.
 */
using System;
using UnityEngine;
using Steamworks;
using Assets.Scripts;
using Assets.Scripts.Utilities;

namespace Assets.Libraries.Steam
{
    public class SteamApiWrapper : ISteamApiWrapper
    {
        public static SteamApiWrapper Instance { get; private set; }

        public SteamApiWrapper()
        {
            Instance = this;
        }

        public bool Init()
        {
            return SteamAPI.Init();
        }

        public void Shutdown()
        {
            SteamAPI.Shutdown();
        }

        public bool ClearAchievement(string name)
        {
            return SteamUserStats.ClearAchievement(name);
        }

        public bool StoreStats()
        {
            return SteamUserStats.StoreStats();
        }

        public bool RequestCurrentStats()
        {
            return SteamUserStats.RequestCurrentStats();
        }

        public string GetUsername()
        {
            string username = string.Empty;
            try
            {
                // Any exception from Steamworks is logged and the caller gets an empty string
                // instead of the exception.
                username = SteamFriends.GetPersonaName();
            }
            catch (Exception ex)
            {
                Logging.LogError("Failed to get Steam username.  Details: " + ex.ToString());
            }
            return username;
        }

        public bool GetAchievement(string name, out bool unlocked)
        {
            // Returns false when Steam cannot answer, in which case unlocked should not be relied
            // on.
            return SteamUserStats.GetAchievement(name, out unlocked);
        }

        public bool SetAchievement(string name)
        {
            return SteamUserStats.SetAchievement(name);
        }

        public void ClearAllAchievements()
        {
            foreach (Achievements achievement in Enum.GetValues(typeof(Achievements)))
            {
                // None is skipped, so only the other enum members are cleared.
                if (achievement != Achievements.None)
                {
                    ClearAchievement(achievement.GetDescription());
                }
            }

            // Clears stay local until StoreStats runs, so one commit after the loop covers every
            // cleared achievement.
            StoreStats();
        }
    }
}
