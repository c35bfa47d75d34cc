/*
 * Names when a status effect expires. StartOfTurn is value 0 and the default.
 */
namespace Assets.Scripts.Battle
{
    public enum StatusEffectExpirationTime
    {
        StartOfTurn,
        EndOfTurn,
        Both
    }
}
