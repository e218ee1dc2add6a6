using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Base of the frame-time test fixtures. Each Marker's frames become one result line; when the
/// fixture is done the results are written to Performance/&lt;fixture&gt;.csv in the data folder.
/// </summary>
public class PerformanceTester
{
	private readonly StringBuilder results = new StringBuilder("name,frames,average ms,min ms,max ms\n");

	/// <summary>
	/// Adds one line for the frame times of a marker, in milliseconds.
	/// </summary>
	public void AddResult(string name, List<double> frameTimes)
	{
		double total = 0.0;
		double min = double.MaxValue;
		double max = 0.0;
		foreach (double time in frameTimes)
		{
			total += time;
			min = Math.Min(min, time);
			max = Math.Max(max, time);
		}
		int count = frameTimes.Count;
		string line = count == 0
			? $"\"{name}\",0,,,"
			: FormattableString.Invariant($"\"{name}\",{count},{total / count:F3},{min:F3},{max:F3}");
		results.AppendLine(line);
		UnityEngine.Debug.Log("Performance: " + line);
	}

	[OneTimeTearDown]
	public void WriteResults()
	{
		string folder = Path.Combine(Application.persistentDataPath, "Performance");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, GetType().Name + ".csv"), results.ToString());
	}
}

/// <summary>
/// Measures the real time between calls to Frame while it is open, and gives the times to its
/// tester as one named result when disposed.
/// </summary>
public class Marker : IDisposable
{
	private readonly PerformanceTester tester;

	private readonly string name;

	private readonly List<double> frameTimes = new List<double>();

	private readonly Stopwatch stopwatch = Stopwatch.StartNew();

	public Marker(PerformanceTester tester, string name)
	{
		this.tester = tester;
		this.name = name;
	}

	/// <summary>
	/// Records the time since the marker opened or since the last call.
	/// </summary>
	public void Frame()
	{
		frameTimes.Add(stopwatch.Elapsed.TotalMilliseconds);
		stopwatch.Restart();
	}

	public void Dispose()
	{
		tester.AddResult(name, frameTimes);
	}
}
