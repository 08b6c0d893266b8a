// Stands in for SimpleJSON (the JSONNode/JSONClass/JSONArray/JSONData era): a JSON parser and node tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        // A missing key or index, or a JSON null: equals null yet stays usable ("" / 0 / indexable).
        internal virtual bool IsNull
        {
            get { return false; }
        }

        public virtual JSONNode this[string key]
        {
            get { return new JSONMissing(); }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONMissing(); }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public int AsInt
        {
            get
            {
                string s = Value;
                int i;
                if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    return i;
                }
                double d;
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d > int.MinValue - 1.0 && d < int.MaxValue + 1.0)
                {
                    return (int)d;
                }
                return 0;
            }
        }

        public virtual JSONNode Remove(string key)
        {
            return null;
        }

        internal virtual void Write(StringBuilder sb)
        {
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        public static JSONNode Parse(string json)
        {
            return JSONParser.Parse(json);
        }

        public static implicit operator string(JSONNode node)
        {
            return ReferenceEquals(node, null) ? null : node.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(b, null))
            {
                return ReferenceEquals(a, null) || a.IsNull;
            }
            if (ReferenceEquals(a, null))
            {
                JSONNode n = b as JSONNode;
                return !ReferenceEquals(n, null) && n.IsNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return JSONNode.Parse(json);
        }
    }

    internal sealed class JSONMissing : JSONNode
    {
        internal override bool IsNull
        {
            get { return true; }
        }
    }

    internal enum JSONKind
    {
        String,
        Number,
        Bool,
        Null
    }

    internal sealed class JSONData : JSONNode
    {
        private readonly string text;
        private readonly JSONKind kind;

        public JSONData(string text, JSONKind kind)
        {
            this.text = text;
            this.kind = kind;
        }

        internal override bool IsNull
        {
            get { return kind == JSONKind.Null; }
        }

        public override string Value
        {
            get { return kind == JSONKind.Null ? "" : text; }
        }

        internal override void Write(StringBuilder sb)
        {
            if (kind == JSONKind.String)
            {
                WriteString(sb, text);
            }
            else
            {
                sb.Append(kind == JSONKind.Null ? "null" : text);
            }
        }
    }

    internal sealed class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> Items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < Items.Count ? Items[index] : new JSONMissing(); }
        }

        public override int Count
        {
            get { return Items.Count; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < Items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                Items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    internal sealed class JSONClass : JSONNode
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

        internal void Set(string key, JSONNode value)
        {
            if (!values.ContainsKey(key))
            {
                keys.Add(key);
            }
            values[key] = value;
        }

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode n;
                return key != null && values.TryGetValue(key, out n) ? n : new JSONMissing();
            }
        }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < keys.Count ? values[keys[index]] : new JSONMissing(); }
        }

        public override int Count
        {
            get { return keys.Count; }
        }

        public override JSONNode Remove(string key)
        {
            JSONNode n;
            if (key == null || !values.TryGetValue(key, out n))
            {
                return null;
            }
            values.Remove(key);
            keys.Remove(key);
            return n;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                WriteString(sb, keys[i]);
                sb.Append(':');
                values[keys[i]].Write(sb);
            }
            sb.Append('}');
        }
    }

    // Strict JSON reader; empty or malformed text gives null (callers check `node == null`), never an exception.
    internal sealed class JSONParser
    {
        private readonly string s;
        private int pos;

        private JSONParser(string s)
        {
            this.s = s;
        }

        internal static JSONNode Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            JSONParser p = new JSONParser(json);
            try
            {
                JSONNode node = p.ReadValue(0);
                p.SkipSpace();
                return p.pos == json.Length ? node : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private void SkipSpace()
        {
            while (pos < s.Length && (s[pos] == ' ' || s[pos] == '\t' || s[pos] == '\n' || s[pos] == '\r'))
            {
                pos++;
            }
        }

        private char Peek()
        {
            SkipSpace();
            if (pos >= s.Length)
            {
                throw new FormatException();
            }
            return s[pos];
        }

        private void Expect(char c)
        {
            if (Peek() != c)
            {
                throw new FormatException();
            }
            pos++;
        }

        private JSONNode ReadValue(int depth)
        {
            if (depth > 512)
            {
                throw new FormatException();
            }
            char c = Peek();
            if (c == '{')
            {
                pos++;
                JSONClass obj = new JSONClass();
                if (Peek() == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    if (Peek() != '"')
                    {
                        throw new FormatException();
                    }
                    string key = ReadString();
                    Expect(':');
                    obj.Set(key, ReadValue(depth + 1));
                    char d = Peek();
                    pos++;
                    if (d == '}')
                    {
                        return obj;
                    }
                    if (d != ',')
                    {
                        throw new FormatException();
                    }
                }
            }
            if (c == '[')
            {
                pos++;
                JSONArray arr = new JSONArray();
                if (Peek() == ']')
                {
                    pos++;
                    return arr;
                }
                while (true)
                {
                    arr.Items.Add(ReadValue(depth + 1));
                    char d = Peek();
                    pos++;
                    if (d == ']')
                    {
                        return arr;
                    }
                    if (d != ',')
                    {
                        throw new FormatException();
                    }
                }
            }
            if (c == '"')
            {
                return new JSONData(ReadString(), JSONKind.String);
            }
            if (Word("true"))
            {
                return new JSONData("true", JSONKind.Bool);
            }
            if (Word("false"))
            {
                return new JSONData("false", JSONKind.Bool);
            }
            if (Word("null"))
            {
                return new JSONData("null", JSONKind.Null);
            }
            return new JSONData(ReadNumber(), JSONKind.Number);
        }

        private bool Word(string w)
        {
            if (string.CompareOrdinal(s, pos, w, 0, w.Length) == 0)
            {
                pos += w.Length;
                return true;
            }
            return false;
        }

        private int Digits()
        {
            int start = pos;
            while (pos < s.Length && s[pos] >= '0' && s[pos] <= '9')
            {
                pos++;
            }
            return pos - start;
        }

        private string ReadNumber()
        {
            int start = pos;
            if (pos < s.Length && s[pos] == '-')
            {
                pos++;
            }
            int intStart = pos;
            int n = Digits();
            if (n == 0 || (n > 1 && s[intStart] == '0'))
            {
                throw new FormatException();
            }
            if (pos < s.Length && s[pos] == '.')
            {
                pos++;
                if (Digits() == 0)
                {
                    throw new FormatException();
                }
            }
            if (pos < s.Length && (s[pos] == 'e' || s[pos] == 'E'))
            {
                pos++;
                if (pos < s.Length && (s[pos] == '+' || s[pos] == '-'))
                {
                    pos++;
                }
                if (Digits() == 0)
                {
                    throw new FormatException();
                }
            }
            return s.Substring(start, pos - start);
        }

        private string ReadString()
        {
            pos++;
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (pos >= s.Length)
                {
                    throw new FormatException();
                }
                char c = s[pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c < ' ')
                {
                    throw new FormatException();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                {
                    throw new FormatException();
                }
                char e = s[pos++];
                switch (e)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > s.Length || !int.TryParse(s.AsSpan(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                        {
                            throw new FormatException();
                        }
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default:
                        throw new FormatException();
                }
            }
        }
    }
}
