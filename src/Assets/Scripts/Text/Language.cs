using System.ComponentModel;

namespace Assets.Scripts.Text
{
    /// <summary>
    /// A language of the game's text.  English and Japanese are the columns after the key
    /// column in the localization file, so their values are those columns' numbers.
    /// </summary>
    public enum Language
    {
        Unspecified = 0,
        [Description("Raw Text")]
        RawText = 1,
        English = 2,
        [Description("日本語")]
        Japanese = 3,
        Auto = 4,
        Off = 5,
        Debug = 6
    }
}
