using Assets.Scripts.Game;
using System.Collections.Generic;

namespace Assets.Scripts.Utilities
{
	public static class ListUtility
	{
        /// <summary>
        /// Performs update on a list of objects and removes objects from list which are marked as disposed
        /// </summary>
        public static void UpdateAndRemoveDisposedObjectsFromList<T>(this IList<T> list) where T : IDisposableGameObject
		{
			bool foundAnObjectMarkedForRemoval = false;
			for (int i = 0; i < list.Count; ++i)
			{
				list[i].Update();
				if (list[i].Disposed)
				{
					foundAnObjectMarkedForRemoval = true;
				}
			}

			if (foundAnObjectMarkedForRemoval)
			{
				// remove old objects (always a smaller list so less iterations)
				List<T> idsToBeRemoved = new List<T>();
				for (int i = 0; i < list.Count; ++i)
				{
					if (list[i].Disposed)
					{
						idsToBeRemoved.Add(list[i]);
					}
				}
				// Remove takes out the first equal entry, one per collected item.
				for (int i = 0; i < idsToBeRemoved.Count; ++i)
				{
					list.Remove(idsToBeRemoved[i]);
				}
			}
		}
	}
}
