/*
 * Keeps one platform handler shared by all callers and forwards calls to it. Unlocks only pass
 * once Initialize has succeeded and while no disable is in effect; Update and Shutdown reach the
 * handler whenever one is set.
 */
namespace Assets.Scripts
{
    /// <summary>
    /// Achievement handler, forwards achievement unlocks to a platform specific handler
    /// unless achievements have been disabled.
    /// </summary>
    public static class AchievementHandler
    {
        private static bool _initialized;
        private static IAchievementHandler _platformSpecificAchievementHandler;

        private static bool _achievementsDisabled;
        public static void Initialize(IAchievementHandler achievementhandler)
        {
            // A null handler leaves any earlier handler and initialization state unchanged.
            if (achievementhandler == null)
                return;

            _platformSpecificAchievementHandler = achievementhandler;
            // If the platform handler reports failure, unlocks stay blocked, but Update and
            // Shutdown still forward to it.
            _initialized = _platformSpecificAchievementHandler.Initialize();
        }

        public static void DisableAchievements()
        {
            _achievementsDisabled = true;
        }

        public static void EnableAchievements()
        {
            _achievementsDisabled = false;
        }

        public static void UnlockAchievement(Achievements achievement)
        {
            if (!_initialized || _achievementsDisabled || _platformSpecificAchievementHandler == null)
                return;

            // Achievements the platform already holds are skipped, so each one is sent at most
            // once per check.
            if (_platformSpecificAchievementHandler.HasAchievement(achievement))
                return;

            _platformSpecificAchievementHandler.UnlockAchievement(achievement);
        }

        public static void Update()
        {
            if (_platformSpecificAchievementHandler != null)
                _platformSpecificAchievementHandler.Update();
        }

        private static bool _disposed = false;

        public static void Shutdown()
        {
            // Repeated Shutdown calls reach the platform handler only once.
            if (_disposed)
                return;

            _disposed = true;

            if (_platformSpecificAchievementHandler != null)
                _platformSpecificAchievementHandler.Shutdown();
        }
    }
}
