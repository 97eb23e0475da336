using System;
using UnityEngine;

/// <summary>
/// The start: plays Unity's part. It runs frames of the engine stand-in and takes commands from
/// standard input, one a line: wait SECONDS, quit.
/// </summary>
public static class Program
{
	const float FrameStep = 1f / 30f;

	public static void Main(string[] args)
	{
		EngineHost.Log += Console.WriteLine;
		EngineHost.Frame(FrameStep);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			switch (words[0])
			{
				case "wait":
					EngineHost.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture), FrameStep);
					break;
				case "quit":
					EngineHost.Quit();
					return;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
			EngineHost.Frame(FrameStep);
		}
	}
}
