// Stands in for the SimpleJSONExt library (JSONNode, the base of its JSON tree), written from the
// game's calls: indexers, As* reads and writes, the string conversions, Parse, the file and the
// compressed forms.
//
// Forms this stand-in reads and writes (the data files and the stand-in servers use the same):
// * ToString(): compact JSON text. Values set through AsInt/AsLong/AsFloat are written as JSON
//   numbers, AsBool as true/false, strings quoted; numbers use the invariant culture.
// * SaveToFile / LoadFromFile: that JSON text, UTF-8, in a plain file.
// * LoadFromCompressedBase64: base64 of the GZip (RFC 1952) compression of the UTF-8 JSON text.
//   Truncated data throws EndOfStreamException (and so does JSON text that ends too early).
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SimpleJSONExt
{
    public class JSONNode
    {
        public virtual JSONNode this[int index]
        {
            get { return new JSONLazy(null, null); }
            set { }
        }

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazy(null, null); }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual void Add(JSONNode aItem)
        {
            Add("", aItem);
        }

        public virtual JSONNode Remove(string aKey)
        {
            return null;
        }

        public virtual JSONNode Remove(int index)
        {
            return null;
        }

        public virtual int AsInt
        {
            get
            {
                int v;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                    return v;
                double d;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, d));
                return 0;
            }
            set { }
        }

        public virtual long AsLong
        {
            get
            {
                long v;
                if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                    return v;
                double d;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return (long)Math.Max(long.MinValue, Math.Min(long.MaxValue, d));
                return 0;
            }
            set { }
        }

        public virtual float AsFloat
        {
            get
            {
                float v;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
            }
            set { }
        }

        /// <summary>
        /// "true"/"false" in any case; a number is true when not 0; other text is true when not empty.
        /// </summary>
        public virtual bool AsBool
        {
            get
            {
                bool v;
                if (bool.TryParse(Value, out v))
                    return v;
                double d;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return d != 0;
                return !string.IsNullOrEmpty(Value);
            }
            set { }
        }

        /// <summary>
        /// This node when it is an object, else null (a missing key creates an empty object).
        /// </summary>
        public virtual JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal virtual void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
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
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // For a missing key: the node written through it, if any.
        internal virtual JSONNode Resolved
        {
            get { return this; }
        }

        // What a container keeps for a node put into it: a missing key or null becomes JSON null.
        internal static JSONNode Stored(JSONNode n)
        {
            n = (object)n == null ? null : n.Resolved;
            return (object)n == null || n is JSONLazy ? JSONValue.Null() : n;
        }

        private static object Resolve(object n)
        {
            return n is JSONNode ? ((JSONNode)n).Resolved : n;
        }

        // A missing key, a JSON null and a null reference all count as null.
        internal static bool IsNullLike(object n)
        {
            n = Resolve(n);
            return n == null || n is JSONLazy || (n is JSONValue && ((JSONValue)n).IsNull);
        }

        /// <summary>
        /// A missing key or JSON null equals null; a value equals a string of the same text and a
        /// value node of the same text; other nodes compare by reference.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            object ra = Resolve(a);
            b = Resolve(b);
            if (ReferenceEquals(ra, b))
                return true;
            bool aNull = IsNullLike(a);
            bool bNull = IsNullLike(b);
            if (aNull || bNull)
                return aNull && bNull;
            if (b is string)
                return ra is JSONValue && a.Value == (string)b;
            if (ra is JSONValue && b is JSONValue)
                return a.Value == ((JSONValue)b).Value;
            return false;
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

        public static implicit operator JSONNode(string s)
        {
            return s == null ? JSONValue.Null() : new JSONValue(s, JSONValue.Kind.String);
        }

        /// <summary>
        /// A value gives its text, an object or array its JSON text, a missing key or null gives null.
        /// </summary>
        public static implicit operator string(JSONNode d)
        {
            if (IsNullLike(d))
                return null;
            return d.Resolved is JSONValue ? d.Value : d.ToString();
        }

        /// <summary>
        /// Parses JSON text (keys and values may also be unquoted words). Empty text gives null.
        /// Text that ends inside a value throws EndOfStreamException, other faults FormatException.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            return JSONParser.Parse(aJSON);
        }

        public void SaveToFile(string aFileName)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(aFileName));
            Directory.CreateDirectory(dir);
            File.WriteAllText(aFileName, ToString(), new UTF8Encoding(false));
        }

        public static JSONNode LoadFromFile(string aFileName)
        {
            return Parse(File.ReadAllText(aFileName, Encoding.UTF8));
        }

        public static JSONNode LoadFromCompressedBase64(string aBase64)
        {
            byte[] data = Convert.FromBase64String(aBase64.Trim());
            // The GZip trailer ends with the text's length: a stream shorter than it is truncated.
            if (data.Length < 18)
                throw new EndOfStreamException("Compressed JSON is truncated");
            int size = BitConverter.ToInt32(data, data.Length - 4);
            using (MemoryStream output = new MemoryStream())
            {
                try
                {
                    using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                        gz.CopyTo(output);
                }
                catch (InvalidDataException e)
                {
                    throw new EndOfStreamException("Compressed JSON is truncated or damaged", e);
                }
                if (output.Length != (uint)size)
                    throw new EndOfStreamException("Compressed JSON is truncated");
                return Parse(Encoding.UTF8.GetString(output.ToArray()));
            }
        }

        /// <summary>
        /// The writer of the LoadFromCompressedBase64 form, for the data files and the stand-in servers.
        /// </summary>
        internal string SaveToCompressedBase64()
        {
            byte[] text = Encoding.UTF8.GetBytes(ToString());
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream gz = new GZipStream(output, CompressionLevel.Optimal, true))
                    gz.Write(text, 0, text.Length);
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
