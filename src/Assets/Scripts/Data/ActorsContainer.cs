/*
 * Loads the "actors" data file into an array of Actor records through DataContainer.
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class ActorsContainer : DataContainer<ActorsContainer, Actor>
    {
        public ActorsContainer()
            : base("actors")
        {
        }
    }
}
