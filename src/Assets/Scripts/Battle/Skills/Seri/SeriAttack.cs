
/*
 * Plain magic basic attack with no overrides beyond its constructor arguments.
 */
namespace Assets.Scripts.Battle.Skills.Seri
{
    public class SeriAttack : PlayerAttack
    {
        public SeriAttack(PlayerBattler player)
            : base(74, 70, 49, player, DamageType.Magic)
        {
        }
    }
}
