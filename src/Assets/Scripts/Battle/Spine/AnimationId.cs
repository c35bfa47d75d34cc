namespace Assets.Scripts.Battle.Spine
{
    /// <summary>
    /// Ids of the animations (Database.Animations) a skill uses in place of its own casting, main or per-target
    /// animation; None keeps the skill's own.
    /// </summary>
    public static class AnimationId
    {
        public const int None = 0;
        public const int SwingWeapon = 831;
        public const int Attack1 = 832;
        public const int Attack4 = 833;
    }
}
