/*
 * Checks that ListUtility's single pass updates every object once and drops those whose update
 * count has reached their lifetime.
 */
using System.Collections.Generic;
using Assets.Scripts.Game;
using Assets.Scripts.Utilities;
using Xunit;

namespace Game.Tests
{
    public class ListUtilityTests
    {
        private class Countdown : IDisposableGameObject
        {
            public int Updates;
            public int Lifetime;
            public bool Disposed => Updates >= Lifetime;

            public void Update()
            {
                Updates++;
            }
        }

        [Fact]
        public void EveryObjectIsUpdatedAndThoseThatDisposedAreRemoved()
        {
            var shortLived = new Countdown { Lifetime = 1 };
            var longLived = new Countdown { Lifetime = 3 };
            var list = new List<Countdown> { shortLived, longLived, new Countdown { Lifetime = 1 } };

            // One pass updates all three once. Both Lifetime 1 objects reach their limit and are
            // removed, while the Lifetime 3 one stays with a single update.
            ListUtility.UpdateAndRemoveDisposedObjectsFromList(list);

            Assert.Equal(new[] { longLived }, list);
            Assert.Equal(1, shortLived.Updates);
            Assert.Equal(1, longLived.Updates);
        }
    }
}
