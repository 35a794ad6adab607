// Stand-in for the Unity engine's Debug, Logger and ILogHandler (the engine can't be had here).
// Everything goes to the console (errors to stderr) and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public interface ILogHandler
	{
		void LogFormat(LogType logType, Object context, string format, params object[] args);
		void LogException(Exception exception, Object context);
	}

	public interface ILogger : ILogHandler
	{
		ILogHandler logHandler { get; set; }
		bool logEnabled { get; set; }
		LogType filterLogType { get; set; }
		bool IsLogTypeAllowed(LogType logType);
		void Log(LogType logType, object message);
		void Log(LogType logType, object message, Object context);
		void Log(LogType logType, string tag, object message);
		void Log(LogType logType, string tag, object message, Object context);
		void Log(object message);
		void Log(string tag, object message);
		void Log(string tag, object message, Object context);
		void LogWarning(string tag, object message);
		void LogWarning(string tag, object message, Object context);
		void LogError(string tag, object message);
		void LogError(string tag, object message, Object context);
		void LogFormat(LogType logType, string format, params object[] args);
		void LogException(Exception exception);
	}

	// The console handler the engine starts with.
	class ConsoleLogHandler : ILogHandler
	{
		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			string message = args == null || args.Length == 0 ? format : string.Format(format, args);
			// Plain messages reach logMessageReceived with an empty stack trace, whereas Unity by
			// default hands listeners the calling frames.
			Write(logType, message, "");
		}

		public void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, GameFrames(exception.StackTrace));
		}

		// the frames of the game's and the engine's code, without the reflection the engine calls scripts through
		static string GameFrames(string stackTrace)
		{
			if (string.IsNullOrEmpty(stackTrace))
				return "";
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (string line in stackTrace.Split('\n'))
			{
				string frame = line.TrimEnd('\r');
				if (frame.TrimStart().StartsWith("at System.Reflection.") || frame.TrimStart().StartsWith("at System.RuntimeMethodHandle."))
					continue;
				if (sb.Length > 0)
					sb.Append('\n');
				sb.Append(frame);
			}
			return sb.ToString();
		}

		internal static void Write(LogType logType, string message, string stackTrace)
		{
			string line = "[" + Time.frameCount + "] " + (logType == LogType.Log ? "" : logType + ": ") + message;
			if (logType == LogType.Log)
				Console.Out.WriteLine(line);
			else
			{
				Console.Error.WriteLine(line);
				if (logType == LogType.Exception && stackTrace.Length > 0)
					Console.Error.WriteLine(stackTrace);
			}
			Application.RaiseLogMessage(message, stackTrace, logType);
		}
	}

	public class Logger : ILogger
	{
		public Logger(ILogHandler logHandler)
		{
			this.logHandler = logHandler;
			logEnabled = true;
			filterLogType = LogType.Log;
		}

		public ILogHandler logHandler { get; set; }
		public bool logEnabled { get; set; }
		public LogType filterLogType { get; set; }

		public bool IsLogTypeAllowed(LogType logType)
		{
			if (!logEnabled)
				return false;
			if (logType == LogType.Exception)
				return true;
			if (filterLogType != LogType.Exception)
				return logType <= filterLogType;
			return false;
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		static string Tagged(string tag, object message)
		{
			return tag + ": " + Text(message);
		}

		public void Log(LogType logType, object message)
		{
			if (IsLogTypeAllowed(logType))
				logHandler.LogFormat(logType, null, "{0}", Text(message));
		}

		public void Log(LogType logType, object message, Object context)
		{
			if (IsLogTypeAllowed(logType))
				logHandler.LogFormat(logType, context, "{0}", Text(message));
		}

		public void Log(LogType logType, string tag, object message)
		{
			Log(logType, Tagged(tag, message));
		}

		public void Log(LogType logType, string tag, object message, Object context)
		{
			Log(logType, (object)Tagged(tag, message), context);
		}

		public void Log(object message)
		{
			Log(LogType.Log, message);
		}

		public void Log(string tag, object message)
		{
			Log(LogType.Log, Tagged(tag, message));
		}

		public void Log(string tag, object message, Object context)
		{
			Log(LogType.Log, (object)Tagged(tag, message), context);
		}

		public void LogWarning(string tag, object message)
		{
			Log(LogType.Warning, Tagged(tag, message));
		}

		public void LogWarning(string tag, object message, Object context)
		{
			Log(LogType.Warning, (object)Tagged(tag, message), context);
		}

		public void LogError(string tag, object message)
		{
			Log(LogType.Error, Tagged(tag, message));
		}

		public void LogError(string tag, object message, Object context)
		{
			Log(LogType.Error, (object)Tagged(tag, message), context);
		}

		public void LogFormat(LogType logType, string format, params object[] args)
		{
			if (IsLogTypeAllowed(logType))
				logHandler.LogFormat(logType, null, format, args);
		}

		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			if (IsLogTypeAllowed(logType))
				logHandler.LogFormat(logType, context, format, args);
		}

		public void LogException(Exception exception)
		{
			if (logEnabled)
				logHandler.LogException(exception, null);
		}

		public void LogException(Exception exception, Object context)
		{
			if (logEnabled)
				logHandler.LogException(exception, context);
		}
	}

	public static class Debug
	{
		static readonly ILogger s_Logger = new Logger(new ConsoleLogHandler());

		public static ILogger unityLogger
		{
			get { return s_Logger; }
		}

		public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
		public static void Log(object message, Object context) { s_Logger.Log(LogType.Log, message, context); }
		public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { s_Logger.Log(LogType.Warning, message, context); }
		public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
		public static void LogError(object message, Object context) { s_Logger.Log(LogType.Error, message, context); }
		public static void LogException(Exception exception) { s_Logger.LogException(exception); }
		/// <summary>
		/// Goes straight to the handler, so it logs even with logEnabled off, unlike Unity, which
		/// routes it through unityLogger and its logEnabled check.
		/// </summary>
		public static void LogException(Exception exception, Object context) { s_Logger.logHandler.LogException(exception, context); }
		public static void LogFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Log, format, args); }
		/// <summary>
		/// The context is dropped before it reaches the handler, unlike Unity, which passes it on;
		/// the same holds for the warning and error forms below.
		/// </summary>
		public static void LogFormat(Object context, string format, params object[] args) { s_Logger.LogFormat(LogType.Log, format, args); }
		public static void LogWarningFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Warning, format, args); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { s_Logger.LogFormat(LogType.Warning, format, args); }
		public static void LogErrorFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Error, format, args); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { s_Logger.LogFormat(LogType.Error, format, args); }

		// lines are drawn in the scene view only: nothing to show here
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true)
		{
		}
	}
}
