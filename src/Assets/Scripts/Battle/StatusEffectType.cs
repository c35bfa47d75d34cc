/*
 * Names status effect types. None is value 0, so an unset field of this type holds None.
 */
namespace Assets.Scripts.Battle
{
    public enum StatusEffectType
    {
        None,
        Poison,
        Burn,
        Frozen,
        Shocked,
        Slow,
        Confused,
        Marked,
        Weaken,
        Strengthen,
        AttackUp,
        DefenseDown,
        DodgeDown,
        ElvenFocus
    }
}
