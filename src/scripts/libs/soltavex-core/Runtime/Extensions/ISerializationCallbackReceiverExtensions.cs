using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace SoltaVex.Core
{
	public static class ISerializationCallbackReceiverExtensions
	{
		// Use this before serialization to convert your dictionary into two lists or arrays (then mark those as SerializableMembers)
		public static void writeDictionary<TKey, TValue>(this ISerializationCallbackReceiver self, Dictionary<TKey, TValue> dict, ref TKey[] keysField, ref TValue[] valueField)
		{
			keysField = dict.Keys.ToArray();
			valueField = dict.Values.ToArray();
		}

		// Use this after deserialization to convert to your dictionary again
		public static void readDictionary<TKey, TValue>(this ISerializationCallbackReceiver self, ref Dictionary<TKey, TValue> dict, TKey[] keysField, TValue[] valueField)
		{
			dict.Clear();
			for (int i = 0; i < keysField.Length; i++)
			{
				dict.Add(keysField[i], valueField[i]);
			}
		}
	}
}
