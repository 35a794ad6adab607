/*
 * Speaks HTTP/1.1 over a raw TCP socket, one request at a time, and turns each reply body into a
 * JSONNode for the waiting CommandRequest. Configure resolves the host and starts an asynchronous
 * connect, and OnSocketConnected marks the connection ready and starts the receive loop. Send
 * writes the request text and remembers the CommandRequest. ReceiveCallbackSafely parses the reply
 * in mDataRecieved, passes it to CommandRequest.Complete and then calls Complete, which returns
 * the parser to OK or closes the socket if SetAsFailed asked for that. mCurrentRecieverOperation
 * tracks the reply parser, and mState tracks the connection's lifecycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using SimpleJSONExt;
using UnityEngine;

namespace DorsaLor.Network.HttpRequest
{

    class Connection : IConnection
    {
        protected static string SEPARATOR = "\r\n\r\n";
        protected static string LINE_SEPARATOR = "\r\n";
        protected int SEPARATOR_LENGTH = SEPARATOR.Length;
        protected int LINE_SEPARATOR_LENGTH = LINE_SEPARATOR.Length;

        private DorsaLor.Network.HttpRequest.Models.EndPoint mEndPoint;

        /// <summary>
        /// Holds the Set-Cookie value of the last reply, which is sent back with later requests;
        /// each parsed reply replaces it, with null when that reply had none.
        /// </summary>
        private string mCookies;

        /// <summary>
        /// The buffer holds up to 128 KiB, but while no body size is known each read asks for only
        /// 1024 bytes.
        /// </summary>
        private const int RECIEVE_BUFFER_SIZE = 128 * 1024;
        private const int RECIEVE_READ_SIZE = 1024;

        private Socket mSocket;
        private byte[] mRecieveBuffer = new byte[RECIEVE_BUFFER_SIZE];

        /// <summary>
        /// Holds received bytes not yet consumed, one char per byte; chunked decoding edits it in
        /// place.
        /// </summary>
        private readonly StringBuilder mDataRecieved = new StringBuilder();
        private readonly Dictionary<string, string> mHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Bytes still expected for the current body or chunk; GetReceiveSize uses it to size the
        /// next read.
        /// </summary>
        private int mWaitingDataSize;
        /// <summary>
        /// In a chunked reply, this is the length of body already decoded at the start of
        /// mDataRecieved, and the next chunk size line begins here.
        /// </summary>
        private int mOffset;
        /// <summary>
        /// The request whose reply is awaited; Send sets it and CompleteRequest clears it.
        /// </summary>
        private CommandRequest mRequest;

        private RecieverOperation mCurrentRecieverOperation;
        private ConnectorState mState;

        public Connection()
        {
            SetState(RecieverOperation.NONE);
        }

        /// <summary>
        /// Starts a connect only when the socket is neither ready, connecting nor connected, so a
        /// call on a live connection changes nothing, including the endpoint.
        /// </summary>
        public IConnection Configure(string host, int port)
        {
            if (!Ready() && !IsInititialization() && !IsInit())
            {
                mEndPoint = new DorsaLor.Network.HttpRequest.Models.EndPoint(host, port);
                Init();
            }
            return this;
        }

        /// <summary>
        /// HttpRequest.Send calls this before every request, so a connection closed after an
        /// earlier reply opens again. It needs an earlier Configure(host, port).
        /// </summary>
        public IConnection Configure()
        {
            Configure(mEndPoint.Adress, mEndPoint.Port);
            return this;
        }

        public DorsaLor.Network.HttpRequest.Models.EndPoint GetEndPoint()
        {
            return mEndPoint;
        }

        private bool Ready()
        {
            return mCurrentRecieverOperation == RecieverOperation.OK && mSocket != null && mSocket.Connected;
        }

        public bool IsInit()
        {
            return GetConnectorState() == ConnectorState.OK && mSocket != null && mSocket.Connected;
        }

        public bool IsInititialization()
        {
            return mCurrentRecieverOperation == RecieverOperation.INIT && mSocket != null;
        }

        /// <summary>
        /// Requires the parser to be idle in OK, so no reply is pending and each connection has at
        /// most one request in flight.
        /// </summary>
        public bool IsWriteble()
        {
            return IsInit() && mCurrentRecieverOperation == RecieverOperation.OK;
        }

        public bool IsClosed()
        {
            return GetConnectorState() == ConnectorState.CLOSED;
        }

        public bool IsReset()
        {
            return mCurrentRecieverOperation == RecieverOperation.RESET;
        }

        /// <summary>
        /// Returns the Base64 of HMAC-SHA1 over the message, keyed by the ASCII bytes of the
        /// secret; a null secret becomes an empty key.
        /// </summary>
        private string WithHmac(string message, string secret)
        {
            secret = secret ?? string.Empty;
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] key = encoding.GetBytes(secret);
            byte[] bytes = encoding.GetBytes(message);
            using (var hmac = new HMACSHA1(key))
            {
                byte[] hash = hmac.ComputeHash(bytes);
                return Convert.ToBase64String(hash);
            }
        }


        /// <summary>
        /// Builds the full request text and sends it asynchronously. POST sends the JSON envelope
        /// as the body and signs the body, while GET puts the dictionary into the query string and
        /// signs only the parameter text. The cookie from the last reply, if any, is added as a
        /// header.
        /// </summary>
        public void Send(CommandRequest req)
        {
            var sendBytes = new StringBuilder();

            switch (req.RType)
            {
                case CommandRequest.RequestType.POST:
                    var data = req.Data.ToString();

                    // Content-Length counts UTF-8 bytes rather than characters because the whole
                    // request is encoded as UTF-8 below.
                    sendBytes.Append("POST /").Append(req.Name).Append(" HTTP/1.1\r\n")
                        .Append("Content-Length: ").Append(Encoding.UTF8.GetByteCount(data)).Append("\r\n")
                        .Append("Host: ").Append(mEndPoint.Adress).Append("\r\n")
                        .Append("Content-type: application/json; charset=utf-8").Append("\r\n")
                        .Append("Connection: keep-alive\r\n");

                    if (req.Hmac())
                    {
                        sendBytes.Append("X-Sign: ").Append(WithHmac(data, req.getToken())).Append("\r\n");
                    }

                    sendBytes.Append(mCookies != null ? "Set-Cookie: " + mCookies + "\r\n" : string.Empty)
                        .Append("\r\n")
                        .Append(data);
                    break;
                case CommandRequest.RequestType.GET:
                    var getData = (Dictionary<string, string>) req.Data;
                    StringBuilder getParams = new StringBuilder();

                    sendBytes.Append("GET /").Append(req.Name);

                    sendBytes.Append("?");
                    // Each key is written, followed by =value only when the value is not null,
                    // and then by &. Keys and values are appended exactly as given.
                    getData.Select(kv => kv).ToList().ForEach(kv =>
                    {
                        getParams.Append(kv.Key);
                        if (kv.Value != null)
                        {
                            getParams.Append("=").Append(kv.Value);
                        }
                        getParams.Append("&");
                    });


                    // For {a: "1", b: null} the request line becomes "GET /name?a=1&b& HTTP/1.1",
                    // and the same "a=1&b&" text is what gets signed.
                    sendBytes.Append(getParams).Append(" HTTP/1.1\r\n");
                    sendBytes.Append("Host: ").Append(mEndPoint.Adress).Append("\r\n");
                    if (req.Hmac())
                    {
                        sendBytes.Append("X-Sign: ").Append(WithHmac(getParams.ToString(), req.getToken())).Append("\r\n");
                    }

                    sendBytes.Append("Connection: keep-alive\r\n\r\n");
                    break;
            }

            string data_separated = sendBytes.ToString();

            byte[] msg = Encoding.UTF8.GetBytes(data_separated);

            // Stored before sending so the receive callback can hand the reply to this request.
            mRequest = req;
            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.SetBuffer(msg, 0, msg.Length);
            mSocket.SendAsync(args);
        }


        /// <summary>
        /// Leaves the connection usable until its current reply ends; Complete then closes it
        /// instead of returning to OK.
        /// </summary>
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

        private void SetState(RecieverOperation state)
        {
            mCurrentRecieverOperation = state;
        }

        /// <summary>
        /// Resolves the host synchronously, then starts an IPv4 connect to the first address for
        /// which BeginConnect does not throw; the outcome arrives in OnSocketConnected. Until then
        /// the INIT state keeps CommandRequest.WaitSocket waiting.
        /// </summary>
        private void Init()
        {
            SetState(RecieverOperation.INIT);
            mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPAddress[] ips = Dns.GetHostAddresses(mEndPoint.Adress);
            foreach (IPAddress ip in ips)
            {
                try
                {
                    mSocket.BeginConnect(new IPEndPoint(ip, mEndPoint.Port), OnSocketConnected, null);
                    break;
                }
                catch (SocketException) { }
            }
        }

        /// <summary>
        /// On success the connection becomes writable and the first 1024-byte read is posted. On
        /// failure the RESET state makes a waiting CommandRequest fail.
        /// </summary>
        private void OnSocketConnected(IAsyncResult ar)
        {
            if (mSocket.Connected)
            {
                SetState(RecieverOperation.OK);
                SetConnectorState(ConnectorState.OK);
                mSocket.BeginReceive(mRecieveBuffer, 0, RECIEVE_READ_SIZE, 0, new AsyncCallback(ReceiveCallback), null);
            }
            else
            {
                mSocket.Close();
                mSocket = null;
                OnDisconnected();
                SetState(RecieverOperation.RESET);
            }
        }

        /// <summary>
        /// Reply parser state machine, run for each received block. Each byte is kept as one char
        /// and bodies are decoded as UTF-8 when parsed. The loop keeps stepping until a state needs
        /// more data.
        /// </summary>
        private void ReceiveCallbackSafely(IAsyncResult AR)
        {
            try
            {
                if (!mSocket.Connected)
                {
                    mSocket.Close();
                    mSocket = null;
                    return;
                }

                // Zero bytes means the peer closed the connection; RESET lets the waiting request
                // fail and lets Disconnect close it.
                int numReceived = mSocket.EndReceive(AR);
                if (numReceived <= 0)
                {
                    mSocket.Close();
                    mSocket = null;
                    SetState(RecieverOperation.RESET);
                    return;
                }

                byte[] subBuffer = new byte[numReceived];
                Buffer.BlockCopy(mRecieveBuffer, 0, subBuffer, 0, numReceived);
                bool processLoop = true;

                // Keeping one char per byte makes mDataRecieved.Length equal the byte count, so
                // Content-Length and chunk sizes, which count bytes, compare with it directly.
                foreach (byte b in subBuffer)
                {
                    mDataRecieved.Append((char) b);
                }
                while (processLoop)
                {
                    switch (mCurrentRecieverOperation)
                    {
                        case RecieverOperation.OK:
                        case RecieverOperation.WAITING_HEADER_END:
                            mOffset = 0;
                            int headerEndIndex = GetSeparatorIndex();
                            if (headerEndIndex != -1)
                            {
                                GetHeaders(headerEndIndex);
                                // After this removal the buffer starts at the first body byte.
                                mDataRecieved.Remove(0, headerEndIndex + SEPARATOR_LENGTH);
                                string contentLen = GetHeader("Content-Length");
                                mCookies = GetHeader("Set-Cookie");
                                if (contentLen != null)
                                {
                                    int parsedLength = Convert.ToInt32(contentLen);
                                    // For example, Content-Length 100 with 60 body bytes already
                                    // here gives 40, the state becomes WAITING_DATA, and the next
                                    // read asks for at most 40 bytes.
                                    mWaitingDataSize = parsedLength - mDataRecieved.Length;
                                    // The whole body arrived with the headers, so the reply
                                    // finishes in this block.
                                    if (mWaitingDataSize == 0)
                                    {
                                        mWaitingDataSize = RECIEVE_READ_SIZE;
                                        CompleteRequest(ParseBody(mDataRecieved.ToString()));
                                        processLoop = false;
                                        Clear(mDataRecieved.Length);
                                        Complete();
                                    }
                                    else
                                    {
                                        mWaitingDataSize = parsedLength - mDataRecieved.Length;
                                        SetState(RecieverOperation.WAITING_DATA);
                                        if (mDataRecieved.Length < parsedLength)
                                        {
                                            processLoop = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without Content-Length the body is read as chunked, and
                                    // since mOffset is 0, decoding starts at the first size line.
                                    SetState(RecieverOperation.WAITING_CHUNK_SIZE);
                                }
                            }
                            else
                            {
                                mWaitingDataSize = RECIEVE_READ_SIZE;
                                processLoop = false;
                            }
                            break;
                        // Take the body 2\r\n{}\r\n0\r\n\r\n as an example. The size line "2" is
                        // removed, leaving {} at offset 0. WAITING_CHUNK_DATA then removes the
                        // CRLF after it and moves mOffset to 2. Next the "0" size line and the
                        // final CRLF are removed, and the first 2 chars, {}, are parsed.
                        case RecieverOperation.WAITING_CHUNK_SIZE:
                            int chunkSizeIndex = GetChunkSizeIndex();
                            if (chunkSizeIndex == -1)
                            {
                                mWaitingDataSize = RECIEVE_READ_SIZE;
                                processLoop = false;
                            }
                            else
                            {
                                var hexSize = mDataRecieved.ToString()
                                    .Substring(mOffset, chunkSizeIndex - mOffset);
                                int chunkSize = Utils.HexToInt(hexSize, 16);
                                // A zero size marks the last chunk.
                                if (chunkSize == 0)
                                {
                                    mDataRecieved.Remove(mOffset, chunkSizeIndex - mOffset + LINE_SEPARATOR_LENGTH);
                                    // The closing CRLF after the zero chunk is removed only when
                                    // at least two chars remain past mOffset.
                                    if (mOffset <= mDataRecieved.Length - LINE_SEPARATOR_LENGTH)
                                    {
                                        mDataRecieved.Remove(mOffset, LINE_SEPARATOR_LENGTH);
                                    }
                                    mWaitingDataSize = RECIEVE_READ_SIZE;
                                    // Only the decoded chunks before mOffset form the body, and
                                    // anything after them stays buffered after Clear.
                                    CompleteRequest(ParseBody(mDataRecieved.ToString().Substring(0, mOffset)));
                                    Clear(mOffset);
                                    mOffset = 0;
                                    Complete();
                                }
                                else
                                {
                                    // Removing the size line keeps all decoded chunk data
                                    // contiguous from the start of the buffer.
                                    mDataRecieved.Remove(mOffset, chunkSizeIndex - mOffset + LINE_SEPARATOR_LENGTH);
                                    mWaitingDataSize = chunkSize;
                                    SetState(RecieverOperation.WAITING_CHUNK_DATA);
                                }
                            }
                            break;
                        case RecieverOperation.WAITING_CHUNK_DATA:
                            // The CRLF right after the chunk data closes it. Once it is present it
                            // is removed, and mOffset moves past the chunk.
                            int chunkEndIndex = mOffset + mWaitingDataSize;
                            if (mDataRecieved.Length < chunkEndIndex + LINE_SEPARATOR_LENGTH)
                            {
                                processLoop = false;
                            }
                            else
                            {
                                int currentSize = mWaitingDataSize;
                                mDataRecieved.Remove(chunkEndIndex, LINE_SEPARATOR_LENGTH);
                                mOffset += currentSize;
                                SetState(RecieverOperation.WAITING_CHUNK_SIZE);
                            }
                            break;
                        case RecieverOperation.WAITING_DATA:
                            // Finishes only when this read delivered exactly the bytes still
                            // missing, since GetReceiveSize caps each read at that number.
                            // Otherwise the remainder shrinks and the parser waits for the next
                            // read.
                            if (numReceived == mWaitingDataSize)
                            {
                                CompleteRequest(ParseBody(mDataRecieved.ToString()));
                                mWaitingDataSize = RECIEVE_READ_SIZE;
                                Clear(mDataRecieved.Length);
                                Complete();
                            }
                            else
                            {
                                mWaitingDataSize -= numReceived;
                                processLoop = false;
                            }
                            break;
                    }
                }
                // The next read is posted after each parsed block and sized for what is still
                // expected, so the receive loop keeps running as long as the socket does.
                mSocket.BeginReceive(mRecieveBuffer, 0, GetReceiveSize(), 0, ReceiveCallback, null);
            }
            catch (SocketException e)
            {
                // A socket error resets the parser so the waiting request fails. Other exceptions
                // are logged, the socket is closed and the parser is reset as well.
                OnDisconnected();
                SetState(RecieverOperation.RESET);
            } catch (Exception e) {
                Debug.LogError("ReceiveCallbackSafely: " + e.StackTrace);
                Clear(mDataRecieved.Length);
                Close();
                OnDisconnected();
                SetState(RecieverOperation.RESET);
            }
        }

        /// <summary>
        /// Turns the one-char-per-byte text back into bytes and decodes them as UTF-8 before JSON
        /// parsing, so multi-byte characters come out whole.
        /// </summary>
        private static JSONNode ParseBody(string body)
        {
            return JSONNode.Parse(Encoding.UTF8.GetString(body.Select(c => (byte) c).ToArray()));
        }

        /// <summary>
        /// For example, 40 bytes still expected gives a 40-byte read, 200000 is capped at the
        /// 131072-byte buffer, and 0 or less falls back to 1024.
        /// </summary>
        private int GetReceiveSize()
        {
            if (mWaitingDataSize <= 0)
            {
                return RECIEVE_READ_SIZE;
            }
            return Math.Min(mWaitingDataSize, mRecieveBuffer.Length);
        }

        /// <summary>
        /// A request that has already failed, for instance by timeout, is left alone and the reply
        /// is dropped; mRequest is not cleared in that case.
        /// </summary>
        private void CompleteRequest(JSONNode data)
        {
            if (!mRequest.HasFailed)
            {
                mRequest.Complete(data);
                mRequest = null;
            }
        }

        /// <summary>
        /// Runs after each full reply. A connection marked by SetAsFailed is closed now; otherwise
        /// the parser returns to OK, which makes the connection writable again.
        /// </summary>
        private void Complete()
        {
            if (GetConnectorState() == ConnectorState.SHOULD_BE_CLOSED)
            {
                SetConnectorState(ConnectorState.CLOSED);
                mSocket.Close();
                SetState(RecieverOperation.NONE);
            }
            else
            {
                SetState(RecieverOperation.OK);
            }
        }

        /// <summary>
        /// Drops the consumed prefix of the buffer and the finished reply's headers, so the next
        /// reply starts clean.
        /// </summary>
        private void Clear(int offset)
        {
            mHeaders.Clear();
            mDataRecieved.Remove(0, offset);
        }

        private string GetHeader(string name)
        {
            return mHeaders.ContainsKey(name) ? mHeaders[name] : null;
        }

        /// <summary>
        /// Header names are matched case-insensitively, and the first occurrence wins. The status
        /// line has no colon, so it is skipped.
        /// </summary>
        private void GetHeaders(int index)
        {
            string header = mDataRecieved.ToString().Substring(0, index);

            string[] headers = System.Text.RegularExpressions.Regex.Split(header, LINE_SEPARATOR);
            foreach (var row in headers)
            {
                // Splitting at the first colon keeps a value that contains colons whole.
                int firstSeparator = row.IndexOf(":", StringComparison.Ordinal);
                if (firstSeparator == -1)
                {
                    continue;
                }

                string name = row.Substring(0, firstSeparator);
                string value = row.Substring(firstSeparator + 1).Trim();
                if (!mHeaders.ContainsKey(name))
                {
                    mHeaders.Add(name, value);
                }
            }
        }


        private int GetChunkSizeIndex()
        {
            // Searches from mOffset so that chunk data already decoded is skipped when looking for
            // the CRLF ending the size line.
            return StringBuilderSearching.IndexOf(mDataRecieved, LINE_SEPARATOR, mOffset);
        }

        private int GetSeparatorIndex()
        {
            return StringBuilderSearching.IndexOf(mDataRecieved, SEPARATOR);
        }

        private void ReceiveCallback(IAsyncResult AR)
        {
            ReceiveCallbackSafely(AR);
        }

        /// <summary>
        /// Marks CLOSED even if closing the socket throws, and does nothing when there is no
        /// socket.
        /// </summary>
        public void Close()
        {
            if (mSocket != null)
            {
                try
                {
                    mSocket.Close();
                }
                catch (Exception e)
                {
                    Debug.LogError("Connection close lose: " + e.StackTrace);
                }
                SetConnectorState(ConnectorState.CLOSED);
            }
        }

        private void OnDisconnected()
        {
        }
    }
}
