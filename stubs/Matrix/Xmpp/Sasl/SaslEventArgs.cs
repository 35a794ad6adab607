// Stands in for the MatriX XMPP library's authentication failure arguments (Matrix.Xmpp.Sasl).
namespace Matrix.Xmpp.Sasl
{
    public class SaslEventArgs : EventArgs
    {
        public SaslEventArgs(string error)
        {
            Error = error;
        }

        /// <summary>Why the server refused the login.</summary>
        public string Error { get; private set; }
    }
}
