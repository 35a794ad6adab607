/*
 * Tracks one command sent through an IConnection and lets a Unity coroutine wait for its reply.
 * HttpRequest.Send returns the object, but nothing is transmitted until the caller starts
 * WaitUntilDone. Wait first runs WaitInitEnd. That step either drives a UnityWebRequest directly
 * or waits for a socket connection to become writable and then hands itself to Connection.Send.
 * The connection later calls Complete with the parsed JSON, which sets m_Status. Wait polls that
 * status every 0.1 s and marks the request FAILED once the time limit passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SimpleJSONExt;
using UnityEngine;
using UnityEngine.Networking;

namespace DorsaLor.Network.HttpRequest
{

    public class CommandRequest
    {
        public const string RESULT_OK = "OK";
        public const string RESULT_ERROR = "ERROR";
        /// <summary>
        /// Starts at NONE and changes to OK or FAILED; Wait keeps polling while it is NONE.
        /// </summary>
        protected Status m_Status;

        internal RequestType mType;
        protected const float WAITING_TIME = 0.1f;
        /// <summary>
        /// Milliseconds, because IsOvertime measures DateTime ticks divided by 10000, so 8000 means
        /// 8 seconds.
        /// </summary>
        protected const float TIME_LIMIT = 8000f;
        private string m_ReqId;
        private JSONNode m_Result;
        protected RequestError m_Error;
        /// <summary>
        /// Holds a JSONClass envelope for POST or a string dictionary of query parameters for GET,
        /// and Connection.Send casts it according to mType.
        /// </summary>
        private object mData;
        private string mName;
        private long m_Time;
        private string mToken;
        internal IConnection mConnection;

        /// <summary>
        /// Wraps reqData in a JSON envelope with the new request id under "reqid" and the payload
        /// under "data", and sends it as POST.
        /// </summary>
        internal CommandRequest(IConnection connection, string name, JSONClass reqData, string token = null)
        {
            mConnection = connection;
            mName = name;
            mToken = token;

            GenerateReqId();

            var commandBase = new JSONClass();
            commandBase[Constants.REQUEST_REQID] = ReqId;
            commandBase[Constants.REQUEST_DATA] = reqData;

            m_Status = Status.NONE;
            mData = commandBase;
            mType = RequestType.POST;
        }

        /// <summary>
        /// In the GET variant the dictionary becomes the query string in Connection.Send, and the
        /// request id is not put into the payload.
        /// </summary>
        internal CommandRequest(IConnection connection, string name, Dictionary<string, string> data, string token = null)
        {
            this.mConnection = connection;
            this.mName = name;
            this.mToken = token;

            GenerateReqId();

            m_Status = Status.NONE;
            mData = data;
            mType = RequestType.GET;
        }

        /// <summary>
        /// A non-null token makes Connection.Send add an X-Sign header that uses the token as the
        /// HMAC key.
        /// </summary>
        public bool Hmac()
        {
            return mToken != null;
        }

        public string getToken()
        {
            return mToken;
        }

        public bool HasFailed
        {
            get { return m_Status == Status.FAILED; }
        }

        public bool Ok
        {
            get { return m_Status == Status.OK; }
        }

        public Coroutine WaitUntilDone(MonoBehaviour script)
        {
            return script.StartCoroutine(Wait());
        }

        internal enum RequestType
        {
            GET,
            POST
        }

        /// <summary>
        /// On the UnityWebRequest path the web request is polled every WAITING_TIME and is disposed
        /// on timeout. A response without error is parsed as JSON and passed to Complete. A
        /// transport error marks FAILED and logs the URL, error, status code and body.
        /// </summary>
        IEnumerator WaitWebRequest()
        {
            UnityWebRequest www = (mConnection as UnityWebRequestConnection).SendAndReturn(this);
            www.SendWebRequest();


            while (!www.isDone)
            {
                if (IsOvertime())
                {
                    SetStatus(Status.FAILED);
                    try
                    {
                        www.Dispose();
                    }
                    catch (Exception e)
                    {
                    }
                    yield break;
                }
                yield return new WaitForSeconds(WAITING_TIME);
            }

            if (www.isDone && !HasFailed)
            {
                if (www.error == null)
                {
                    JSONNode node = JSONNode.Parse(www.downloadHandler.text);
                    try
                    {
                        www.Dispose();
                    }
                    catch (Exception e)
                    {
                    }
                    Complete(node);
                }
                else
                {
                    SetStatus(Status.FAILED);
                    Debug.Log("WWW: " + www.url + " => " + www.error + " : " + www.responseCode);
                    Debug.Log("WWW: " + www.downloadHandler.text);
                    try
                    {
                        www.Dispose();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// On the socket path the coroutine first waits while the connection is still connecting,
        /// and fails on timeout, reset or close. It then waits until IsWriteble, which for
        /// Connection means no earlier reply is still being parsed, and only then sends.
        /// </summary>
        IEnumerator WaitSocket()
        {
            while (mConnection == null || mConnection.IsInititialization())
            {
                if (mConnection != null && mConnection.IsInit())
                {
                    break;
                }

                if (IsOvertime() || (mConnection != null && (mConnection.IsReset() || mConnection.IsClosed())))
                {
                    SetStatus(Status.FAILED);
                    break;
                }

                yield return new WaitForSeconds(WAITING_TIME);
            }

            if (mConnection == null || mConnection.IsReset() || mConnection.IsClosed())
            {
                SetStatus(Status.FAILED);
            }
            else
            {
                // now connection ready to write
                while (!mConnection.IsWriteble())
                {
                    yield return new WaitForSeconds(WAITING_TIME);
                    if (IsOvertime())
                    {
                        SetStatus(Status.FAILED);
                        yield break;
                    }
                }

                if (!HasFailed)
                {
                    mConnection.Send(this);
                }
                else
                {
                    mConnection.Close();
                }
            }
        }

        /// <summary>
        /// Stamps the start time, then picks the transport by the connection's runtime type. A null
        /// connection, as in CommandError, skips sending.
        /// </summary>
        IEnumerator WaitInitEnd()
        {
            m_Time = DateTime.Now.Ticks/10000;
            if (mConnection is UnityWebRequestConnection)
            {
                yield return WaitWebRequest();
            }
            else if (mConnection != null)
            {
                yield return WaitSocket();
            }
        }

        /// <summary>
        /// Failing also closes the underlying connection, so any reply still in flight for this
        /// request is discarded.
        /// </summary>
        void SetStatus(Status status)
        {
            m_Status = status;
            if (m_Status == Status.FAILED && mConnection != null)
            {
                mConnection.Close();
            }
        }

        bool IsOvertime()
        {
            return DateTime.Now.Ticks/10000 - m_Time >= TIME_LIMIT;
        }

        /// <summary>
        /// The timer restarts after sending, so the reply gets its own full 8 seconds. If Complete
        /// never sets a final status, this loop ends the request as FAILED.
        /// </summary>
        IEnumerator Wait()
        {
            yield return WaitInitEnd();
            m_Time = DateTime.Now.Ticks/10000;
            while (m_Status == Status.NONE)
            {
                if (IsOvertime())
                {
                    SetStatus(Status.FAILED);
                }
                yield return new WaitForSeconds(WAITING_TIME);
            }
        }


        private void GenerateReqId()
        {
            m_ReqId = Guid.NewGuid().ToString();
        }

        public object Data
        {
            get { return mData; }
        }

        public string Name
        {
            get { return mName; }
        }

        public string ReqId
        {
            get { return m_ReqId; }
        }


        internal RequestType RType
        {
            get { return mType; }
        }

        protected enum Status
        {
            NONE,
            OK,
            FAILED
        }

        /// <summary>
        /// Called by the connection with the parsed reply. A missing status field counts as OK.
        /// "ERROR" fails the request and takes the message from data.msg when a data field exists,
        /// so {"status":"ERROR","data":{"msg":"bad"}} gives HasFailed true and GetError().Message
        /// "bad". A null reply only records an error, and any other status string leaves the status
        /// NONE; in both cases Wait later fails the request by timeout.
        /// </summary>
        internal virtual void Complete(JSONNode res)
        {
            if (res == null)
            {
                m_Error = new RequestError("can't connect", RequestError.Type.Failed);
                return;
            }
            m_Result = res;
            string status = (string) res[Constants.REQUEST_STATUS];
            status = status ?? RESULT_OK;
            switch (status)
            {
                case RESULT_OK:
                    m_Status = Status.OK;
                    break;
                case RESULT_ERROR:
                    SetStatus(Status.FAILED);
                    if (m_Result != null && (res as JSONClass).ContainsKey(Constants.REQUEST_DATA))
                    {
                        string msg = (string) res[Constants.REQUEST_DATA]["msg"];
                        m_Error = new RequestError(msg, RequestError.Type.Failed);
                    }

                    break;
            }
        }

        public RequestError GetError()
        {
            if (m_Error != null)
            {
                return m_Error;
            }
            return null;
        }


        public JSONNode Result
        {
            get { return m_Result; }
        }
    }
}
