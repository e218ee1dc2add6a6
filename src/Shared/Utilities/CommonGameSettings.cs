using System;
using UnityEngine;

/// <summary>
/// The settings every game of the library has. A game derives its own settings from
/// CommonGameSettings&lt;T&gt;.
/// </summary>
public class CommonGameSettings : ScriptableObject
{
	/// <summary>
	/// How much stack trace each log type records.
	/// </summary>
	[Serializable]
	public struct Logging
	{
		public StackTraceLogType Log;
		public StackTraceLogType Warning;
		public StackTraceLogType Error;
		public StackTraceLogType Assert;
		public StackTraceLogType Exception;
	}

	[Header("Common")]
	public Logging logging;

	/// <summary>
	/// Whether the menus show the application version.
	/// </summary>
	public bool showVersion;
}

/// <summary>
/// Gives the one settings asset of type T, loaded from Resources under T's name on first use
/// (e.g. ZS_GameSettings from Resources/ZS_GameSettings).
/// </summary>
public class CommonGameSettings<T> : CommonGameSettings where T : CommonGameSettings<T>
{
	private static T sInstance;

	public static T Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = Resources.Load<T>(typeof(T).Name);
				if (sInstance == null)
				{
					DebugWrapper.LogException("There are no game settings at Resources/" + typeof(T).Name, DebugWrapper.ErrorSeverity.Critical);
				}
			}
			return sInstance;
		}
	}
}
