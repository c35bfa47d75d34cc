/*
 * Declares no members, so the only value it has without a cast is 0.
 */
namespace Assets.Scripts.Data.Classes
{
    public enum SkillAugmentationType
    {
    }
}
