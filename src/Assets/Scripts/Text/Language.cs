using System.ComponentModel;

namespace Assets.Scripts.Text
{
    /// <summary>
    /// A language of the game's text.  English and Japanese are the columns after the key column in the
    /// localization file, so their values are those columns' numbers.  Auto (the platform's default) stands for
    /// no choice yet; Off and Debug show the raw text.
    /// </summary>
    public enum Language
    {
        Unspecified = 0,
        Auto = Unspecified,
        [Description("Raw Text")]
        RawText = 1,
        Off = RawText,
        Debug = RawText,
        English = 2,
        [Description("日本語")]
        Japanese = 3
    }
}
