// Stands in for the MatriX XMPP library's XML element base (Matrix.Xml.XmppXElement): only the
// lookup of a child element by type that the chat uses on an iq query.
using System.Collections.Generic;

namespace Matrix.Xml
{
    public class XmppXElement
    {
        private readonly List<XmppXElement> m_Children = new List<XmppXElement>();

        public T Element<T>() where T : XmppXElement
        {
            foreach (XmppXElement child in m_Children)
            {
                T found = child as T;
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
