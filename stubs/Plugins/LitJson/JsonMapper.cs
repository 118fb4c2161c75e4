// Stand-in for LitJSON as vendored by SoltaVex (SoltaVex.ThirdParty.LitJson): reads and writes JSON, handing the work on to Newtonsoft.Json.
using System;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace SoltaVex.ThirdParty.LitJson
{
    public static class JsonMapper
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            Converters = { new JsonDataConverter() },
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double,
            Formatting = Formatting.None
        };

        /// <summary>Writes any object (dictionaries, lists, Hashtables, plain objects, JsonData) as compact JSON.</summary>
        public static string ToJson(object obj)
        {
            JsonData data = obj as JsonData;
            if (data != null)
            {
                return data.ToJson();
            }
            return JsonConvert.SerializeObject(obj, _settings);
        }

        /// <summary>Parses JSON text into a JsonData tree; a JSON null gives null.</summary>
        public static JsonData ToObject(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;

                if (!ReadSkippingComments(reader))
                {
                    throw new JsonReaderException("The JSON text is empty");
                }

                JsonData result = Read(reader);

                if (ReadSkippingComments(reader))
                {
                    throw new JsonReaderException(string.Format("Unexpected text after the JSON value at line {0}, position {1}", reader.LineNumber, reader.LinePosition));
                }
                return result;
            }
        }

        public static T ToObject<T>(string json)
        {
            if (typeof(T) == typeof(JsonData))
            {
                return (T)(object)ToObject(json);
            }
            return JsonConvert.DeserializeObject<T>(json, _settings);
        }

        // Builds the value whose first token the reader is on.
        internal static JsonData Read(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    JsonData obj = JsonData.CreateObject();
                    while (true)
                    {
                        Next(reader);
                        if (reader.TokenType == JsonToken.EndObject)
                        {
                            return obj;
                        }
                        string key = (string)reader.Value;
                        Next(reader);
                        obj[key] = Read(reader);
                    }
                case JsonToken.StartArray:
                    JsonData array = JsonData.CreateArray();
                    while (true)
                    {
                        Next(reader);
                        if (reader.TokenType == JsonToken.EndArray)
                        {
                            return array;
                        }
                        array.AddItem(Read(reader));
                    }
                case JsonToken.Integer:
                    if (reader.Value is BigInteger)
                    {
                        return (double)(BigInteger)reader.Value;
                    }
                    return Convert.ToInt64(reader.Value);
                case JsonToken.Float:
                    return Convert.ToDouble(reader.Value);
                case JsonToken.String:
                    return new JsonData((string)reader.Value);
                case JsonToken.Boolean:
                    return (bool)reader.Value;
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
                default:
                    throw new JsonReaderException(string.Format("Unexpected JSON token {0} at {1}", reader.TokenType, reader.Path));
            }
        }

        private static void Next(JsonReader reader)
        {
            if (!ReadSkippingComments(reader))
            {
                throw new JsonReaderException("The JSON text ended before its value was complete");
            }
        }

        private static bool ReadSkippingComments(JsonReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType != JsonToken.Comment)
                {
                    return true;
                }
            }
            return false;
        }

        // Lets Newtonsoft.Json write and read JsonData values found inside other objects.
        private class JsonDataConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(JsonData).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                JsonData.Write(writer, (JsonData)value);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return Read(reader);
            }
        }
    }
}
