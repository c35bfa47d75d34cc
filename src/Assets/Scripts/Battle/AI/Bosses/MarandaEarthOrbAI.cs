/*
 * Sets up the base orb with the Earth spell's animation, payload frame, name and sprite cell.
 */
using UnityEngine;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class MarandaEarthOrbAI : MarandaOrbAI
    {
        public MarandaEarthOrbAI(EnemyBattler owner) : base(owner, 80, 42, "Earth", new Vector2(256,320))
        {
        }
    }
}
