using System;
using UnityEngine;

/// <summary>
/// Levelled log of the SE9 framework. Messages under the current level (LogLevel.Debug by default)
/// are dropped; the rest go to the console or to Unity's log, as the output mode says.
/// </summary>
public static class SE9Logger
{
	public enum OutputMode
	{
		Console,
		UnityLog
	}

	private static LogLevel logLevel = LogLevel.Debug;

	public static OutputMode CurrentOutputMode { get; private set; }

	public static void SetLogLevel(LogLevel level)
	{
		logLevel = level;
	}

	public static void SetOutputMode(OutputMode mode)
	{
		CurrentOutputMode = mode;
	}

	public static void LogDebug(object message, UnityEngine.Object context = null)
	{
		LogWrite(LogLevel.Debug, Convert.ToString(message), context);
	}

	public static void LogWarning(object message, UnityEngine.Object context = null)
	{
		LogWrite(LogLevel.Warning, Convert.ToString(message), context);
	}

	public static void LogError(object message, UnityEngine.Object context = null)
	{
		LogWrite(LogLevel.Error, Convert.ToString(message), context);
	}

	/// <summary>The exception, when there is one, is written after the message.</summary>
	public static void LogError(object message, Exception exception, UnityEngine.Object context = null)
	{
		LogWrite(LogLevel.Error, exception == null ? Convert.ToString(message) : message + "\n" + exception, context);
	}

	/// <summary>The message is only built when its level is written.</summary>
	public static void LogWrite(LogLevel level, Func<string> message)
	{
		if (IsWritten(level))
		{
			LogWrite(level, message(), null);
		}
	}

	public static void LogWrite(LogLevel level, string message, UnityEngine.Object context = null)
	{
		if (!IsWritten(level))
		{
			return;
		}

		if (CurrentOutputMode == OutputMode.UnityLog)
		{
			switch (level)
			{
			case LogLevel.Error:
				Debug.LogError(message);
				break;
			case LogLevel.Warning:
				Debug.LogWarning(message);
				break;
			default:
				Debug.Log(message);
				break;
			}
		}
		else
		{
			System.Console.WriteLine(string.Format("[{0}] {1}", level, message));
		}
	}

	private static bool IsWritten(LogLevel level)
	{
		return level != LogLevel.None && logLevel != LogLevel.None && level >= logLevel;
	}
}
