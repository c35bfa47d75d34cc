/*
 * Loads the "battlerAnimations" data file into an array of BattlerAnimation records through
 * DataContainer.
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class BattlerAnimationsContainer : DataContainer<BattlerAnimationsContainer, BattlerAnimation>
    {
        public BattlerAnimationsContainer()
            : base("battlerAnimations")
        {
        }
    }
}
