/*
 * Names event draw layers. BelowCharacters is value 0 and the default.
 */
namespace Assets.Scripts.Data
{
    public enum EventLayer
    {
        BelowCharacters,
        SameAsCharacters,
        AboveCharacters,
        UpperLayer
    }
}
