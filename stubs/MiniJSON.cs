// Stands in for MiniJSON (MiniJSON.Json.Deserialize/Serialize), handing the work on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return Convert(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        dict[p.Name] = Convert(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(Convert(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return e.GetDouble();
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
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(w, obj);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private static void Write(Utf8JsonWriter w, object obj)
        {
            if (obj == null)
            {
                w.WriteNullValue();
            }
            else if (obj is string || obj is char)
            {
                w.WriteStringValue(obj.ToString());
            }
            else if (obj is bool)
            {
                w.WriteBooleanValue((bool)obj);
            }
            else if (obj is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)obj)
                {
                    w.WritePropertyName(entry.Key.ToString());
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (obj is IEnumerable)
            {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)obj)
                {
                    Write(w, item);
                }
                w.WriteEndArray();
            }
            else if (obj is sbyte || obj is byte || obj is short || obj is ushort || obj is int || obj is uint || obj is long)
            {
                w.WriteNumberValue(System.Convert.ToInt64(obj, CultureInfo.InvariantCulture));
            }
            else if (obj is ulong)
            {
                w.WriteNumberValue((ulong)obj);
            }
            else if (obj is float || obj is double || obj is decimal)
            {
                double d = System.Convert.ToDouble(obj, CultureInfo.InvariantCulture);
                // NaN and the infinities are written as null in this stub, while MiniJSON prints
                // them as NaN or Infinity text, which is not valid JSON.
                if (double.IsFinite(d))
                {
                    w.WriteNumberValue(d);
                }
                else
                {
                    w.WriteNullValue();
                }
            }
            else
            {
                w.WriteStringValue(obj.ToString());
            }
        }
    }
}
