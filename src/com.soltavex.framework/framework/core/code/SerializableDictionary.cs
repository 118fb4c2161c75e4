/*
 * Keeps a key-to-value map in two parallel lists that Unity can serialize: the key at index i in
 * keys pairs with the value at index i in values. Each lookup is a linear IndexOf scan, so reads,
 * writes and removals cost time proportional to Count. Add appends to both lists and Remove
 * deletes from both at the same index, which keeps them aligned. The nested enumerator walks both
 * lists in step, and both CopyTo methods rebuild pairs by index.
 */
namespace SoltaVex.Core
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Serialization;

	[Serializable]
	public class SerializableDictionary <TKey, TValue> : 
		IEnumerable<KeyValuePair<TKey, TValue>>, 
		ICollection<KeyValuePair<TKey, TValue>>, 
		IDictionary<TKey, TValue>, IEnumerable, ICollection {
		
		
		/// <summary>
		/// The attribute lets data saved under the field name "keys" load into this list; order
		/// must match values.
		/// </summary>
		[SerializeField]
		[FormerlySerializedAsAttribute("keys")]
		private List<TKey> keys = new List<TKey>();
		
		[SerializeField]
		[FormerlySerializedAsAttribute("values")]
		private List<TValue> values = new List<TValue>();
		
		/// <summary>
		/// Handed out only through ICollection.SyncRoot; nothing in this class locks on it.
		/// </summary>
		protected object _syncRoot = new object();
		
		public SerializableDictionary() {
		}
		
		public bool ContainsValue(TValue val) {
			return this.values.Contains(val);
		}
		
		/// <summary>
		/// Returns the live list itself, so changes made through this collection alter the
		/// dictionary and can break the pairing with values.
		/// </summary>
		public ICollection<TKey> Keys {
			get {
				return this.keys;
			}
		}
		
		public ICollection<TValue> Values {
			get {
				return this.values;
			}
		}
		
		/// <summary>
		/// The getter scans twice, once for Contains and once for IndexOf; a missing key throws
		/// KeyNotFoundException.
		/// </summary>
		public TValue this[TKey key] {
			get {
				if (!keys.Contains(key)) {
					throw new KeyNotFoundException("Attempt to get a key " + key + " was attempted and not found");
				}
				return this.values[this.keys.IndexOf(key)];
			}
			// Assigning to a missing key adds it, like Dictionary, instead of throwing.
			set {
				if (!keys.Contains(key)) {
					Add(key, value);
					return;
				}
				this.values[this.keys.IndexOf(key)] = value;
			}
		}
		
		/// <summary>
		/// A null key throws here, while ContainsKey and the indexer pass null straight to
		/// List.Contains.
		/// </summary>
		public bool TryGetValue(TKey key, out TValue val) {
			if(key == null) {
				throw new ArgumentNullException("key is null");
			}
			int index = this.keys.IndexOf(key);
			
			if(index >= 0) {
				val = this.values[index];
				return true; // key found
			}
			
			val = default(TValue);
			
			return false; // key not found
		}
		
		public bool ContainsKey(TKey key) {
			return this.keys.Contains(key);
		}
		
		/// <summary>
		/// Duplicates are rejected first, so each key appears at most once and IndexOf always finds
		/// its single slot.
		/// </summary>
		public void Add(TKey key, TValue val) {
			if (keys.Contains(key)) {
				throw new ArgumentException("Attempted to add duplicate key: " + key);
			}
			if (this.keys == null) {
				throw new ArgumentNullException("key is null");
			}
			this.keys.Add(key);
			this.values.Add(val);
		}
		
		/// <summary>
		/// The value is removed by index before the key so both lists shrink at the same position;
		/// keys.Remove drops the first match, which is the same slot because keys are unique.
		/// </summary>
		public bool Remove(TKey key) {
			if(key == null) {
				throw new ArgumentNullException("key is null");
			}
			int index = this.keys.IndexOf(key);
			if(index < 0) {
				return false; // key not found
			}
			
			this.values.RemoveAt(index);
			this.keys.Remove(key);
			
			return true;
		}
		
		IEnumerator IEnumerable.GetEnumerator() {			
			return GetEnumerator();
		}
		
		IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() {
			return GetEnumerator();
		}
		
		
		/// <summary>
		/// Pairs a keys enumerator with a values enumerator; the two must advance together to
		/// produce matching pairs.
		/// </summary>
		public class Enumerator : IEnumerator<KeyValuePair<TKey, TValue>>, IEnumerator, IDisposable, IDictionaryEnumerator {
			
			private IEnumerator<TKey> _keysEnum;
			private IEnumerator<TValue> _valuesEnum;

			bool disposedValue = false;
			
			public Enumerator (List<TKey> keys, List<TValue> values) {
				this._keysEnum   = keys.GetEnumerator();
				this._valuesEnum = values.GetEnumerator();
			}
			
			DictionaryEntry IDictionaryEnumerator.Entry {
				get { 
					return new DictionaryEntry(this.Current.Key, this.Current.Value);
				}
			}
			
			object IDictionaryEnumerator.Key {
				get {
					return this.Current.Key;
				}
			}
			
			object IDictionaryEnumerator.Value {
				get {
					return this.Current.Value;	
				}
			}
			
			object IEnumerator.Current {
				get {
					return this.Current;
				}
			}
			
			/// <summary>
			/// Any exception from either inner enumerator is rethrown as InvalidOperationException.
			/// </summary>
			public KeyValuePair<TKey, TValue> Current {
				get {
					try {
						return new KeyValuePair<TKey, TValue>(this._keysEnum.Current, this._valuesEnum.Current);
					} catch {
						throw new InvalidOperationException();
					}
				}
			}
			
			/// <summary>
			/// Both enumerators are always advanced; the result is true only if both had another
			/// element, so with three keys and three values the fourth call returns false.
			/// </summary>
			public bool MoveNext() {
				bool result = _keysEnum.MoveNext();
				result &= _valuesEnum.MoveNext();
				
				return result;
			}
			
			public void Reset() {
				_keysEnum.Reset();
				_valuesEnum.Reset();
			}
			
			public void Dispose() {
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// The flag makes repeated Dispose calls dispose the inner enumerators only once.
			/// </summary>
			public virtual void Dispose(bool disposing) {
				if (!this.disposedValue) {
					this._keysEnum.Dispose();
					this._valuesEnum.Dispose();
					this.disposedValue = true;
				}
			}
		}
		
		/// <summary>
		/// Returns the concrete Enumerator type so foreach over this class can use it directly.
		/// </summary>
		public Enumerator GetEnumerator() {				
			return new Enumerator(this.keys, this.values);
		}
		
		#region implementation of ICollection
		
		object ICollection.SyncRoot
		{
			get
			{
				return this._syncRoot;
			}
		}
		
		bool ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}
		
		bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly {
			get { return false; }
		}
				
		public int Count {
			get { return this.keys.Count; }
		}	
		
		/// <summary>
		/// Matches only when the key exists and the stored value at that index equals the given
		/// value.
		/// </summary>
		bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> pair) {
			int index = this.keys.IndexOf(pair.Key);
			return index >= 0 && this.values[index].Equals(pair.Value);
			
		}
		
		void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> pair) { Add(pair.Key, pair.Value); }
		/// <summary>
		/// Removes the pair only when both key and value match; a key with a different value is
		/// left alone.
		/// </summary>
		bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> pair) {
			if (this.keys.Contains(pair.Key)) {
				if (this[pair.Key].Equals(pair.Value)) {
					return Remove(pair.Key);
				}
			}
			
			return false;
		}
		
		void ICollection.CopyTo(System.Array array, int index) {
			if (array == null) {
				throw new ArgumentNullException("array to copy to is null");
			}
			if (index < 0) {
				throw new ArgumentOutOfRangeException("index is less than zero");
			}
			// Room is checked before copying: with array length 5, index 3 and Count 3, 5 - 3 = 2
			// < 3 throws.
			if (array.Length - index < this.keys.Count) {
				throw new ArgumentException("The number of elements in the source ICollection is greater than the available space from 'index' to the end of the destination 'array'");
			}
			if (array.Rank > 1) {
				throw new ArgumentException("array cannot be multidimensional");
			}
			// Element type must accept KeyValuePair values, since SetValue writes boxed pairs into
			// the untyped array.
			if (!typeof(KeyValuePair<TKey, TValue>).IsAssignableFrom(array.GetType().GetElementType())) {
				throw new ArgumentException(string.Format("ICollection type: KeyValuePair<{0},{1}> is not assignable from the array's element type", typeof(TKey).Name, typeof(TValue).Name));
			}
			
			for (int i = 0; i < this.keys.Count; i++) {
				array.SetValue(new KeyValuePair<TKey, TValue>(this.keys[i], this.values[i]), index + i);
			}
		}

		#endregion
		
		#region implementation of ICollection<KeyValuePair<TKey,TValue>>
		/// <summary>
		/// Writes pairs in list order starting at index, after the same null, range and space
		/// checks as the untyped overload.
		/// </summary>
		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int index) {	
			if (array == null) {
				throw new ArgumentNullException("array to copy to is null");
			}
			if (index < 0) {
				throw new ArgumentOutOfRangeException("index is less than zero");
			}
			if (array.Length - index < this.keys.Count) {
				throw new ArgumentException("The number of elements in the source ICollection is greater than the available space from 'index' to the end of the destination 'array'");
			}
			
			for (int i = 0; i < this.keys.Count; i++) {
				array[i + index] = new KeyValuePair<TKey, TValue>(this.keys[i], this.values[i]);
			}
		}

		/// <summary>
		/// Both lists are cleared together so they stay the same length.
		/// </summary>
		public void Clear() {
			this.keys.Clear();
			this.values.Clear();
		}
		#endregion

	}
}
