// Stands in for the SmartFox 2X client's SFSObject (Sfs2X.Entities.Data): typed key/value data of extension packets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// Only these accessors are offered, whereas the SmartFox ISFSObject has many more, such as
    /// PutBool, PutDouble and PutSFSObject.
    /// </summary>
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        void PutInt(string key, int val);
        void PutLong(string key, long val);
        void PutUtfString(string key, string val);
        void PutIntArray(string key, int[] val);
        int GetInt(string key);
        long GetLong(string key);
        string GetUtfString(string key);
        bool GetBool(string key);
        int[] GetIntArray(string key);
        string ToJson();
    }

    // Values kept: int, long, double, bool, string, null, int[], long[], string[], object[] (mixed) and SFSObject.
    // Missing keys read as default: GetInt/GetLong 0, GetBool false, GetUtfString and GetIntArray null.
    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        internal static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public bool ContainsKey(string key)
        {
            return data.ContainsKey(key);
        }

        public void PutInt(string key, int val)
        {
            data[key] = val;
        }

        public void PutLong(string key, long val)
        {
            data[key] = val;
        }

        public void PutUtfString(string key, string val)
        {
            data[key] = val;
        }

        public void PutIntArray(string key, int[] val)
        {
            data[key] = val;
        }

        public int GetInt(string key)
        {
            object v;
            return data.TryGetValue(key, out v) && v != null ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : 0;
        }

        public long GetLong(string key)
        {
            object v;
            return data.TryGetValue(key, out v) && v != null ? Convert.ToInt64(v, CultureInfo.InvariantCulture) : 0;
        }

        public bool GetBool(string key)
        {
            object v;
            return data.TryGetValue(key, out v) && v != null && Convert.ToBoolean(v, CultureInfo.InvariantCulture);
        }

        // A value that is not a string reads as its JSON text (e.g. "12", "[1,2]", "{...}").
        public string GetUtfString(string key)
        {
            object v;
            if (!data.TryGetValue(key, out v) || v == null)
                return null;
            return v as string ?? ValueJson(v);
        }

        public int[] GetIntArray(string key)
        {
            object v;
            if (!data.TryGetValue(key, out v) || v == null)
                return null;
            return v as int[] ?? ((Array)v).Cast<object>().Select(x => Convert.ToInt32(x, CultureInfo.InvariantCulture)).ToArray();
        }

        public string ToJson()
        {
            return ValueJson(this);
        }

        public override string ToString()
        {
            return ToJson();
        }

        private static string ValueJson(object v)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, WriterOptions))
                    WriteValue(w, v);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        internal void Write(Utf8JsonWriter w)
        {
            w.WriteStartObject();
            foreach (KeyValuePair<string, object> kv in data)
            {
                w.WritePropertyName(kv.Key);
                WriteValue(w, kv.Value);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object v)
        {
            if (v == null) w.WriteNullValue();
            else if (v is string) w.WriteStringValue((string)v);
            else if (v is bool) w.WriteBooleanValue((bool)v);
            else if (v is int) w.WriteNumberValue((int)v);
            else if (v is long) w.WriteNumberValue((long)v);
            else if (v is double) w.WriteNumberValue((double)v);
            else if (v is SFSObject) ((SFSObject)v).Write(w);
            else
            {
                w.WriteStartArray();
                foreach (object x in (Array)v)
                    WriteValue(w, x);
                w.WriteEndArray();
            }
        }

        internal static SFSObject FromJson(JsonElement e)
        {
            SFSObject o = new SFSObject();
            foreach (JsonProperty p in e.EnumerateObject())
                o.data[p.Name] = Decode(p.Value);
            return o;
        }

        // Integers become int when they fit, else long; arrays of integers int[] (long[] if one does not fit),
        // arrays of strings string[], an empty array int[0], other arrays object[]; objects SFSObject.
        private static object Decode(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return FromJson(e);
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Number:
                    int i;
                    long l;
                    if (e.TryGetInt32(out i)) return i;
                    if (e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.Array:
                    object[] items = e.EnumerateArray().Select(Decode).ToArray();
                    if (items.All(x => x is int)) return items.Cast<int>().ToArray();
                    if (items.All(x => x is int || x is long)) return items.Select(x => Convert.ToInt64(x)).ToArray();
                    if (items.All(x => x is string)) return items.Cast<string>().ToArray();
                    return items;
                default:
                    return null;
            }
        }
    }
}
