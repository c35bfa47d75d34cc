/*
 * Uses the default EnemyAI turn logic with no overrides.
 */
namespace Assets.Scripts.Battle.AI
{
    public class RandomAI : EnemyAI
    {
        public RandomAI(EnemyBattler owner) : base(owner)
        {

        }
    }
}
