// Stand-in for LitJSON as vendored by SoltaVex (SoltaVex.ThirdParty.LitJson): a JSON value tree (object, array, string, natural, real, boolean).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace SoltaVex.ThirdParty.LitJson
{
    public class JsonData : IDictionary
    {
        private JsonType _type;
        private List<string> _keys;
        private Dictionary<string, JsonData> _members;
        private List<JsonData> _items;
        private string _string;
        private long _natural;
        private double _real;
        private bool _boolean;

        public JsonData()
        {
        }

        public JsonData(string value)
        {
            _type = JsonType.String;
            _string = value;
        }

        private JsonData(long value)
        {
            _type = JsonType.Natural;
            _natural = value;
        }

        private JsonData(double value)
        {
            _type = JsonType.Real;
            _real = value;
        }

        private JsonData(bool value)
        {
            _type = JsonType.Boolean;
            _boolean = value;
        }

        #region Type queries

        public bool IsObject { get { return _type == JsonType.Object; } }
        public bool IsArray { get { return _type == JsonType.Array; } }
        public bool IsString { get { return _type == JsonType.String; } }
        public bool IsNatural { get { return _type == JsonType.Natural; } }
        public bool IsReal { get { return _type == JsonType.Real; } }
        public bool IsBoolean { get { return _type == JsonType.Boolean; } }

        public JsonType GetJsonType()
        {
            return _type;
        }

        public string GetString()
        {
            Expect(JsonType.String);
            return _string;
        }

        public long GetNatural()
        {
            Expect(JsonType.Natural);
            return _natural;
        }

        public double GetReal()
        {
            Expect(JsonType.Real);
            return _real;
        }

        public bool GetBoolean()
        {
            Expect(JsonType.Boolean);
            return _boolean;
        }

        #endregion

        #region Collections

        /// <summary>Number of members of an object or items of an array; a fresh (None) value is empty.</summary>
        public int Count
        {
            // An untyped (None) value counts as empty here, while LitJSON throws
            // InvalidOperationException for any value that is neither an array nor an object.
            get
            {
                switch (_type)
                {
                    case JsonType.None:
                        return 0;
                    case JsonType.Object:
                        return _keys.Count;
                    case JsonType.Array:
                        return _items.Count;
                    default:
                        throw new InvalidOperationException("Instance of JsonData is not a collection");
                }
            }
        }

        /// <summary>The member names of an object, in the order they were read or added.</summary>
        public ICollection<string> Keys
        {
            get
            {
                EnsureObject();
                return _keys.AsReadOnly();
            }
        }

        public JsonData this[string key]
        {
            get
            {
                EnsureObject();
                JsonData value;
                if (!_members.TryGetValue(key, out value))
                {
                    throw new KeyNotFoundException(string.Format("The JSON object has no member '{0}'", key));
                }
                return value;
            }
            set
            {
                EnsureObject();
                if (!_members.ContainsKey(key))
                {
                    _keys.Add(key);
                }
                _members[key] = value;
            }
        }

        /// <summary>An array's item, or an object's member by its position.</summary>
        public JsonData this[int index]
        {
            get
            {
                if (_type == JsonType.Object)
                {
                    return _members[_keys[index]];
                }
                EnsureArray();
                return _items[index];
            }
            set
            {
                if (_type == JsonType.Object)
                {
                    _members[_keys[index]] = value;
                    return;
                }
                EnsureArray();
                _items[index] = value;
            }
        }

        /// <summary>Array items, or DictionaryEntry members for an object.</summary>
        public IEnumerator GetEnumerator()
        {
            // A None value enumerates as empty here, where LitJSON throws because the value is not
            // a collection.
            switch (_type)
            {
                case JsonType.Object:
                    return ((IDictionary)this).GetEnumerator();
                case JsonType.Array:
                    return _items.GetEnumerator();
                case JsonType.None:
                    return new JsonData[0].GetEnumerator();
                default:
                    throw new InvalidOperationException("Instance of JsonData is not a collection");
            }
        }

        internal static JsonData CreateObject()
        {
            JsonData data = new JsonData();
            data.EnsureObject();
            return data;
        }

        internal static JsonData CreateArray()
        {
            JsonData data = new JsonData();
            data.EnsureArray();
            return data;
        }

        internal void AddItem(JsonData item)
        {
            EnsureArray();
            _items.Add(item);
        }

        private void EnsureObject()
        {
            if (_type == JsonType.None)
            {
                _type = JsonType.Object;
                _keys = new List<string>();
                _members = new Dictionary<string, JsonData>();
            }
            else if (_type != JsonType.Object)
            {
                throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            }
        }

        private void EnsureArray()
        {
            if (_type == JsonType.None)
            {
                _type = JsonType.Array;
                _items = new List<JsonData>();
            }
            else if (_type != JsonType.Array)
            {
                throw new InvalidOperationException("Instance of JsonData is not a list");
            }
        }

        private void Expect(JsonType type)
        {
            if (_type != type)
            {
                throw new InvalidOperationException(string.Format("JsonData instance doesn't hold a {0} (it holds {1})", type, _type));
            }
        }

        #endregion

        #region IDictionary

        object IDictionary.this[object key]
        {
            get { return this[(string)key]; }
            set { this[(string)key] = ToJsonData(value); }
        }

        ICollection IDictionary.Keys
        {
            get
            {
                EnsureObject();
                return _keys.ToArray();
            }
        }

        ICollection IDictionary.Values
        {
            get
            {
                EnsureObject();
                return _keys.ConvertAll(key => _members[key]).ToArray();
            }
        }

        bool IDictionary.IsFixedSize { get { return false; } }
        bool IDictionary.IsReadOnly { get { return false; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }

        bool IDictionary.Contains(object key)
        {
            return _type == JsonType.Object && key is string && _members.ContainsKey((string)key);
        }

        void IDictionary.Add(object key, object value)
        {
            EnsureObject();
            if (_members.ContainsKey((string)key))
            {
                throw new ArgumentException(string.Format("The JSON object already has a member '{0}'", key));
            }
            this[(string)key] = ToJsonData(value);
        }

        void IDictionary.Remove(object key)
        {
            EnsureObject();
            if (_members.Remove((string)key))
            {
                _keys.Remove((string)key);
            }
        }

        void IDictionary.Clear()
        {
            EnsureObject();
            _keys.Clear();
            _members.Clear();
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            EnsureObject();
            OrderedDictionary ordered = new OrderedDictionary();
            foreach (string key in _keys)
            {
                ordered.Add(key, _members[key]);
            }
            return ordered.GetEnumerator();
        }

        void ICollection.CopyTo(Array array, int index)
        {
            foreach (object entry in this)
            {
                array.SetValue(entry, index++);
            }
        }

        private static JsonData ToJsonData(object value)
        {
            if (value == null || value is JsonData)
            {
                return (JsonData)value;
            }
            return JsonMapper.ToObject(JsonMapper.ToJson(value));
        }

        #endregion

        #region Writing

        public string ToJson()
        {
            using (StringWriter text = new StringWriter(CultureInfo.InvariantCulture))
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                Write(writer, this);
                writer.Flush();
                return text.ToString();
            }
        }

        internal static void Write(JsonWriter writer, JsonData data)
        {
            if (data == null)
            {
                writer.WriteNull();
                return;
            }

            switch (data._type)
            {
                case JsonType.Object:
                    writer.WriteStartObject();
                    foreach (string key in data._keys)
                    {
                        writer.WritePropertyName(key);
                        Write(writer, data._members[key]);
                    }
                    writer.WriteEndObject();
                    break;
                case JsonType.Array:
                    writer.WriteStartArray();
                    foreach (JsonData item in data._items)
                    {
                        Write(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                case JsonType.String:
                    writer.WriteValue(data._string);
                    break;
                case JsonType.Natural:
                    writer.WriteValue(data._natural);
                    break;
                case JsonType.Real:
                    writer.WriteValue(data._real);
                    break;
                case JsonType.Boolean:
                    writer.WriteValue(data._boolean);
                    break;
                default:
                    writer.WriteNull();
                    break;
            }
        }

        public override string ToString()
        {
            // Objects and arrays give their JSON text and a None value an empty string here,
            // unlike LitJSON, which returns fixed placeholder words for these three cases.
            switch (_type)
            {
                case JsonType.String:
                    return _string;
                case JsonType.Natural:
                    return _natural.ToString(CultureInfo.InvariantCulture);
                case JsonType.Real:
                    return _real.ToString("R", CultureInfo.InvariantCulture);
                case JsonType.Boolean:
                    return _boolean.ToString();
                case JsonType.Object:
                case JsonType.Array:
                    return ToJson();
                default:
                    return string.Empty;
            }
        }

        #endregion

        #region Conversions

        public static implicit operator JsonData(bool value)
        {
            return new JsonData(value);
        }

        public static implicit operator JsonData(int value)
        {
            return new JsonData((long)value);
        }

        public static implicit operator JsonData(long value)
        {
            return new JsonData(value);
        }

        public static implicit operator JsonData(double value)
        {
            return new JsonData(value);
        }

        public static implicit operator JsonData(string value)
        {
            // A null string gives a null reference here, while LitJSON wraps it in a new JsonData
            // of string type.
            return value == null ? null : new JsonData(value);
        }

        public static explicit operator bool(JsonData data)
        {
            Check(data, JsonType.Boolean);
            return data._boolean;
        }

        public static explicit operator string(JsonData data)
        {
            if (data == null)
            {
                return null;
            }
            Check(data, JsonType.String);
            return data._string;
        }

        // Numbers convert between natural and real, as JSON itself doesn't tell "1" from "1.0" by meaning.
        public static explicit operator long(JsonData data)
        {
            CheckNumber(data, "long");
            return data._type == JsonType.Natural ? data._natural : (long)data._real;
        }

        public static explicit operator int(JsonData data)
        {
            CheckNumber(data, "int");
            return data._type == JsonType.Natural ? checked((int)data._natural) : (int)data._real;
        }

        public static explicit operator double(JsonData data)
        {
            CheckNumber(data, "double");
            return data._type == JsonType.Real ? data._real : data._natural;
        }

        private static void Check(JsonData data, JsonType type)
        {
            if (data == null || data._type != type)
            {
                throw new InvalidCastException(string.Format("Instance of JsonData doesn't hold a {0}", type));
            }
        }

        private static void CheckNumber(JsonData data, string typeName)
        {
            if (data == null || (data._type != JsonType.Natural && data._type != JsonType.Real))
            {
                throw new InvalidCastException(string.Format("Instance of JsonData doesn't hold a {0}", typeName));
            }
        }

        #endregion
    }
}
