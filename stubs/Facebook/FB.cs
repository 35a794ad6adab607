// Stands in for the Facebook SDK for Unity (Facebook.Unity.FB and its results), as the game's
// Facebook wrapper (IxvotraFB) calls it. There is no Facebook here: Init succeeds, but a login is
// answered cancelled, nobody is ever logged in, and Graph API calls and app requests are answered
// with an error.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public class AccessToken
	{
		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		public static AccessToken CurrentAccessToken
		{
			get { return null; }
		}
	}

	internal class Result : ILoginResult, IGraphResult, IAppRequestResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public AccessToken AccessToken { get; set; }
	}

	public static class FB
	{
		private const string c_NotLoggedIn = "not logged in";

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return false; }
		}

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (callback != null)
				callback(new Result { Cancelled = true, ResultDictionary = new Dictionary<string, object>() });
		}

		public static void LogOut()
		{
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			if (callback != null)
				callback(new Result { Error = c_NotLoggedIn, ResultDictionary = new Dictionary<string, object>() });
		}

		public static void AppRequest(string message, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			if (callback != null)
				callback(new Result { Error = c_NotLoggedIn, ResultDictionary = new Dictionary<string, object>() });
		}
	}
}
