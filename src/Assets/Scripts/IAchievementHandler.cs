namespace Assets.Scripts
{
    /// <summary>
    /// A platform specific achievement handler.
    /// </summary>
    public interface IAchievementHandler
    {
        bool Initialize();
        bool HasAchievement(Achievements achievement);
        void UnlockAchievement(Achievements achievement);
        void Update();
        void Shutdown();
    }
}
