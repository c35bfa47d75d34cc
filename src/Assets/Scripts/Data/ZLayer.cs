namespace Assets.Scripts.Data
{
    /// <summary>
    /// The layer a map picture is drawn on: the sorting order its picture id is added to.  Each sits just above the
    /// map layer it names (panoramas from 4, lower tiles 1101, events below the player from 1251, characters from 8252,
    /// upper tiles 20702, events above the player from 21800, map animations 27700, chat window 32504).
    /// </summary>
    public enum ZLayer
    {
        PicturesAbovePanorama = 100,
        PicturesAboveLowerTiles = 1150,
        PicturesAboveEventsBelowPlayer = 5000,
        Player = 8252,
        PicturesAboveUpperTiles = 21000,
        PicturesAboveEventsAbovePlayer = 25000,
        PicturesAboveWeather = 28000,
        PicturesAboveAnimations = 28100,
        PicturesAboveChatWindow = 32600
    }
}
