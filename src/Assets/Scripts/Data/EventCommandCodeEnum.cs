namespace Assets.Scripts.Data
{
    /// <summary>
    /// RPG Maker 2003's event command codes.
    /// </summary>
    public enum EventCommandCodeEnum
    {
        StartBattle = 10710,
        FadeOut = 11010,
        ChangeOpacity = 11310
    }
}
