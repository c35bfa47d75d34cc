/*
 * Names game scenes. None is value 0 and the default.
 */
namespace Assets.Scripts
{
    public enum GameSceneType
    {
        None,
        TitleScreen,
        World,
        Battle,
        Shop,
        Teleport,
        SpecClassSelection,
        ErrorNotification
    }
}
