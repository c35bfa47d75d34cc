/*
 * Holds a troop id with two nullable overrides, one for escaping and one for the battle map.
 */
namespace Assets.Scripts.UI.Menus
{
    public struct QueuedBattle
    {
        public int TroopId;
        public bool? CanEscapeOverride;
        public int? BattleMapOverrideId;
    }
}
