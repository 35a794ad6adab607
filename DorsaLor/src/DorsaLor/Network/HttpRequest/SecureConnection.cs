namespace DorsaLor.Network.HttpRequest
{

    /// <summary>
    /// A UnityWebRequestConnection that always speaks https, whatever the port. With keepAlive
    /// false each request asks the server to close the connection after its reply.
    /// </summary>
    class SecureConnection : UnityWebRequestConnection
    {
        private readonly bool mKeepAlive;

        public SecureConnection(bool keepAlive)
        {
            mSecure = true;
            mKeepAlive = keepAlive;
        }

        public override UnityEngine.Networking.UnityWebRequest SendAndReturn(CommandRequest req)
        {
            var www = base.SendAndReturn(req);
            www.SetRequestHeader("Connection", mKeepAlive ? "keep-alive" : "close");
            return www;
        }
    }
}
