/*
 * Sets up the base orb with the Ice spell's animation, payload frame, name and sprite cell.
 */
using UnityEngine;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class MarandaIceOrbAI : MarandaOrbAI
    {
        public MarandaIceOrbAI(EnemyBattler owner) : base(owner, 77, 40, "Ice", new Vector2(128,320))
        {
        }
    }
}
