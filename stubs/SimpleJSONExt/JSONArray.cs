// Stands in for the SimpleJSONExt library's JSONArray: a JSON array. Reading past the end gives a
// node that equals null and appends itself on its first write (`arr[arr.Count].AsInt = 5`); writing
// past the end appends. foreach gives JSONNode.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSONExt
{
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= m_List.Count)
                    return new JSONLazy(this, null);
                return m_List[index];
            }
            set
            {
                if (index < 0 || index >= m_List.Count)
                    Add(value);
                else
                    m_List[index] = Stored(value);
            }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        /// <summary>
        /// Appends; the key is not kept.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(Stored(aItem));
        }

        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= m_List.Count)
                return null;
            JSONNode node = m_List[index];
            m_List.RemoveAt(index);
            return node;
        }

        public void Clear()
        {
            m_List.Clear();
        }

        public void Each(Action<JSONNode> action)
        {
            foreach (JSONNode node in m_List.ToArray())
                action(node);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                m_List[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }
}
