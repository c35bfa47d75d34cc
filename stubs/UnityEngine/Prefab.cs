// Stand-in for Unity's prefab assets: builds one from a plain JSON description instead of Unity's YAML.
//   { "name": "TextBlock", "active": true, "layer": 5, "tag": "Untagged",
//     "components": [ { "type": "RectTransform", "fields": { "sizeDelta": { "x": 100, "y": 20 } } },
//                     { "type": "UnityEngine.UI.Text", "fields": { "fontSize": 16, "font": { "asset": "Fonts/Vampire" } } },
//                     { "type": "MyBehaviour", "fields": { "Label": { "ref": "Panel/Label" } } } ],
//     "children": [ { "name": "Panel", ... } ] }
// A component type is a full or short type name. Field values are fields or settable properties, converted as
// JsonUtility does; a Unity object is { "ref": "path/inside/tree" } ("" is the root) or { "asset": "Resources/path" }.
// Leaves out prefab variants, nesting of other prefab files and overrides.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Prefab
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        public static GameObject Build(string file)
        {
            var pending = new List<(Component, JObject)>();
            StandIn.BuildingAssets++;
            try
            {
                using var reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None };
                var root = BuildObject(JObject.Load(reader), null, pending);
                foreach (var (component, fields) in pending)
                {
                    SetFields(component, fields, root);
                }
                return root;
            }
            finally
            {
                StandIn.BuildingAssets--;
            }
        }

        private static GameObject BuildObject(JObject json, Transform parent, List<(Component, JObject)> pending)
        {
            var go = new GameObject((string)json["name"] ?? "GameObject")
            {
                ActiveSelf = (bool?)json["active"] ?? true,
                layer = (int?)json["layer"] ?? 0,
                tag = (string)json["tag"] ?? "Untagged"
            };
            go.transform.SetParentInternal(parent);
            foreach (var entry in (json["components"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var type = FindType((string)entry["type"]);
                if (type == null)
                {
                    Debug.LogWarning($"Prefab {go.name}: unknown component type {entry["type"]}");
                    continue;
                }
                var component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                if (entry["fields"] is JObject fields)
                {
                    pending.Add((component, fields));
                }
            }
            foreach (var child in (json["children"] as JArray ?? new JArray()).OfType<JObject>())
            {
                BuildObject(child, go.transform, pending);
            }
            return go;
        }

        /// <summary>
        /// Every instance field of any access is set here, including private fields without
        /// SerializeField and fields marked NonSerialized, which Unity's serializer leaves alone.
        /// Unity also never writes properties, while this stub falls back to a public settable
        /// property when no field has the name.
        /// </summary>
        private static void SetFields(Component component, JObject fields, GameObject root)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var entry in fields.Properties())
            {
                FieldInfo field = null;
                for (var type = component.GetType(); field == null && type != null; type = type.BaseType)
                {
                    field = type.GetField(entry.Name, flags | BindingFlags.DeclaredOnly);
                }
                var property = field == null ? component.GetType().GetProperty(entry.Name, BindingFlags.Instance | BindingFlags.Public) : null;
                if (field != null)
                {
                    field.SetValue(component, Convert(entry.Value, field.FieldType, root));
                }
                else if (property != null && property.CanWrite)
                {
                    property.SetValue(component, Convert(entry.Value, property.PropertyType, root));
                }
                else
                {
                    Debug.LogWarning($"Prefab {root.name}: {component.GetType().Name} has no field {entry.Name}");
                }
            }
        }

        private static object Convert(JToken token, Type type, GameObject root)
        {
            if (token.Type == JTokenType.Null)
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (token["asset"] != null)
                {
                    return Resources.Load((string)token["asset"], type);
                }
                var path = (string)token["ref"];
                var target = string.IsNullOrEmpty(path) || path == "." ? root.transform : root.transform.Find(path);
                if (target == null)
                {
                    return null;
                }
                return type == typeof(GameObject) ? target.gameObject : (object)target.gameObject.GetComponent(type);
            }
            var element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null && typeof(Object).IsAssignableFrom(element))
            {
                var items = token.Select(t => Convert(t, element, root)).ToArray();
                var array = Array.CreateInstance(element, items.Length);
                Array.Copy(items, array, items.Length);
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            return token.ToObject(type, JsonUtility.Serializer);
        }

        /// <summary>
        /// Unity's prefab files name a script by its asset identifier. Here the first Component
        /// type whose full name matches is taken, or else the first whose short name matches, so
        /// types sharing a short name resolve to whichever one the assembly scan meets first.
        /// </summary>
        private static Type FindType(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (!_types.TryGetValue(name, out var found))
            {
                var candidates = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).Where(t => typeof(Component).IsAssignableFrom(t)).ToList();
                found = candidates.FirstOrDefault(t => t.FullName == name) ?? candidates.FirstOrDefault(t => t.Name == name);
                _types[name] = found;
            }
            return found;
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
