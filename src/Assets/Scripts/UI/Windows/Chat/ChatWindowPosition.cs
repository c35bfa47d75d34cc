namespace Assets.Scripts.UI.Windows.Chat
{
    /// <summary>
    /// Where the message window stands, as RPG Maker numbers it; each step is 80 pixels further down.
    /// </summary>
    public enum ChatWindowPosition
    {
        Top = 0,
        Middle = 1,
        Bottom = 2
    }
}
