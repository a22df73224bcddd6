// Stand-in for MiniJSON: Json.Deserialize and Json.Serialize, handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return Read(doc.RootElement);
                }
            }
            catch (Exception e) when (e is JsonException || e is ArgumentNullException)
            {
                return null;
            }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        d[p.Name] = Read(p.Value);
                    }
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement i in e.EnumerateArray())
                    {
                        l.Add(Read(i));
                    }
                    return l;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long n;
                    // A number without a dot that does not fit a long, or that has an exponent,
                    // gives a double here; MiniJSON's parser gives 0 for both.
                    return e.TryGetInt64(out n) ? n : (object)e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Serialize(object obj)
        {
            MemoryStream s = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(s))
            {
                Write(w, obj);
            }
            return Encoding.UTF8.GetString(s.ToArray());
        }

        static void Write(Utf8JsonWriter w, object o)
        {
            if (o == null)
            {
                w.WriteNullValue();
            }
            else if (o is string || o is char || o is Enum)
            {
                w.WriteStringValue(o.ToString());
            }
            else if (o is bool)
            {
                w.WriteBooleanValue((bool)o);
            }
            else if (o is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry e in (IDictionary)o)
                {
                    w.WritePropertyName(e.Key.ToString());
                    Write(w, e.Value);
                }
                w.WriteEndObject();
            }
            else if (o is IList)
            {
                w.WriteStartArray();
                foreach (object i in (IList)o)
                {
                    Write(w, i);
                }
                w.WriteEndArray();
            }
            else if (o is float)
            {
                w.WriteNumberValue((float)o);
            }
            else if (o is double || o is decimal)
            {
                w.WriteNumberValue(Convert.ToDouble(o));
            }
            else if (o is ulong)
            {
                w.WriteNumberValue((ulong)o);
            }
            else if (o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long)
            {
                w.WriteNumberValue(Convert.ToInt64(o));
            }
            else
            {
                w.WriteStringValue(o.ToString());
            }
        }
    }
}
