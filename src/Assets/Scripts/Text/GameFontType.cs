namespace Assets.Scripts.Text
{
    /// <summary>
    /// The kinds of text GameFont has a font for.  The shorter names stand for the font of the same look.
    /// </summary>
    public enum GameFontType
    {
        BattleRoundStartText,
        BattleText,
        ChatText,
        FloatingText,
        LevelUpScreenText,
        MenuHeader,
        MenuText,
        ListText,
        OutlinedMenuText,
        SmallMono,
        TitleScreen,
        UltimateDamageText,
        VampireProphecyGarbledText,

        Menu = MenuText,
        Small = SmallMono,
        UltimateText = UltimateDamageText,
        VampireProphecy = MenuText
    }
}
