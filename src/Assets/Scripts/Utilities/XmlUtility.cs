/*
 * Helpers for hand-written IXmlSerializable readers. They read a wrapper element holding repeated
 * children, or one optional child, and they parse space-separated lists of numbers or booleans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Assets.Scripts.Utilities
{
	public static class XmlUtility
	{
		private static Dictionary<Type, XmlSerializer> _cachedSerializers = new Dictionary<Type, XmlSerializer>();

		public static T[] ReadArray<T>(XmlReader reader, string nodeName = "") where T: class, IXmlSerializable, new()
		{
            if (!_cachedSerializers.ContainsKey(typeof(T)))
			{
				_cachedSerializers[typeof(T)] = new XmlSerializer(typeof(T));
			}

			var serializer = _cachedSerializers[typeof(T)];

			List<T> deserializedObjects = new List<T>();

			// The child element name defaults to the type's last dotted segment, for example
			// "Item" for a type named Game.Data.Item.
			string defaultObjectTypeName = string.IsNullOrEmpty(nodeName) ? typeof(T).ToString().Split('.').Last() : nodeName;

            // Consumes the wrapper's start tag. The loop below needs each ReadXml to move the
            // reader past its own element, and it stops at the first child whose name differs.
            reader.ReadStartElement();

			while (reader.Name == defaultObjectTypeName)
			{
				T deserializedObject = new T();
				deserializedObject.ReadXml(reader);
				deserializedObjects.Add(deserializedObject);
			}

			reader.ReadEndElement();

			return deserializedObjects.ToArray();
		}

		public static T ReadObject<T>(XmlReader reader, string nodeName = "") where T: class, IXmlSerializable, new()
		{
			T deserializedObject = null;
			string defaultObjectTypeName = string.IsNullOrEmpty(nodeName) ? typeof(T).ToString().Split('.').Last() : nodeName;

            reader.ReadStartElement();

            // Returns null when the first child is not the expected element; the wrapper's end tag
            // is consumed either way.
            if (reader.Name == defaultObjectTypeName)
			{
                deserializedObject = new T();

				deserializedObject.ReadXml(reader);
			}

			reader.ReadEndElement();

			return deserializedObject;
		}

		public static long[] ParseStringLongArray(string array)
		{
			if (string.IsNullOrEmpty(array))
			{
				return new long[0];
			}
			// long.Parse throws on any token that is not a valid long.
			return array.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(x => long.Parse(x)).ToArray();
		}

		public static int[] ParseStringIntArray(string array)
		{
			if (string.IsNullOrEmpty(array))
			{
				return new int[0];
			}
			// Tokens outside the int range but valid as uint are reinterpreted bit for bit, so
			// "4294967295" becomes -1. A token that parses as neither is logged and becomes 0.
			return array.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(x => {
				int parsed = 0;
				if (!int.TryParse(x, out parsed))
				{
					try
					{
						parsed = BitConverter.ToInt32(BitConverter.GetBytes(uint.Parse(x)), 0);
					}
					catch(Exception e)
					{
						Logging.LogError("Failed to convert unsigned int to negative int: " + x + ". Reason: " + e.Message);
					}
				}
				return parsed;
			}).ToArray();
		}

        public static bool ParseCharAsBool(string letter)
        {
            return letter == "T";
        }

        public static bool[] ParseStringBoolArray(string array)
        {
            if (string.IsNullOrEmpty(array))
            {
                return new bool[0];
            }
            // Only the exact token "T" is true; every other token is false.
            return array.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(x => x == "T").ToArray();
        }
	}
}
