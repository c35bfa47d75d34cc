/*
 * Loads the "enemies" data file into an array of EnemyInfo records through DataContainer.
 */
using System;
using Assets.Scripts.Data.Enemies;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class EnemiesContainer : DataContainer<EnemiesContainer, EnemyInfo>
    {
        public EnemiesContainer()
            : base("enemies")
        {
        }
    }
}
