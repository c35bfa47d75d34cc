/*
 * Names target types. None is value 0 and so the default of this type.
 */
namespace Assets.Scripts.Battle
{
    public enum TargetType
    {
        None,
        Player,
        AnyPlayer,
        DeadPlayer,
        Enemy,
        UnscoutedEnemy,
        Self,
        Anyone,
        Everyone
    }
}
