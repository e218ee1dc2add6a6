using System;
using System.Collections.Generic;

/// <summary>
/// Splits downloaded database text into rows of fields.
/// </summary>
public static class ParseRawDataBase
{
	public enum Format
	{
		/// <summary>
		/// A spreadsheet exported as text: one row per line, fields split by tabs. Blank lines are
		/// skipped and line ends may be "\n" or "\r\n".
		/// </summary>
		MemeStyle,
	}

	public static void ReadData(out string[][] data, string content, Format format)
	{
		var rows = new List<string[]>();
		foreach (string line in content.Split('\n'))
		{
			string row = line.TrimEnd('\r');
			if (row.Trim().Length > 0)
			{
				rows.Add(row.Split('\t'));
			}
		}
		data = rows.ToArray();
	}
}
