/*
 * Loads map JSON from Resources by id, naming it Map plus the id's last four digits, so 7 gives
 * Map0007.
 */
using UnityEngine;

namespace Assets.Scripts.Serialization
{
	public class MapFileReader
	{
		public static Data.Map LoadMap(int mapId)
		{
			var path = "0000" + mapId;
			path = "Map" + path.Substring(path.Length - 4, 4);
			var map = JsonUtility.FromJson<Data.Map>(Resources.Load<TextAsset>("Data/Maps/" + path).text);
			map.Id = mapId;
			return map;
		}
	}
}
