/*
 * Holds one payload and its callback until the manager runs it. Parse decodes the bytes as UTF-8,
 * parses the text into a JSONNode and passes the result to the callback.
 */
using System.Text;
using SimpleJSONExt;

namespace DorsaLor.Common
{
    public class ParseOperation : Operation
    {
        private readonly byte[] m_RawData;
        private readonly OperationManager.ParseCallBack m_CallBack;

        public ParseOperation(byte[] rawData, OperationManager.ParseCallBack callback)
        {
            m_RawData = rawData;
            m_CallBack = callback;
        }

        public void Parse()
        {
            var str = System.Text.Encoding.UTF8.GetString(m_RawData);
            var json = JSONNode.Parse(str);
            m_CallBack(json);
        }
    }
}
