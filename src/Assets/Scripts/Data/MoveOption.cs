/*
 * Names movement options. Normal is value 0 and the default.
 */
namespace Assets.Scripts.Data
{
    public enum MoveOption
    {
        Normal,
        Skippable,
        ForceThrough,
        ThroughIfCantMove,
        IgnoreIfCantMove
    }
}
