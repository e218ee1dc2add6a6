using System;

/// <summary>
/// The program's command line.
/// </summary>
public static class GlobalCommandLine
{
	/// <summary>
	/// True when the argument was given, in any letter case, e.g. "--disableaura".
	/// </summary>
	public static bool IsArgumentPresent(string argument)
	{
		string[] arguments = Environment.GetCommandLineArgs();
		// The first entry is the program itself.
		for (int i = 1; i < arguments.Length; i++)
		{
			if (string.Equals(arguments[i], argument, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}
}
