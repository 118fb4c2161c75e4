/*
 * Lets Unity serialize a reference held as interface type T by copying it into a serialized
 * UnityEngine.Object field before saving, then casting it back to T after loading.
 */
using System;
using UnityEngine;

namespace SoltaVex.Core
{
	[Serializable]
	public abstract class SerializedInterface
	{
		public abstract Type GetInterfaceType();
	}

	[Serializable]
	public class SerializedInterface<T> : SerializedInterface, ISerializationCallbackReceiver where T : class
	{
		[SerializeField] private UnityEngine.Object _target;

		private T _interface;
		public SerializedInterface(T target)
		{
			_interface = target;
		}
		
		public T AsInteface()
		{
			return _interface;
		}
		
		public override Type GetInterfaceType()
		{
			return typeof(T);
		}
		
		void ISerializationCallbackReceiver.OnBeforeSerialize()
		{
			// Implementers that are not a UnityEngine.Object become null here and are not saved.
			_target = _interface as UnityEngine.Object;
		}
		
		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			_interface = _target as T;
		}
	}
}
