/*
 * Error value carried by a CommandRequest, made of a message and a Type, that can be compared
 * directly against Type constants.
 */
namespace DorsaLor.Network.HttpRequest
{

    public class RequestError
    {
        private string m_Msg;
        private Type m_Type;

        internal RequestError(string msg, Type type)
        {
            m_Msg = msg;
            m_Type = type;
        }

        /// <summary>
        /// Two errors are equal when their types match, and only when the types differ are the
        /// messages compared.
        /// </summary>
        protected bool Equals(RequestError other)
        {
            if (GetErrorType() == other.GetErrorType())
            {
                return true;
            }
            return string.Equals(m_Msg, other.m_Msg);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return Equals((RequestError) obj);
        }

        /// <summary>
        /// A constant hash keeps equal errors in the same bucket whatever their messages.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        public enum Type
        {
            None,
            NotFound,
            Failed,
            NotReady,
        }

        public Type GetErrorType()
        {
            return m_Type;
        }

        public string Message
        {
            get { return m_Msg; }
        }

        public override string ToString()
        {
            return "Error: " + m_Msg;
        }

        /// <summary>
        /// A null error never equals any Type, so GetError() == RequestError.Type.NotReady is false
        /// when there is no error.
        /// </summary>
        public static bool operator ==(RequestError x, Type y)
        {
            return !ReferenceEquals(x, null) && x.GetErrorType() == y;
        }

        public static bool operator !=(RequestError x, Type y)
        {
            return !(x == y);
        }
    }
}
