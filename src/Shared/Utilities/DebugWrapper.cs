using System;

/// <summary>
/// The game's own error reports, each with how serious it is. They go out as exceptions, so the
/// log handlers that queue engine errors for reporting do not queue them a second time.
/// </summary>
public static class DebugWrapper
{
	/// <summary>
	/// How serious a reported problem is; only Ignore changes how it is logged.
	/// </summary>
	public enum ErrorSeverity
	{
		Ignore,
		Info,
		Lowest,
		Low,
		kLow,
		Minor,
		minor,
		Normal,
		Medium,
		MEDIUM,
		Moderate,
		Warning,
		WARN,
		EdgeCase,
		Recoverable,
		RecoverableError,
		NonFatal,
		Client,
		Developer,
		AssetValidation,
		Projects,
		DISPLAY_HOURGLASS,
		High,
		HIGH,
		Error,
		Critical,
		kCritical,
		Crash,
		crash,
		FatalError,
		Forced,
	}

	public static void LogError(object message, UnityEngine.Object context = null)
	{
		UnityEngine.Debug.LogError(message, context);
	}

	public static void LogException(string message, ErrorSeverity severity = ErrorSeverity.Medium)
	{
		LogException(message, null, severity);
	}

	/// <summary>
	/// Ignore is only noted in the log; every other severity is logged as an exception that names
	/// the severity.
	/// </summary>
	public static void LogException(string message, UnityEngine.Object context, ErrorSeverity severity = ErrorSeverity.Medium)
	{
		string text = "[" + severity + "] " + message;
		if (severity == ErrorSeverity.Ignore)
		{
			UnityEngine.Debug.Log(text, context);
		}
		else
		{
			UnityEngine.Debug.LogException(new Exception(text), context);
		}
	}

	public static void LogException(Exception exception, ErrorSeverity severity = ErrorSeverity.Medium)
	{
		LogException(exception.ToString(), null, severity);
	}
}
