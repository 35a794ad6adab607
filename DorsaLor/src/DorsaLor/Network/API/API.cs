/*
 * Wraps an HTTP request channel for account and character commands. The host/port constructor
 * builds the channel at once. The other constructors leave it null, and SendRequest builds it
 * later through Reinit from the stored SSL flag, address and port, which stay localhost and 8089
 * unless the first constructor set them. Send names the command by the RequestType member's text,
 * adds a token from Auth when a login is given, and returns the channel's CommandRequest. Close
 * disconnects and drops the channel, so a later Send builds a new one.
 */
using UnityEngine;
using SimpleJSONExt;

using System.Collections.Generic;
using DorsaLor.Network.HttpRequest.Models;
using DorsaLor.Network.HttpRequest;

namespace DorsaLor.Network.API
{
    public class API : IAPI
    {

        public static string REQUEST_STATUS_OK    = "OK";
        public static string REQUEST_STATUS_ERROR = "ERROR";

        /// <summary>
        /// Each member's name is sent as the command string, so renaming a member changes what the
        /// server receives.
        /// </summary>
        public enum RequestType
        {
            NONE,
            CHAR,
            CHARACTERS,
            REGISTER,
            MIGRATION,
            HAS_ACCOUNT,
            CREATE_CHAR,
            DELETE_CHAR,
            GO_TO_PLANET,
            BIND,
            UNBIND,
            RESOLVE,
            TRANSFER,
            MERGE_CHARS
        }

        /// <summary>
        /// Only the callback constructor sets this, and OnResponse invokes it.
        /// </summary>
        private readonly OnAPIResponse m_CallBack = null;

        private IHttpRequest  request         = null;
        /// <summary>
        /// Decides whether Reinit and the first constructor add Secure() to the builder.
        /// </summary>
        private bool m_SSL                    = true;
        private readonly string m_Address     = "localhost";
        private readonly int m_Port           = 8089;

        public API(string host, int port, bool ssl)
        {
            m_Address           = host;
            m_Port              = port;
            m_SSL               = ssl;

            request              = m_SSL ? HttpRequestBuilder.Create().Secure().SetEndPoints(
                new List<EndPoint>()
                {
                                                            new EndPoint(m_Address, m_Port)
                }).Build()
                                 : HttpRequestBuilder.Create().SetEndPoints(
                new List<EndPoint>()
                {
                                                            new EndPoint(m_Address, m_Port)
                }).Build();
        }

        public API(bool ssl)
        {
            m_SSL = ssl;
        }

        public API(bool ssl, OnAPIResponse callback)
        {
            Debug.Log("SSL: " + ssl);
            m_SSL               = ssl;
            m_CallBack          = callback;
        }

        /// <summary>
        /// Builds the channel with a single endpoint made from the current address and port.
        /// </summary>
        private void Reinit()
        {
            request              = m_SSL ? HttpRequestBuilder.Create().Secure().SetEndPoints(
                new List<EndPoint>()
                {
                                                            new EndPoint(m_Address, m_Port)
                }).Build()
                                 : HttpRequestBuilder.Create().SetEndPoints(
                new List<EndPoint>()
                {
                                                            new EndPoint(m_Address, m_Port)
                }).Build();
        }

        public void Close()
        {
            // The null check makes any repeated Close call do nothing.
            if(request != null)
            {
                request.Disconnect(true);
                request = null;
            }
        }

        private string GetRequestId()
        {
            return System.Guid.NewGuid().ToString();
        }

        private CommandRequest SendRequest(RequestType type, JSONClass data, string login = null)
        {
            if(request == null)
            {
                Reinit();
            }

            // Returns null when the builder gave no channel, so callers of Send must handle a null
            // CommandRequest.
            if(request == null)
            {
                return null;
            }

            // Without a login no token is fetched, and null is passed to Send.
            string token      = login != null ? Auth.GetInstance().GetToken(login) : null;
            var request_result = request.Send(type.ToString(), data, token);

            return request_result;
        }

        private void OnResponse(string name, JSONNode value)
        {
            Debug.Log(name + " : " + value.ToString());
            // Logs the name and payload, then passes them to the callback with the payload typed
            // as a JSONClass.
            m_CallBack.Invoke(name, (JSONClass)value);
        }

        public CommandRequest Send(API.RequestType command, JSONClass data, string login = null)
        {
            return SendRequest(command, data, login);
        }
    }
}
