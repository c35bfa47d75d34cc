/*
 * Enemy AI that differs from the base only by showing a channeling bar.
 */
namespace Assets.Scripts.Battle.AI
{
    public class BossAI : EnemyAI
    {
        public BossAI(EnemyBattler owner) : base(owner)
        {
        }

        protected override bool ShowChannelingBar => true;
    }
}
