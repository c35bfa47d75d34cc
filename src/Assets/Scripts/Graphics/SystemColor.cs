namespace Assets.Scripts.Graphics
{
    /// <summary>
    /// A text colour: the index of its colour in GameFont's table (the number a message's \c[n] code names).
    /// Highlight stands outside the table; GameFont gives it the highlight colour chosen in the settings.
    /// Several uses share one colour.
    /// </summary>
    public enum SystemColor
    {
        ColorDefault = 0,
        OptionText = ColorDefault,
        c_option = ColorDefault,

        ColorOffWhite = 1,
        ColorWhite = ColorOffWhite,

        ColorCritical = 2,

        ColorDisabled = 3,
        Disabled = ColorDisabled,
        DisabledButtonText = ColorDisabled,
        ColorInactive = ColorDisabled,
        StatDown = ColorDisabled,
        Subtitle = ColorDisabled,
        ColorGeneric = ColorDisabled,
        ColorNonplayerAction = ColorDisabled,

        CriticalNumber = 4,

        ColorKnockout = 5,
        ColorInjury = ColorKnockout,

        Purple = 6,
        UltimateNumber = Purple,

        ColorMedicalAid = 7,
        StatusEffectBeneficial = ColorMedicalAid,

        HighlightD = 8,
        ColorTeleport = HighlightD,

        ColorHeal = 9,

        ColorSleep = 10,

        Red = 12,
        ColorStat = Red,
        StatusEffectHarmful = Red,

        ColorMp = 13,

        DescriptionText = 14,
        ColorDescriptor = DescriptionText,
        DisabledAndHighlighted = DescriptionText,
        OptionTextDisabledHighlighted = DescriptionText,
        FontStat = DescriptionText,
        ColorMedical = DescriptionText,

        RageBarRed = 15,

        Highlight = 16,
        FontB = Highlight,
        c_selectedOption = Highlight,
        OptionTextHighlighted = Highlight,
        ColorFriendly = Highlight
    }
}
