// Stands in for a part of the SimpleJSONExt library: what a missing key or a position past the end
// of an array reads as. It equals null, reads as 0 / "" / false, chains further reads, and on the
// first write puts the written node into its parent (so `json["k"].AsInt = 5` creates "k", and
// `arr[arr.Count].AsInt = 5` appends; reading it AsObject or AsArray puts an empty object or array
// there). Later writes and reads go to the node it created.
using System.Text;

namespace SimpleJSONExt
{
    internal sealed class JSONLazy : JSONNode
    {
        // The object, array or missing node this one belongs to (null: the node belongs nowhere
        // and writes to it are lost), and its key there (null: append to an array).
        private JSONNode m_Parent;
        private string m_Key;
        private JSONNode m_Created;

        internal JSONLazy(JSONNode parent, string key)
        {
            m_Parent = parent;
            m_Key = key;
        }

        internal override JSONNode Resolved
        {
            get { return m_Created ?? this; }
        }

        // The node to write to: the one created before, else a new one put in the parent.
        private JSONNode Target(System.Func<JSONNode> create)
        {
            if ((object)m_Created != null)
                return m_Created;
            m_Created = create();
            if ((object)m_Parent != null)
            {
                if (m_Key == null)
                    m_Parent.Add(m_Created);
                else
                    m_Parent.Add(m_Key, m_Created);
            }
            return m_Created;
        }

        public override JSONNode this[int index]
        {
            get { return (object)m_Created != null ? m_Created[index] : new JSONLazy(this, null); }
            set { Target(() => new JSONArray())[index] = value; }
        }

        public override JSONNode this[string aKey]
        {
            get { return (object)m_Created != null ? m_Created[aKey] : new JSONLazy(this, aKey); }
            set { Target(() => new JSONClass())[aKey] = value; }
        }

        public override string Value
        {
            get { return (object)m_Created != null ? m_Created.Value : ""; }
        }

        public override int Count
        {
            get { return (object)m_Created != null ? m_Created.Count : 0; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            Target(() => new JSONClass()).Add(aKey, aItem);
        }

        public override void Add(JSONNode aItem)
        {
            Target(() => new JSONArray()).Add(aItem);
        }

        public override JSONNode Remove(string aKey)
        {
            return (object)m_Created != null ? m_Created.Remove(aKey) : null;
        }

        public override JSONNode Remove(int index)
        {
            return (object)m_Created != null ? m_Created.Remove(index) : null;
        }

        public override int AsInt
        {
            get { return (object)m_Created != null ? m_Created.AsInt : 0; }
            set { Target(() => JSONValue.FromInt(value)).AsInt = value; }
        }

        public override long AsLong
        {
            get { return (object)m_Created != null ? m_Created.AsLong : 0; }
            set { Target(() => JSONValue.FromInt(value)).AsLong = value; }
        }

        public override float AsFloat
        {
            get { return (object)m_Created != null ? m_Created.AsFloat : 0f; }
            set { Target(() => JSONValue.FromFloat(value)).AsFloat = value; }
        }

        public override bool AsBool
        {
            get { return (object)m_Created != null && m_Created.AsBool; }
            set { Target(() => JSONValue.FromBool(value)).AsBool = value; }
        }

        // Reading a missing key as an object or an array puts an empty one there, which the caller
        // fills (GetSceneInfoRequest: `var list = m_Request["characters"].AsArray; list.Add(...)`).
        public override JSONClass AsObject
        {
            get { return (object)m_Created != null ? m_Created.AsObject : (JSONClass)Target(() => new JSONClass()); }
        }

        public override JSONArray AsArray
        {
            get { return (object)m_Created != null ? m_Created.AsArray : (JSONArray)Target(() => new JSONArray()); }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            if ((object)m_Created != null)
                m_Created.WriteTo(sb);
            else
                sb.Append("null");
        }
    }
}
