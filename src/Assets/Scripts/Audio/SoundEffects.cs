/*
 * Plays the menu and battle system sounds: each public method passes one fixed sound name to
 * AudioInterface.PlaySound, so callers never handle the names. The methods keep no state and can
 * be called in any order.
 */
namespace Assets.Scripts.Audio
{
    /// <summary>
    /// The system sound effects of menus and battles.
    /// </summary>
    public static class SoundEffects
    {
        /// <summary>
        /// These are the sound names handed to AudioInterface.PlaySound. Changing one changes what
        /// every caller of the matching method hears.
        /// </summary>
        private const string Cursor = "Cursor1";
        private const string Decision = "Decision1";
        private const string Cancel = "Cancel1";
        private const string Buzzer = "Buzzer1";
        private const string BeginBattle = "Battle1";
        private const string EnemyAttack = "Attack1";
        private const string EnemyDeath = "Collapse1";

        public static void PlayCursor()
        {
            AudioInterface.PlaySound(Cursor);
        }

        public static void PlayDecision()
        {
            AudioInterface.PlaySound(Decision);
        }

        public static void PlayCancel()
        {
            AudioInterface.PlaySound(Cancel);
        }

        public static void PlayBuzzer()
        {
            AudioInterface.PlaySound(Buzzer);
        }

        public static void PlayBeginBattleSound()
        {
            AudioInterface.PlaySound(BeginBattle);
        }

        public static void PlayEnemyAttack()
        {
            AudioInterface.PlaySound(EnemyAttack);
        }

        public static void PlayEnemyDeath()
        {
            AudioInterface.PlaySound(EnemyDeath);
        }
    }
}
