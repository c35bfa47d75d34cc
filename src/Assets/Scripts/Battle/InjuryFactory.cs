/*
 * Produces the status effect used as an injury, returning a new ReducedStats effect on each call.
 */
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Battle.StatusEffects.Injuries;

namespace Assets.Scripts.Battle
{
    public static class InjuryFactory
    {
        public static StatusEffect GetInjury(GameActor player)
        {
            return new ReducedStats();
        }
    }
}
