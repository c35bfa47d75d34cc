// Stand-in for UnityEngine.Object: names, Unity's null rules for destroyed objects, Destroy at the end of the frame,
// Instantiate copying a whole object tree (serialized fields, references inside the tree remapped).
// Leaves out instance ids, HideFlags and object search.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Destroyed marks an object dead, and the null checks, ==, bool and Equals all read it.
    /// Instantiate clones a tree in two passes: CloneTree builds the objects and fills the map,
    /// then CopyFields rewires the copied fields through that map.
    /// </summary>
    public class Object
    {
        private string _name = "";
        [NonSerialized] internal bool Destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public static implicit operator bool(Object obj) => !IsNull(obj);

        public static bool operator ==(Object a, Object b)
        {
            var aNull = IsNull(a);
            var bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => $"{name} ({GetType().FullName})";

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.Destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                StandIn.PendingDestroys.Add((obj, Time.time + t));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                obj.DestroyNow();
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // There are no scene loads here, so every object already stays.
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>();
            StandIn.Quiet++;
            GameObject rootCopy;
            try
            {
                rootCopy = CloneTree(root, map);
                foreach (var pair in map)
                {
                    if (pair.Key is Component component)
                    {
                        CopyFields(component, pair.Value, map);
                    }
                }
                rootCopy.name = root.name + "(Clone)";
                if (parent != null)
                {
                    rootCopy.transform.SetParent(parent, worldPositionStays);
                }
            }
            finally
            {
                StandIn.Quiet--;
            }
            StandIn.ActivationChanged(rootCopy);
            return (T)map[original];
        }

        /// <summary>
        /// The base copy is memberwise, so arrays, lists and nested objects stay shared with the
        /// original, unlike Unity, which copies serialized data into the clone.
        /// </summary>
        internal virtual Object CloneAsset() => (Object)MemberwiseClone();

        internal virtual void DestroyNow() => Destroyed = true;

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.ActiveSelf = source.ActiveSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            foreach (var component in source.Components)
            {
                Component clone;
                if (component is Transform)
                {
                    clone = component is RectTransform ? copy.AddComponent<RectTransform>() : copy.transform;
                }
                else
                {
                    clone = (Component)Activator.CreateInstance(component.GetType(), true);
                    copy.Attach(clone);
                }
                map[component] = clone;
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map).transform.SetParentInternal(copy.transform);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsCopied(field))
                    {
                        field.SetValue(target, CopyValue(field.GetValue(source), map, depth));
                    }
                }
            }
        }

        private static bool IsCopied(FieldInfo field)
        {
            return !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly
                && (field.IsPublic || field.IsDefined(typeof(SerializeField)) || field.DeclaringType.Assembly == typeof(Object).Assembly);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case string _:
                // A delegate in a copied field keeps the same reference here, where Unity
                // serializes no delegates and leaves the clone's field as its constructor set it.
                case Delegate _:
                    return value;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (var i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                    }
                    return newArray;
            }
            var type = value.GetType();
            if (type.IsValueType || depth > 10)
            {
                return value;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace?.StartsWith("System") != true && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = Activator.CreateInstance(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            // Other reference values, such as dictionaries, stay shared with the original here,
            // where Unity does not serialize them and the clone keeps its own value.
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
