/*
 * Names weather types. None is value 0 and the default of this type.
 */
namespace Assets.Scripts.Data
{
    public enum WeatherType
    {
        None,
        Rain,
        Snow,
        Custom
    }
}
