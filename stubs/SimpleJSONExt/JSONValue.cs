// Stands in for a part of the SimpleJSONExt library: a leaf of the JSON tree (string, number,
// true/false or null). The game never names this type; it reaches leaves through JSONNode.
using System.Globalization;
using System.Text;

namespace SimpleJSONExt
{
    internal sealed class JSONValue : JSONNode
    {
        internal enum Kind
        {
            String,
            Number,
            Bool,
            Null,
        }

        private string m_Data;
        private Kind m_Kind;

        internal JSONValue(string data, Kind kind)
        {
            m_Data = data;
            m_Kind = kind;
        }

        internal static JSONValue Null()
        {
            return new JSONValue("", Kind.Null);
        }

        internal static JSONValue FromInt(long v)
        {
            return new JSONValue(v.ToString(CultureInfo.InvariantCulture), Kind.Number);
        }

        internal static JSONValue FromFloat(float v)
        {
            // NaN and the infinities have no JSON number form: they are kept as text.
            bool finite = !float.IsNaN(v) && !float.IsInfinity(v);
            return new JSONValue(v.ToString("R", CultureInfo.InvariantCulture), finite ? Kind.Number : Kind.String);
        }

        internal static JSONValue FromBool(bool v)
        {
            return new JSONValue(v ? "true" : "false", Kind.Bool);
        }

        internal bool IsNull
        {
            get { return m_Kind == Kind.Null; }
        }

        public override string Value
        {
            get { return m_Data; }
        }

        private void Set(JSONValue v)
        {
            m_Data = v.m_Data;
            m_Kind = v.m_Kind;
        }

        public override int AsInt
        {
            get { return base.AsInt; }
            set { Set(FromInt(value)); }
        }

        public override long AsLong
        {
            get { return base.AsLong; }
            set { Set(FromInt(value)); }
        }

        public override float AsFloat
        {
            get { return base.AsFloat; }
            set { Set(FromFloat(value)); }
        }

        public override bool AsBool
        {
            get { return base.AsBool; }
            set { Set(FromBool(value)); }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            switch (m_Kind)
            {
                case Kind.String:
                    WriteString(sb, m_Data);
                    break;
                case Kind.Null:
                    sb.Append("null");
                    break;
                default:
                    sb.Append(m_Data);
                    break;
            }
        }
    }
}
