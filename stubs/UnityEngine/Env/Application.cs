// Stand-in for the Unity engine's Application (the engine can't be had here): the program's environment.
// persistentDataPath is a folder of the program's own (env DORSALOR_DATA_PATH, else <home>/.dorsalor);
// OpenURL is only logged; Quit ends the frame loop.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		PS3 = 9,
		XBOX360 = 10,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20,
		PS4 = 25,
		XboxOne = 27,
		tvOS = 31,
		Switch = 32
	}

	public enum SystemLanguage
	{
		Afrikaans,
		Arabic,
		Basque,
		Belarusian,
		Bulgarian,
		Catalan,
		Chinese,
		Czech,
		Danish,
		Dutch,
		English,
		Estonian,
		Faroese,
		Finnish,
		French,
		German,
		Greek,
		Hebrew,
		Hungarian,
		Icelandic,
		Indonesian,
		Italian,
		Japanese,
		Korean,
		Latvian,
		Lithuanian,
		Norwegian,
		Polish,
		Portuguese,
		Romanian,
		Russian,
		SerboCroatian,
		Slovak,
		Slovenian,
		Spanish,
		Swedish,
		Thai,
		Turkish,
		Ukrainian,
		Vietnamese,
		ChineseSimplified,
		ChineseTraditional,
		Unknown
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public class UnityException : Exception
	{
		public UnityException() : base("A Unity Runtime error occurred!")
		{
		}

		public UnityException(string message) : base(message)
		{
		}

		public UnityException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string s_PersistentDataPath;

		public static event LogCallback logMessageReceived;

		internal static bool s_QuitRequested;

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			LogCallback callback = logMessageReceived;
			if (callback != null && Engine.IsMainThread)
				callback(condition, stackTrace, type);
		}

		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					string path = Environment.GetEnvironmentVariable("DORSALOR_DATA_PATH");
					if (string.IsNullOrEmpty(path))
					{
						string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
						if (string.IsNullOrEmpty(home))
							home = Path.GetTempPath();
						path = Path.Combine(home, ".dorsalor");
					}
					Directory.CreateDirectory(path);
					s_PersistentDataPath = path.Replace('\\', '/');
				}
				return s_PersistentDataPath;
			}
		}

		public static string dataPath
		{
			get { return persistentDataPath + "/data"; }
		}

		public static string streamingAssetsPath
		{
			get { return persistentDataPath + "/StreamingAssets"; }
		}

		/// <summary>
		/// Only WindowsPlayer, OSXPlayer or LinuxPlayer, picked by OS, where Unity reports the
		/// platform actually running, editors included.
		/// </summary>
		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
					return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS())
					return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Settable with a fixed default, where Unity's is read-only and taken from the build.
		/// </summary>
		public static string version { get; set; } = "1.0";
		public static int targetFrameRate { get; set; } = -1;

		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
				// Any language but these twelve gives English, and Chinese is never split into
				// Simplified or Traditional, where Unity reports the system language itself.
				switch (lang)
				{
					case "ru": return SystemLanguage.Russian;
					case "de": return SystemLanguage.German;
					case "fr": return SystemLanguage.French;
					case "es": return SystemLanguage.Spanish;
					case "it": return SystemLanguage.Italian;
					case "pt": return SystemLanguage.Portuguese;
					case "pl": return SystemLanguage.Polish;
					case "uk": return SystemLanguage.Ukrainian;
					case "tr": return SystemLanguage.Turkish;
					case "ja": return SystemLanguage.Japanese;
					case "ko": return SystemLanguage.Korean;
					case "zh": return SystemLanguage.Chinese;
					default: return SystemLanguage.English;
				}
			}
		}

		public static NetworkReachability internetReachability
		{
			// Always a local network, even offline, where Unity reports actual reachability.
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			s_QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}
}
