/*
 * Keeps one shared Auth instance that holds the connection to the authentication host and a stored
 * token. Init sets the SSL flag and the host and builds a connection on the static m_Port. Close
 * disconnects and nulls the connection, and the next SendRequest rebuilds it through Reinit from
 * the saved host and flag. Authenticate sends an AUTH command with the given JSON and returns the
 * CommandRequest for the caller to wait on.
 */
using SimpleJSONExt;
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.Network.HttpRequest;
using DorsaLor.Network.HttpRequest.Models;


namespace DorsaLor.Network.API
{
	public class Auth
	{

		public static string REQUEST_STATUS_OK = "OK";
		public static string REQUEST_STATUS_ERROR = "ERROR";

		public delegate void OnAuth(bool ok);

		public enum RequestType
		{
			AUTH
		}

		private static Auth self;

		private string m_Token;
		private string m_Adress;
		/// <summary>
		/// SwitchToPreRelease copies this value into the static m_Port, so it applies only to
		/// connections built afterwards.
		/// </summary>
		private static int m_Pre_Release_AuthPort = 8082;
		public static int m_Port = 443;
		private bool m_SSL = true;
		private IHttpRequest request;

		public Auth()
		{
		}

		public void Close ()
		{
			if (request != null) {
				request.Disconnect (true);
				request = null;
			}

		}

		public void SwitchToPreRelease(){
			m_Port = m_Pre_Release_AuthPort;
		}

		public static void Init(bool ssl, string adress)
		{
			var auth = Auth.GetInstance();
			auth.m_SSL = ssl;
			auth.m_Adress = adress;
			auth.request = auth.m_SSL ?
				HttpRequestBuilder.Create().Secure().SetEndPoints(new List<EndPoint> { new EndPoint(adress, m_Port) }).Build() :
				HttpRequestBuilder.Create().SetEndPoints(new List<EndPoint> { new EndPoint(adress, m_Port) }).Build();
		}

		private void Reinit()
		{
			request = self.m_SSL ?
				HttpRequestBuilder.Create().Secure().SetEndPoints(new List<EndPoint> { new EndPoint(m_Adress, m_Port) }).Build() :
				HttpRequestBuilder.Create().SetEndPoints(new List<EndPoint> { new EndPoint(m_Adress, m_Port) }).Build();
		}

		public static Auth GetInstance()
		{
			// Creates the instance on first use; Init, Close and Authenticate all act on this one
			// object.
			return (self) ?? (self = new Auth());
		}

		private CommandRequest SendRequest(RequestType type, JSONClass data)
		{
			if (data == null) {
				Debug.LogError ("data is null");
			}
			// A missing connection, for example after Close, is rebuilt here before sending.
			if (request == null) {
				Reinit();
			}

			return request.Send(type.ToString(), data);
		}

		public CommandRequest Authenticate(JSONClass data)
		{
			return SendRequest(RequestType.AUTH, data);
		}

		private void OnResponse (string name, JSONNode value)
		{
			Debug.Log (name + " : " + value.ToString());
		}

		/// <summary>
		/// The login argument is not used; the single stored token is returned.
		/// </summary>
		public string GetToken(string login)
		{
			return m_Token;
		}

		public void SetToken(string token)
		{
			m_Token = token;
		}
	}
}
