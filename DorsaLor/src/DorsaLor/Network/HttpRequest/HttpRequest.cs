/*
 * Keeps a pool of connections, poolSizeForEach per endpoint, and hands them out round-robin to new
 * CommandRequests. Send only picks a connection, makes sure it is connecting and wraps the data in
 * a CommandRequest; the request goes out when the caller starts WaitUntilDone. UpdateEndPoints
 * brings the pool in line with a new endpoint list, and HttpRequestBuilder collects the
 * constructor's settings.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSONExt;

namespace DorsaLor.Network.HttpRequest
{

    public class HttpRequest : IHttpRequest
    {
        /// <summary>
        /// Index of the connection last handed out; GetNext advances it before use.
        /// </summary>
        private int mCurrent;
        internal const int POOL_SIZE_DEFFAULT = 1;

        private int mPoolSizeForEach = POOL_SIZE_DEFFAULT;

        private readonly List<IConnection> mPool = new List<IConnection>();

        /// <summary>
        /// Creates poolSizeForEach connections per endpoint and starts each one connecting right
        /// away; non-secure pools get UnityWebRequestConnection instances here.
        /// </summary>
        internal HttpRequest(bool secure, int poolSizeForEach, List<DorsaLor.Network.HttpRequest.Models.EndPoint> eps)
        {
            mPoolSizeForEach = poolSizeForEach;

            mPool.Clear();
            eps.ForEach(point =>
            {
                for (int i = 0; i < poolSizeForEach; i++)
                {
                    IConnection connection = null;
                    if (secure)
                    {
                        connection = new SecureConnection(true);
                    }
                    else
                    {
                        connection = new UnityWebRequestConnection();
                    }
                    connection.Configure(point.Adress, point.Port);
                    mPool.Add(connection);
                }
            });
        }

        /// <summary>
        /// Connections whose endpoint is no longer listed are marked to close after their current
        /// reply but are not removed from mPool. Listed endpoints that have no connection get
        /// mPoolSizeForEach new ones, and Connection is used when not secure. Matching relies on
        /// EndPoint.Equals, so host strings must match exactly.
        /// </summary>
        public void UpdateEndPoints(List<DorsaLor.Network.HttpRequest.Models.EndPoint> endPoints, bool secure)
        {
            mPool.ForEach((con) =>
            {
                bool exists = endPoints.Any(ep =>
                {
                    return con.GetEndPoint() != null && con.GetEndPoint().Equals(ep);
                });
                if (!exists)
                {
                    con.SetAsFailed();
                }
            });

            endPoints.ForEach(ep =>
            {
                bool exists = mPool.Any(con =>
                {
                    return con.GetEndPoint() != null && con.GetEndPoint().Equals(ep);
                });
                if (!exists)
                {
                    for (int i = 0; i < mPoolSizeForEach; i++)
                    {
                        IConnection connection = null;
                        if (secure)
                        {
                            connection = new SecureConnection(false);
                        }
                        else
                        {
                            connection = new Connection();
                        }
                        connection.Configure(ep.Adress, ep.Port);
                        mPool.Add(connection);
                    }
                }
            });
        }

        /// <summary>
        /// Both Send overloads return a CommandError instead of throwing when the pool is empty,
        /// and Configure() reopens the chosen connection if it was closed after an earlier reply.
        /// </summary>
        public CommandRequest Send(string name, JSONClass data, string token = null)
        {
            IConnection connectionHandler = GetNext();
            if (connectionHandler == null)
            {
                return new CommandError("No free sockets", RequestError.Type.Failed);
            }

            connectionHandler.Configure();
            CommandRequest request = new CommandRequest(connectionHandler, name, data, token);
            return request;
        }

        public CommandRequest Send(string name, Dictionary<string, string> data, string token = null)
        {
            IConnection connectionHandler = GetNext();
            if (connectionHandler == null)
            {
                return new CommandError("No free sockets", RequestError.Type.Failed);
            }

            connectionHandler.Configure();
            CommandRequest request = new CommandRequest(connectionHandler, name, data, token);
            return request;
        }

        /// <summary>
        /// Without all, only connections whose parser was reset by a dropped or failed socket are
        /// closed.
        /// </summary>
        public void Disconnect(bool all = false)
        {
            mPool.ForEach(con =>
            {
                if (con != null)
                {
                    if (con.IsReset() || all)
                    {
                        con.Close();
                    }
                }
            });
        }

        /// <summary>
        /// With 3 connections, successive calls return indexes 1, 2, 0, 1 and so on, and with 1
        /// connection always 0. With an empty pool mCurrent wraps to 0, both checks fail and null
        /// is returned.
        /// </summary>
        private IConnection GetNext()
        {
            mCurrent++;
            if (mCurrent >= mPool.Count)
            {
                mCurrent = 0;
            }
            if (mCurrent < mPool.Count)
            {
                return mPool[mCurrent];
            }
            if (0 < mCurrent)
            {
                return mPool[0];
            }

            return null;
        }
    }

    /// <summary>
    /// SetEndPoints must be called before Build because the constructor iterates the list; the pool
    /// size defaults to 1 and secure to false.
    /// </summary>
    public class HttpRequestBuilder
    {
        private bool secure;
        private List<DorsaLor.Network.HttpRequest.Models.EndPoint> eps;
        private int poolSizeForEach = HttpRequest.POOL_SIZE_DEFFAULT;

        private HttpRequestBuilder()
        {
        }

        public HttpRequestBuilder Secure()
        {
            secure = true;
            return this;
        }

        public HttpRequestBuilder SetPoolSizeForEach(int size)
        {
            poolSizeForEach = size;
            return this;
        }

        public HttpRequestBuilder SetEndPoints(List<DorsaLor.Network.HttpRequest.Models.EndPoint> eps)
        {
            this.eps = eps;
            return this;
        }

        public static HttpRequestBuilder Create()
        {
            return new HttpRequestBuilder();
        }

        public IHttpRequest Build()
        {
            return new HttpRequest(secure, poolSizeForEach, eps);
        }
    }
}
