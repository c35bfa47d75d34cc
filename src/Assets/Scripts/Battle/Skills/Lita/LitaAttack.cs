/*
 * Lita's basic attack, created as a physical PlayerAttack, whose damage type becomes Unaspected
 * when the caster's specialization is Valkyrie.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.Battle.Skills.Lita
{
    public class LitaAttack : PlayerAttack
    {
        public override DamageType DamageType
        {
            get
            {
                var baseType = base.DamageType;
                // Any other specialization keeps the inherited type.
                return Caster.BattlerStats.SpecializationClass != CharacterSpecializationClass.Valkyrie
                    ? baseType
                    : DamageType.Unaspected;
            }
        }

        public LitaAttack(PlayerBattler player) : base(21, 16, 51, player, DamageType.Physical)
        {
        }
    }
}
