/*
 * Names battle command types. Attack is value 0 and so the default.
 */
namespace Assets.Scripts.Battle
{
    public enum BattleCommandType
    {
        Attack,
        Skills,
        Item,
        Defend,
        Wait,
        Escape,
        Status,
        StoryMode
    }
}
