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
		Unknown,
		Hugarian = 18
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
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

		public delegate void LowMemoryCallback();

		static string s_PersistentDataPath;

		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		public static event LowMemoryCallback lowMemory;
		public static event Action quitting;

		internal static bool s_QuitRequested;

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			LogCallback threaded = logMessageReceivedThreaded;
			if (threaded != null)
				threaded(condition, stackTrace, type);
			LogCallback main = logMessageReceived;
			if (main != null && Engine.IsMainThread)
				main(condition, stackTrace, type);
		}

		internal static void RaiseQuitting()
		{
			if (quitting != null)
				quitting();
		}

		[Obsolete]
		public static void RegisterLogCallback(LogCallback handler)
		{
			logMessageReceived += handler;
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

		public static string temporaryCachePath
		{
			get
			{
				string path = persistentDataPath + "/cache";
				Directory.CreateDirectory(path);
				return path;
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

		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isConsolePlatform { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get { return true; } }
		public static bool isBatchMode { get { return true; } }
		public static bool runInBackground { get; set; }
		public static string version { get; set; } = "1.0";
		public static string unityVersion { get { return "2018.4.0f1"; } }
		public static string identifier { get; set; } = "com.example.dorsalor";
		public static string productName { get { return "DorsaLor"; } }
		public static string companyName { get { return "DorsaLor"; } }
		public static string cloudProjectId { get { return ""; } }
		public static bool genuine { get { return true; } }
		public static bool genuineCheckAvailable { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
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
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			s_QuitRequested = true;
		}

		public static void Quit(int exitCode)
		{
			Quit();
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return true;
		}

		public static bool HasUserAuthorization(UserAuthorization mode)
		{
			return false;
		}

		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
		{
			return AsyncOperation.Done();
		}
	}

	public enum UserAuthorization
	{
		WebCam = 1,
		Microphone = 2
	}
}
