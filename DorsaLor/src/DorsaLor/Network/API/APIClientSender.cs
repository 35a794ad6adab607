/*
 * Sends authentication and API commands as coroutines and retries each one while no result comes
 * back. Responses go to a per-request callback, to the shared OnApiResponse subscribers, or to
 * both. Init picks region-prefixed host names unless pre-release was chosen, and it builds the
 * Auth connection and the API connection; queued sends wait until the API connection exists. Every
 * API request is kept in m_Requests so ResendLast can replay the newest one. Server error codes
 * decide whether to wait and resend, re-authenticate, or hand the response on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Network.HttpRequest;
using DorsaLor.Scripts;

namespace DorsaLor.Network.API
{
	public class APIClientSender : MonoBehaviour, ISender
	{
		private const short MAX_ATTEMPTS_SEND = 5;
		/// <summary>
		/// A value type holding one event; it is stored in a field and changed in place through
		/// that field.
		/// </summary>
		public struct Subscriptions
		{
			public event Action<ApiResponse> OnApiResponse;

			/// <summary>
			/// Adds the handlers that subs holds at this moment. Handlers added to subs later are
			/// not picked up, because delegates are immutable and the struct is passed by value.
			/// </summary>
			public void Subscribe(Subscriptions subs)
			{
				OnApiResponse += subs.OnApiResponse;
			}

			/// <summary>
			/// If no handlers are attached, the response is dropped.
			/// </summary>
			public void FireEvent(EventType type, ApiResponse response)
			{
				switch (type)
				{
					case EventType.OnApiResponse:
						{
							if (OnApiResponse != null)
								OnApiResponse(response);
						}
						break;
				}
			}

			public enum EventType
			{
				OnApiResponse
			}
		}

		/// <summary>
		/// Host names; "{0}" is the region prefix.
		/// </summary>
		public static string DEF_API = "{0}-api.game.example";
		public static string DEF_AUTH = "{0}-auth.game.example";

		/// <summary>
		/// Stays null until Init runs; SendRequest coroutines wait for it.
		/// </summary>
		private IAPI m_API;

		/// <summary>
		/// Also serves as the pre-release flag, because IsPrerelease compares it to the pre-release
		/// address.
		/// </summary>
		private static string m_APIAddress = "api.game.example";

		private static string m_Pre_Release_APIAddress = "pre-release-api.game.example";
		private static string m_Pre_Release_AuthAddress = "pre-release-auth.game.example";

		private static int m_Pre_Release_APIPort = 8089;
		public static int m_APIPort = 443;
		public bool m_APISSL = true;

		private static string m_AuthAddress = "auth.game.example";
		public bool m_AuthSSL = true;

		private Subscriptions m_Subscriptions;

		private List<Request> m_Requests = new List<Request>();


		/// <summary>
		/// Becomes true after SwitchToPreRelease, since Init leaves the addresses unchanged in that
		/// case.
		/// </summary>
		public bool IsPrerelease ()
		{
			return m_APIAddress.Equals (m_Pre_Release_APIAddress);
		}

		/// <summary>
		/// Changes the hosts and the API port and forwards the switch to Auth, PlayerPrefsHelper
		/// and Chat. Open connections are not rebuilt here, so the change applies to connections
		/// made by the next Init.
		/// </summary>
		public static void SwitchToPreRelease(){
			m_APIAddress = m_Pre_Release_APIAddress;
			m_AuthAddress = m_Pre_Release_AuthAddress;

			// Only the API port is set here; Auth.SwitchToPreRelease sets the auth port.
			m_APIPort = m_Pre_Release_APIPort;

			Auth.GetInstance ().SwitchToPreRelease ();
			PlayerPrefsHelper.SwitchToPreRelease ();
			Chat.Chat.GetInstance ().SwitchToPrerelease ();
		}

		void Awake ()
		{
			// Starts with no handlers; Subscribe then adds handlers to this field.
			m_Subscriptions = new Subscriptions ();
		}

		public void Subscribe (Subscriptions subs)
		{
			m_Subscriptions.Subscribe (subs);
		}

		public void AuthenticatePlayer (JSONClass data, Request.ApiResponseCallBack apiResponseCallBack)
		{
			StartCoroutine(_AuthenticatePlayer(data, apiResponseCallBack));
		}

		private string GetLogin(){
			return PlayerPrefsHelper.GetLogin();
		}

		private string GetPassword(){
			return PlayerPrefsHelper.GetPassword();
		} 

		/// <summary>
		/// Rebuilds the auth connection from the current auth host and signs in again with the
		/// login and password stored by PlayerPrefsHelper.
		/// </summary>
		private void ReAuth (Request.ApiResponseCallBack callBack) {
			Auth.GetInstance().Close();
			Auth.Init(m_AuthSSL, m_AuthAddress);
			JSONClass data = new JSONClass();
			data["id"] = this.GetLogin();
			data["pas"] = this.GetPassword();
			StartCoroutine(_AuthenticatePlayer(data, callBack));
		}

		/// <summary>
		/// Same as the overload above, but resends the caller's data instead of the stored
		/// credentials.
		/// </summary>
		private void ReAuth (JSONClass data, Request.ApiResponseCallBack callBack) {
			Auth.GetInstance().Close();
			Auth.Init(m_AuthSSL, m_AuthAddress);
			StartCoroutine(_AuthenticatePlayer(data, callBack));
		}

		/// <summary>
		/// Sends AUTH, and while no result comes back it closes the connection and resends, waiting
		/// 3 s after each empty try. Example with the server down: 1 send plus 5 retries and five 3
		/// s waits, then a further 5 s wait, and finally the callback receives a response that is
		/// not Ok.
		/// </summary>
		public IEnumerator _AuthenticatePlayer (JSONClass data, Request.ApiResponseCallBack callBack) 
		{
			CommandRequest req = Auth.GetInstance().Authenticate(data);
			yield return req.WaitUntilDone (this);

			int attemtsSend = 0;

			while (req.Result == null) {
				if (attemtsSend++ < MAX_ATTEMPTS_SEND) {
					// Close nulls the connection, so Authenticate rebuilds it through Reinit.
					Auth.GetInstance().Close();

					req = Auth.GetInstance().Authenticate(data);
					yield return req.WaitUntilDone(this);

					if (!req.HasFailed && req.Result != null) {
						break;
					}

					if (req.Result == null) {
						yield return new WaitForSeconds (3f);
					}
				} else {
					break;
				}
			}

			// The callback is still invoked; a response built from null has Ok false and Data
			// null.
			if (req.Result == null){
				Debug.LogError("can't connect to auth server");
				yield return new WaitForSeconds(5.0f);
				ApiResponse apiResponse = new ApiResponse((JSONClass)null);
				callBack.Evoke(apiResponse);
			} else {
				ApiResponse response = new ApiResponse((JSONClass)req.Result);
				if (response.Ok) {
					callBack.Evoke(response);
				} else {
					string message = (string)response.GetField("msg");
					Debug.LogError("can't auth: " + message);
					switch (message) {
						// Sets force to true in the caller's own data object and starts a new
						// attempt at once, then ends this coroutine.
						case "expired_token": {
								data["force"].AsBool = true;
								StartCoroutine(_AuthenticatePlayer (data, callBack));
								yield break;
							}
						case "no_such_player":
						case "wrong_player":
						case "already_bound_another_acc":
							callBack.Evoke(response);
							yield break;
						// Waits 3 s and re-authenticates with the stored credentials rather than
						// the original data.
						case "server_not_ready":
						case "db_error":
							{
								yield return new WaitForSeconds(3.0f);
								this.ReAuth(callBack);
								yield break;
							}
						// Any other error, such as a wrong password, goes to the caller.
						default: {
								callBack.Evoke(response);
								break;
							}
					}
				}
			}
		}

		/// <summary>
		/// Every request is appended to m_Requests before sending; ResendLast acts on the last
		/// entry.
		/// </summary>
		public void SendRequest (API.RequestType command, JSONClass data, string login, Request.ApiResponseCallBack callBack = null)	
		{
			var request = new Request (command, data, login, callBack);
			m_Requests.Add (request);
			StartCoroutine (SendRequest (request));
		}

		/// <summary>
		/// Always closes the auth connection; the API connection is closed only after Init has
		/// created it.
		/// </summary>
		public void CloseConnections ()
		{
			
			Auth.GetInstance ().Close ();
			if (m_API != null)
				m_API.Close ();
		}

		private void OnApplicationQuit ()
		{
			CloseConnections ();
		}

		/// <summary>
		/// A non-empty reg overrides the stored region prefix. For example, with reg "eu" the hosts
		/// become DEF_API and DEF_AUTH with {0} replaced by "eu".
		/// </summary>
		public void Init	(string reg = null) 
		{
			
			// Closing first means a repeated Init replaces the previous connections instead of
			// leaving them open.
			CloseConnections ();
			if ( !IsPrerelease() ) {
				string prefix = string.IsNullOrEmpty(reg) ? PlayerPrefsHelper.GetRegionPrefix() : reg;
				m_APIAddress = string.Format(DEF_API, prefix);
				m_AuthAddress = string.Format(DEF_AUTH, prefix);
			} 

			Auth.Init (m_AuthSSL, m_AuthAddress);
			m_API = new API (m_APIAddress, m_APIPort, m_APISSL);
		}

		/// <summary>
		/// Only stores the prefix; it takes effect at the next Init called without an argument.
		/// </summary>
		public void SetRegion(string region)
		{
			PlayerPrefsHelper.SetRegionPrefix(region);
		}

		/// <summary>
		/// Resends the newest stored request over a new connection. The entry stays in m_Requests
		/// until a send of it succeeds.
		/// </summary>
		public void ResendLast ()
		{
			if (m_Requests.Count > 0) {
				Debug.Log ("Resend: " + m_Requests [m_Requests.Count - 1].Command);
				m_API.Close ();

				StartCoroutine (SendRequest (m_Requests [m_Requests.Count - 1]));
			} else {
				Debug.LogError ("should have never happened (ಠ_ಠ), or you're doing it wrong, hehe xD");
			}
		}

		/// <summary>
		/// Override calls only the request's callback. Before and After call both the callback and
		/// the subscribers, in that order or the reverse. With no request or no callback, only the
		/// subscribers are told. It returns true when exactly one target got the response;
		/// SendRequest ignores this result.
		/// </summary>
		private bool EvokeCallBack(Request request, ApiResponse response)
		{
			if (request == null || request.CallBack == null) {
				m_Subscriptions.FireEvent(Subscriptions.EventType.OnApiResponse, response);
				return true;
			} else {
				var callBack = request.CallBack;
				switch (callBack.Priority) {
					case Request.ApiResponseCallBack.CallBackPriority.Override:
						callBack.Evoke(response);
						return true;
					case Request.ApiResponseCallBack.CallBackPriority.Before:
						callBack.Evoke(response);
						m_Subscriptions.FireEvent(Subscriptions.EventType.OnApiResponse, response);
						return false;
					case Request.ApiResponseCallBack.CallBackPriority.After:
						m_Subscriptions.FireEvent(Subscriptions.EventType.OnApiResponse, response);
						callBack.Evoke(response);
						return false;
				}
				return false;
			}	
		}

		/// <summary>
		/// Waits one fixed update at a time until Init has built m_API, then sends using the same
		/// schedule as authentication: the first send plus up to five retries, 3 s apart.
		/// </summary>
		private IEnumerator SendRequest(Request request)
		{
			while (m_API == null)
			{
				yield return PrefabManager.Coroutine_WaitForFixedUpdate;
			}

			Debug.LogWarning("api req: " + m_Requests.Count);	
			CommandRequest req = m_API.Send(request.Command, request.Data, request.Login);
			yield return req.WaitUntilDone(this);

			int attemtsSend = 0;

			while (req.Result == null) {
				if (attemtsSend++ < MAX_ATTEMPTS_SEND) {
					m_API.Close();
					req = m_API.Send(request.Command, request.Data, request.Login);
					yield return req.WaitUntilDone(this);

					if (!req.HasFailed && req.Result != null) {
						break;
					}

					// A req_too_often error also waits 3 s before the loop condition is checked
					// again.
					if (req.Result == null || (req.GetError() != null && string.Equals("req_too_often", req.GetError().Message))) {
						yield return new WaitForSeconds (3f);
					}
				} else {
					break;
				}
			}

			if (req.Result == null)
			{
				Debug.LogError("can't connect to api server");
				yield return new WaitForSeconds(5.0f);
				// The response carries only the command name, so Ok is false and Data is null.
				this.EvokeCallBack(request, new ApiResponse(request.Command.ToString()));
			}
			else 
			{
				if (req.HasFailed) 
				{
					Debug.LogError(request.Command.ToString() + " was failed, callBack: " + request.CallBack +  ", " + req.Result.ToString());
					var response = new ApiResponse(request.Command.ToString(), (JSONClass)req.Result);
					// When GetError returns null, no callback or event fires for this failed
					// request, and it stays in m_Requests.
					if (req.GetError() != null) {
						var message = req.GetError().Message;
						switch (message)
						{
							// Transient errors wait 3 s and resend this request, which stays
							// in m_Requests.
							case "req_too_often":
							case "server_not_ready":
							case "db_error":
								{
									yield return new WaitForSeconds(3.0f);
									m_API.Close();
									StartCoroutine(SendRequest(request));
									break;
								}
							// The response is handed on and the request stays in m_Requests, so
							// ResendLast can replay it.
							case "auth_error":
							case "no_token":
								{
									this.EvokeCallBack(request, response);
									yield break;
								}
							case "no_free_instance":
								{
									this.EvokeCallBack(request, response);
									// RemoveAt(0) drops the oldest stored request, which is this
									// one only when it is first in the list.
									this.m_Requests.RemoveAt(0);
									break;
								}
							case "already_have_this_char_type":
							case "gpg_error":
							case "already_bound":
							case "fb_error":
							case "fb_token_error":
							case "no_such_player":
								{
									this.EvokeCallBack(request, response);
									this.m_Requests.RemoveAt(0);
									break;
								}
							// Any other code is handed on and the request stays in m_Requests.
							default:
								{
									this.EvokeCallBack(request, response);
									break;
								}
						}
					}
				} else {
					var response = new ApiResponse(request.Command.ToString(), (JSONClass)req.Result);
					this.EvokeCallBack(request, response);
					// Removes this exact request, unlike the error branches, which remove index 0.
					this.m_Requests.Remove(request);
				}
			}

			yield return null;
		}
	}
}
