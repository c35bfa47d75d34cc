/*
 * Names map types. None is value 0 and the default; Dungeon is the only other member.
 */
namespace Assets.Scripts.Data
{
    public enum MapType
    {
        None,
        Dungeon
    }
}
