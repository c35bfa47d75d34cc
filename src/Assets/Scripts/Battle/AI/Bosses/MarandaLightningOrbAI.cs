/*
 * Sets up the base orb with the Lightning spell's animation, payload frame, name and sprite cell.
 */
using UnityEngine;

namespace Assets.Scripts.Battle.AI.Bosses
{
    public class MarandaLightningOrbAI : MarandaOrbAI
    {
        public MarandaLightningOrbAI(EnemyBattler owner) : base(owner, 78, 20, "Lightning", new Vector2(0,320))
        {
        }
    }
}
