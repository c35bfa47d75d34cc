// Stand-in for Rewired's Input Manager data: only the keyboard map, read as JSON.
// Leaves out joystick and mouse maps, categories, layouts and input behaviours.
using System;
using UnityEngine;

namespace Rewired.Data
{
    [Serializable]
    public class KeyboardMapData
    {
        public ActionKeys[] actions = new ActionKeys[0];

        // Reads Resources/Rewired/KeyboardMap.json; no file means no keys.
        public static KeyboardMapData Load()
        {
            var asset = Resources.Load<TextAsset>("Rewired/KeyboardMap");
            return asset == null ? new KeyboardMapData() : JsonUtility.FromJson<KeyboardMapData>(asset.text);
        }
    }

    [Serializable]
    public class ActionKeys
    {
        public int id;
        public string name;
        public string[] keys = new string[0];
    }
}
