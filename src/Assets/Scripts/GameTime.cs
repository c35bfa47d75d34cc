namespace Assets.Scripts
{
    /// <summary>
    /// The game's clock: the time of the current frame and since the game started, in seconds.
    /// </summary>
    public static class GameTime
    {
        public static float DeltaTime
        {
            get { return UnityEngine.Time.deltaTime; }
        }

        public static float Time
        {
            get { return UnityEngine.Time.time; }
        }
    }
}
