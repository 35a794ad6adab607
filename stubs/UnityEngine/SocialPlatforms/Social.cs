// Stand-in for Unity's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms.ILocalUser), as the
// game's Game Center binding (IPG) calls it. There is no platform service here: the local user is never
// signed in, and Authenticate answers false at once.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	internal class LocalUser : ILocalUser
	{
		public bool authenticated
		{
			get { return false; }
		}

		public void Authenticate(Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private static readonly ILocalUser s_LocalUser = new LocalUser();

		public static ILocalUser localUser
		{
			get { return s_LocalUser; }
		}
	}
}
