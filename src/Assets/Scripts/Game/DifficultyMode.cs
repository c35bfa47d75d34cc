/*
 * Names difficulty modes. Story, not Normal, is value 0 and so the default.
 */
namespace Assets.Scripts.Game
{
    public enum DifficultyMode
    {
        Story,
        Normal,
        Hard,
        Expert
    }
}
