using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Networking;

namespace DorsaLor.Network.HttpRequest
{

    /// <summary>
    /// HTTP transport over UnityWebRequest, the connection the pool creates. It holds no socket:
    /// each command becomes one UnityWebRequest, built here and sent by CommandRequest, which also
    /// reads the reply. Port 443 is reached over https, any other port over plain http.
    /// </summary>
    class UnityWebRequestConnection : IConnection
    {
        private const int SECURE_PORT = 443;

        private DorsaLor.Network.HttpRequest.Models.EndPoint mEndPoint;
        private ConnectorState mState;
        protected bool mSecure;

        public UnityWebRequestConnection()
        {
            SetConnectorState(ConnectorState.NONE);
        }

        public IConnection Configure(string host, int port)
        {
            mEndPoint = new DorsaLor.Network.HttpRequest.Models.EndPoint(host, port);
            if (GetConnectorState() != ConnectorState.SHOULD_BE_CLOSED)
            {
                SetConnectorState(ConnectorState.OK);
            }
            return this;
        }

        /// <summary>
        /// Opens the connection again on the stored endpoint after a Close.
        /// </summary>
        public IConnection Configure()
        {
            if (mEndPoint != null && GetConnectorState() == ConnectorState.CLOSED)
            {
                SetConnectorState(ConnectorState.OK);
            }
            return this;
        }

        public DorsaLor.Network.HttpRequest.Models.EndPoint GetEndPoint()
        {
            return mEndPoint;
        }

        public string GetUrl(string name)
        {
            bool secure = mSecure || mEndPoint.Port == SECURE_PORT;
            return (secure ? "https://" : "http://") + mEndPoint.Adress + ":" + mEndPoint.Port + "/" + name;
        }

        /// <summary>
        /// The request for one command, not sent yet: POST carries the JSON body, GET the
        /// parameters as a query string. A request with a token is signed in X-Sign as the raw
        /// connection signs it.
        /// </summary>
        public virtual UnityWebRequest SendAndReturn(CommandRequest req)
        {
            UnityWebRequest www;
            switch (req.RType)
            {
                case CommandRequest.RequestType.GET:
                    var getParams = new StringBuilder();
                    foreach (KeyValuePair<string, string> kv in (Dictionary<string, string>) req.Data)
                    {
                        getParams.Append(kv.Key);
                        if (kv.Value != null)
                        {
                            getParams.Append("=").Append(kv.Value);
                        }
                        getParams.Append("&");
                    }
                    www = new UnityWebRequest(GetUrl(req.Name) + "?" + getParams, UnityWebRequest.kHttpVerbGET, new DownloadHandlerBuffer(), null);
                    if (req.Hmac())
                    {
                        www.SetRequestHeader("X-Sign", WithHmac(getParams.ToString(), req.getToken()));
                    }
                    break;
                default:
                    var data = req.Data.ToString();
                    var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
                    upload.contentType = "application/json; charset=utf-8";
                    www = new UnityWebRequest(GetUrl(req.Name), UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
                    if (req.Hmac())
                    {
                        www.SetRequestHeader("X-Sign", WithHmac(data, req.getToken()));
                    }
                    break;
            }
            return www;
        }

        /// <summary>
        /// Sends the command without waiting for it; CommandRequest.WaitUntilDone sends and reads
        /// the reply itself.
        /// </summary>
        public void Send(CommandRequest request)
        {
            SendAndReturn(request).SendWebRequest();
        }

        private string WithHmac(string message, string secret)
        {
            secret = secret ?? string.Empty;
            ASCIIEncoding encoding = new ASCIIEncoding();
            using (var hmac = new HMACSHA1(encoding.GetBytes(secret)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(encoding.GetBytes(message)));
            }
        }

        public bool IsWriteble()
        {
            return IsInit();
        }

        public bool IsReset()
        {
            return false;
        }

        public bool IsClosed()
        {
            return GetConnectorState() == ConnectorState.CLOSED;
        }

        public bool IsInit()
        {
            return mEndPoint != null && GetConnectorState() == ConnectorState.OK;
        }

        public bool IsInititialization()
        {
            return false;
        }

        public void SetAsFailed()
        {
            if (GetConnectorState() != ConnectorState.CLOSED)
            {
                SetConnectorState(ConnectorState.SHOULD_BE_CLOSED);
            }
        }

        private void SetConnectorState(ConnectorState state)
        {
            mState = state;
        }

        public ConnectorState GetConnectorState()
        {
            return mState;
        }

        public void Close()
        {
            SetConnectorState(ConnectorState.CLOSED);
        }
    }
}
