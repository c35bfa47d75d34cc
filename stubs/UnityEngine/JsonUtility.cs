// Stand-in for Unity's JsonUtility on Newtonsoft.Json, with Unity's rules: public fields and [SerializeField]
// private fields of serializable types ([Serializable] classes and structs, primitives, enums as numbers, strings,
// arrays and List<T>); no properties, no dictionaries; null strings and lists are written empty.
// Leaves out references to Unity objects (instance ids) and the depth limit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// One Newtonsoft serializer, built once, does all reading and writing. Its resolver picks
    /// fields base class first and wraps each field's value provider for writing.
    /// </summary>
    public static class JsonUtility
    {
        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            DateParseHandling = DateParseHandling.None,
            FloatFormatHandling = FloatFormatHandling.DefaultValue
        });

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var writer = new StringWriter();
            using (var json = new JsonTextWriter(writer) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                Serializer.Serialize(json, obj);
            }
            return writer.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// Newtonsoft also reads a top-level array or primitive here, where Unity throws an
        /// ArgumentException because the JSON must represent an object type.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            using var reader = new JsonTextReader(new StringReader(json));
            return Serializer.Deserialize(reader, type);
        }

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                var seen = new HashSet<string>();
                for (var type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    var declared = new List<MemberInfo>();
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute))
                            && !field.IsInitOnly && IsSerializable(field.FieldType) && seen.Add(field.Name))
                        {
                            declared.Add(field);
                        }
                    }
                    members.InsertRange(0, declared);
                }
                return members;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                // Unity fills an object that has no parameterless constructor without running a constructor.
                var contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                property.ValueProvider = new EmptyForNull(property.ValueProvider, property.PropertyType);
                return property;
            }

            private static bool IsSerializable(Type type)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
                {
                    return true;
                }
                if (type.IsArray)
                {
                    return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializable(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
                }
                return !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
            }
        }

        private sealed class EmptyForNull : IValueProvider
        {
            private readonly IValueProvider _inner;
            private readonly Type _type;

            public EmptyForNull(IValueProvider inner, Type type)
            {
                _inner = inner;
                _type = type;
            }

            public object GetValue(object target)
            {
                var value = _inner.GetValue(target);
                if (value != null)
                {
                    return value;
                }
                if (_type == typeof(string))
                {
                    return "";
                }
                if (_type.IsArray)
                {
                    return Array.CreateInstance(_type.GetElementType(), 0);
                }
                // A null field of a [Serializable] class type is written as null here, where Unity
                // writes an object with default field values.
                return _type.IsGenericType ? Activator.CreateInstance(_type) : null;
            }

            public void SetValue(object target, object value) => _inner.SetValue(target, value);
        }
    }
}
