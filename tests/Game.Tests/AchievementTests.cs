/*
 * Checks that an achievement unlocked through AchievementHandler with the Steam handler is set in
 * SteamUserStats under its Steam name, while one unlocked between DisableAchievements and
 * EnableAchievements stays unset.
 */
using Assets.Libraries.Steam;
using Assets.Scripts;
using Steamworks;
using Xunit;

namespace Game.Tests
{
    public class AchievementTests
    {
        [Fact]
        public void UnlockReachesSteamUnderItsPlatformNameUnlessAchievementsAreDisabled()
        {
            AchievementHandler.Initialize(new SteamAchievementHandler());

            AchievementHandler.UnlockAchievement(Achievements.ReachMaxLevel);
            AchievementHandler.DisableAchievements();
            AchievementHandler.UnlockAchievement(Achievements.DefeatAVampire);
            AchievementHandler.EnableAchievements();

            SteamUserStats.GetAchievement("ACH_REACH_MAX_LEVEL", out bool maxLevel);
            SteamUserStats.GetAchievement("ACH_DEFEAT_A_VAMPIRE", out bool vampire);
            Assert.True(maxLevel);
            Assert.False(vampire);
        }
    }
}
