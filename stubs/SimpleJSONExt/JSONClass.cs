// Stands in for the SimpleJSONExt library's JSONClass: a JSON object, its keys in the order they
// were added. Indexed by key (a missing key reads as a JSONNode that equals null and is created on
// its first write) and by position; foreach gives KeyValuePair<string, JSONNode>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SimpleJSONExt
{
    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (aKey != null && m_Dict.TryGetValue(aKey, out node))
                    return node;
                return new JSONLazy(this, aKey ?? "");
            }
            set { Add(aKey, value); }
        }

        /// <summary>
        /// The value at that position in key order; null past the end.
        /// </summary>
        public override JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= m_Dict.Count)
                    return null;
                return m_Dict.ElementAt(index).Value;
            }
            set
            {
                if (index < 0 || index >= m_Dict.Count)
                    return;
                m_Dict[m_Dict.ElementAt(index).Key] = Stored(value);
            }
        }

        public override int Count
        {
            get { return m_Dict.Count; }
        }

        /// <summary>
        /// Sets the key (replacing its value); an empty key gets a fresh unique one.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            if (string.IsNullOrEmpty(aKey))
                aKey = Guid.NewGuid().ToString();
            m_Dict[aKey] = Stored(aItem);
        }

        public override JSONNode Remove(string aKey)
        {
            JSONNode node;
            if (aKey == null || !m_Dict.TryGetValue(aKey, out node))
                return null;
            m_Dict.Remove(aKey);
            return node;
        }

        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= m_Dict.Count)
                return null;
            return Remove(m_Dict.ElementAt(index).Key);
        }

        public void Clear()
        {
            m_Dict.Clear();
        }

        public bool ContainsKey(string aKey)
        {
            return aKey != null && m_Dict.ContainsKey(aKey);
        }

        /// <summary>
        /// The object's own dictionary (not a copy).
        /// </summary>
        public Dictionary<string, JSONNode> GetDictionary()
        {
            return m_Dict;
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return m_Dict.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> kv in m_Dict)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                kv.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }
}
