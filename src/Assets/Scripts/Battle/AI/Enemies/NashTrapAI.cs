/*
 * When this trap dies and no valid enemies remain, it runs map event 4, unless the battle is
 * already running event commands.
 */
namespace Assets.Scripts.Battle.AI.Enemies
{
    public class NashTrapAI : EnemyAI
    {
        public NashTrapAI(EnemyBattler owner) : base(owner)
        {
        }

        public override void OnDie()
        {
            base.OnDie();
            if (Battle.ValidEnemies.Count == 0)
            {
                if (!Battle.RunningEventCommands)
                {
                    RunEvent(4);
                }
            }
        }
    }
}
