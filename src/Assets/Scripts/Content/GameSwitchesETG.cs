namespace Assets.Scripts.Content
{
    /// <summary>
    /// Ids of the game's switches that the code reads or sets by name.
    /// </summary>
    public enum GameSwitchesETG
    {
        ShowTutorialMessages = 16,
        DEFEATED_DRACULA = 152,
        COLORBLIND_MODE = 4997
    }
}
