using UnityEngine;
using System.Diagnostics;

/// <summary>
/// Keeps one shared stopwatch: a new Start replaces the running one, and Stop needs an earlier
/// Start.
/// </summary>
public static class TimeMeasuring
{
	private static Stopwatch Watch;

	/// <summary>
	/// Starts a new stopwatch.
	/// </summary>
	public static void Start ()
	{
		Watch = new Stopwatch();
		Watch.Start();
	}

	/// <summary>
	/// Stops the stopwatch and prints the message, followed by a colon, a space and the elapsed milliseconds.
	/// </summary>
	/// <param name="printMsg">Print message.</param>
	public static void Stop (string printMsg)
	{
		Watch.Stop();
		MonoBehaviour.print(printMsg + ": " + Watch.ElapsedMilliseconds);
	}
}
