// Stands in for the MatriX XMPP library's data forms (Matrix.Xmpp.XData: Data, Field, FormType,
// FieldType; XEP-0004) as the game's chat uses them to configure a party room.
using System.Collections.Generic;
using Matrix.Xml;

namespace Matrix.Xmpp.XData
{
    public enum FormType
    {
        Form,
        Submit,
        Cancel,
        Result,
    }

    // The field types of XEP-0004.
    public enum FieldType
    {
        Boolean,
        Fixed,
        Hidden,
        JidMulti,
        JidSingle,
        ListMulti,
        ListSingle,
        TextMulti,
        TextPrivate,
        TextSingle,
    }

    public class Data : XmppXElement
    {
        private readonly List<Field> m_Fields = new List<Field>();

        public FormType Type { get; set; }

        public IEnumerable<Field> GetFields()
        {
            return m_Fields;
        }

        public void AddField(Field field)
        {
            m_Fields.Add(field);
        }
    }

    public class Field
    {
        private readonly List<string> m_Values = new List<string>();

        public FieldType Type { get; set; }
        public string Var { get; set; }

        /// <summary>A boolean field value, written "1" or "0" as XEP-0004 does.</summary>
        public void AddValue(bool value)
        {
            m_Values.Add(value ? "1" : "0");
        }

        public void AddValues(string[] values)
        {
            m_Values.AddRange(values);
        }

        public IEnumerable<string> GetValues()
        {
            return m_Values;
        }
    }
}
