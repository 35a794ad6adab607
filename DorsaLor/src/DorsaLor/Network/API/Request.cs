/*
 * Carries one API command with its JSON data, login and optional callback; APIClientSender stores
 * these requests and resends them. ApiResponseCallBack pairs a handler with a priority that
 * decides whether it replaces the OnApiResponse subscribers or runs before or after them. The
 * one-argument constructor uses Override.
 */
using JetBrains.Annotations;
using SimpleJSONExt;

namespace DorsaLor.Network.API
{
	public class Request
	{
		public Request(API.RequestType command, JSONClass data, string login, ApiResponseCallBack callBack = null)
		{
			Command = command;
			Data = data;
			Login = login;
			CallBack = callBack;
		}

		public API.RequestType Command { get; internal set; }
		public JSONClass Data { get; internal set; }
		public string Login { get; internal set; }
		public ApiResponseCallBack CallBack { get; internal set; }

		public class ApiResponseCallBack
		{
			public ApiResponseCallBack (CallBackPriority priority, [NotNull] ApiEventCallBackHandler callBack)
			{	
				Priority = priority;
				Evoke = callBack;
			}

			public ApiResponseCallBack([NotNull] ApiEventCallBackHandler callBack)
			{
				Priority = CallBackPriority.Override;	
				Evoke = callBack;
			}

			public ApiEventCallBackHandler Evoke { get; internal set; }
			public CallBackPriority Priority { get; internal set; }
			public enum CallBackPriority
			{
				Override,
				Before,
				After
			}
		}
	}
}
