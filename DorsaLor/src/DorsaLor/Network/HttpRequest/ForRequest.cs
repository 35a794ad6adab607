/*
 * Contracts and states for the HTTP layer: IHttpRequest is the public send surface, IConnection
 * covers one connection with its lifecycle checks and ConnectorState, IContext supplies a
 * MonoBehaviour, and RecieverOperation lists the stages of reading a reply.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
using Models = DorsaLor.Network.HttpRequest.Models;



namespace DorsaLor.Network.HttpRequest
{
    internal enum ConnectorState
    {
        NONE,
        OK,
        SHOULD_BE_CLOSED,
        CLOSED
    }

    internal interface IConnection
    {
        IConnection Configure(string host, int port);
        IConnection Configure();
        bool IsWriteble();
        bool IsReset();
        bool IsClosed();
        void Send(CommandRequest request);
        bool IsInit();
        bool IsInititialization();
        void SetAsFailed();
        ConnectorState GetConnectorState();
        Models.EndPoint GetEndPoint();
        void Close();
    }

    public interface IHttpRequest
    {
        void Disconnect(bool all = false);
        /// <summary>
        /// Both Send overloads return a CommandRequest and take the payload either as JSON or as
        /// string pairs; token defaults to null.
        /// </summary>
        CommandRequest Send(string name, JSONClass data, string token = null);
        CommandRequest Send(string name, Dictionary<string, string> data, string token = null);
        void UpdateEndPoints(List<Models.EndPoint> endPoints, bool secure);
    }

    public interface IContext
    {
        MonoBehaviour GetScript();
    }

    internal enum RecieverOperation
    {
        NONE,
        INIT,
        AUTH_WAIT,

        OK,
        WAITING_HEADER_END, 
        WAITING_DATA,

        WAITING_CHUNK_SIZE,
        WAITING_CHUNK_DATA,
        RESET
    }
}
