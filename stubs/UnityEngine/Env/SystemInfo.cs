// Stand-in for the Unity engine's SystemInfo (the engine can't be had here): this machine, as far as .NET tells it.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{

	public static class SystemInfo
	{
		// stable for this machine and user, like the engine's
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static string deviceName { get { return Environment.MachineName; } }
	}
}
