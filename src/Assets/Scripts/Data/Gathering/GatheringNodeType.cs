/*
 * Names gathering node types. Mining is value 0 and the default; DoNotAnimate is also a member.
 */
namespace Assets.Scripts.Data.Gathering
{
    public enum GatheringNodeType
    {
        Mining,
        WaterMining,
        Harvesting,
        Fishing,
        DoNotAnimate
    }
}
