/*
 * Names skill lock states. Locked is value 0 and so the default.
 */
namespace Assets.Scripts.Data.Classes
{
    public enum SkillStatus
    {
        Locked,
        Unlocked
    }
}
