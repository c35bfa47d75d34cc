/*
 * Sets up the base orb with the Fire spell's animation, payload frame, name and sprite cell.
 */
using UnityEngine;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class MarandaFireOrbAI : MarandaOrbAI
    {
        public MarandaFireOrbAI(EnemyBattler owner) : base(owner, 79, 25, "Fire", new Vector2(896,288))
        {
        }
    }
}
