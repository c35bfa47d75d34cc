/*
 * Enemy version of character stats, with no base max-MP offset and relics left out of the
 * calculation.
 */
using Assets.Scripts.Player;

namespace Assets.Scripts.Battle
{
    public class EnemyStats: CharacterStats
    {
        protected override double BaseMaxMpOffset
        {
            get { return 0; }
        }

        protected override bool IncludeRelics
        {
            get { return false; }
        }

        /// <summary>
        /// Experience granted and level, copied by EnemyBattler's constructor.
        /// </summary>
        public int Experience { get; set; }
        public int Level { get; set; }
    }
}
