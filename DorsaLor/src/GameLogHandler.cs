using System;
using UnityEngine;

/// <summary>
/// The game's log handler: everything still goes to the engine's log, and exceptions are also
/// reported to Crashlytics with their stack trace.
/// </summary>
public class GameLogHandler : ILogHandler
{
    private readonly ILogHandler m_DefaultLogHandler;

    public GameLogHandler()
    {
        m_DefaultLogHandler = Debug.unityLogger.logHandler;
    }

    public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
    {
        m_DefaultLogHandler.LogFormat(logType, context, format, args);
    }

    public void LogException(Exception exception, UnityEngine.Object context)
    {
        m_DefaultLogHandler.LogException(exception, context);
        Fabric.Crashlytics.Crashlytics.RecordCustomException(exception.GetType().Name, exception.Message, exception.StackTrace);
    }
}
