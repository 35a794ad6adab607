// Stands in for a part of the SimpleJSONExt library: the JSON text reader behind JSONNode.Parse.
// Reads standard JSON; like the library it also takes unquoted words as keys and values
// (a word that reads as a number, true/false or null is that, else a string).
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSONExt
{
    internal sealed class JSONParser
    {
        private readonly string m_Text;
        private int m_Pos;

        private JSONParser(string text)
        {
            m_Text = text;
        }

        internal static JSONNode Parse(string text)
        {
            if (text == null)
                return null;
            JSONParser parser = new JSONParser(text);
            parser.SkipSpace();
            if (parser.m_Pos >= text.Length)
                return null;
            JSONNode node = parser.ReadValue();
            parser.SkipSpace();
            if (parser.m_Pos < text.Length)
                throw parser.Fault("text after the end of the JSON value");
            return node;
        }

        private Exception Fault(string what)
        {
            return new FormatException("JSON Parse: " + what + " at " + m_Pos);
        }

        private char Peek()
        {
            if (m_Pos >= m_Text.Length)
                throw new EndOfStreamException("JSON Parse: the text ends inside a value");
            return m_Text[m_Pos];
        }

        private void SkipSpace()
        {
            while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos]))
                m_Pos++;
        }

        private JSONNode ReadValue()
        {
            SkipSpace();
            char c = Peek();
            if (c == '{')
                return ReadObject();
            if (c == '[')
                return ReadArray();
            if (c == '"' || c == '\'')
                return new JSONValue(ReadString(), JSONValue.Kind.String);
            return ReadWord();
        }

        private JSONClass ReadObject()
        {
            JSONClass obj = new JSONClass();
            m_Pos++;
            SkipSpace();
            if (Peek() == '}')
            {
                m_Pos++;
                return obj;
            }
            while (true)
            {
                SkipSpace();
                char c = Peek();
                string key = c == '"' || c == '\'' ? ReadString() : ReadWordText();
                SkipSpace();
                if (Peek() != ':')
                    throw Fault("':' expected");
                m_Pos++;
                obj[key] = ReadValue();
                SkipSpace();
                c = Peek();
                m_Pos++;
                if (c == '}')
                    return obj;
                if (c != ',')
                    throw Fault("',' or '}' expected");
            }
        }

        private JSONArray ReadArray()
        {
            JSONArray arr = new JSONArray();
            m_Pos++;
            SkipSpace();
            if (Peek() == ']')
            {
                m_Pos++;
                return arr;
            }
            while (true)
            {
                arr.Add(ReadValue());
                SkipSpace();
                char c = Peek();
                m_Pos++;
                if (c == ']')
                    return arr;
                if (c != ',')
                    throw Fault("',' or ']' expected");
            }
        }

        private string ReadString()
        {
            char quote = m_Text[m_Pos++];
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                char c = Peek();
                m_Pos++;
                if (c == quote)
                    return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                c = Peek();
                m_Pos++;
                switch (c)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (m_Pos + 4 > m_Text.Length)
                            throw new EndOfStreamException("JSON Parse: the text ends inside a value");
                        int code;
                        if (!int.TryParse(m_Text.Substring(m_Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            throw Fault("bad \\u escape");
                        sb.Append((char)code);
                        m_Pos += 4;
                        break;
                    default: sb.Append(c); break;
                }
            }
        }

        private string ReadWordText()
        {
            int start = m_Pos;
            while (m_Pos < m_Text.Length)
            {
                char c = m_Text[m_Pos];
                if (c == ',' || c == ':' || c == '}' || c == ']' || c == '{' || c == '[' || char.IsWhiteSpace(c))
                    break;
                m_Pos++;
            }
            if (m_Pos == start)
            {
                if (m_Pos >= m_Text.Length)
                    throw new EndOfStreamException("JSON Parse: the text ends inside a value");
                throw Fault("value expected");
            }
            return m_Text.Substring(start, m_Pos - start);
        }

        private JSONNode ReadWord()
        {
            string word = ReadWordText();
            switch (word)
            {
                case "null":
                    return JSONValue.Null();
                case "true":
                case "false":
                    return new JSONValue(word, JSONValue.Kind.Bool);
            }
            double d;
            char c = word[0];
            if ((c == '-' || char.IsDigit(c)) && double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                && !double.IsInfinity(d) && !double.IsNaN(d))
                return new JSONValue(word, JSONValue.Kind.Number);
            return new JSONValue(word, JSONValue.Kind.String);
        }
    }
}
