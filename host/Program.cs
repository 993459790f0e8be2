// The start command: dotnet run --project host [-- SCENE] [--log]
// Starts at StartScene (or the scene named), then reads one command a line: tap NAME, aim X Y,
// back, wait SECONDS, net on|off, show, quit. It stops at the end of its input or when the game
// quits, and prints any address the game opens.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Contains("--log")) Engine.Log = Console.Error;
		Driver.Start(args.FirstOrDefault(a => !a.StartsWith("--")) ?? "StartScene");
		Report();
		while (!Engine.QuitRequested)
		{
			Console.Write("> ");
			string line = Console.ReadLine();
			if (line == null) break;
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			switch (words[0])
			{
				case "tap" when words.Length == 2:
					if (!Driver.Tap(words[1])) Console.WriteLine("no active object named " + words[1]);
					break;
				case "aim" when words.Length == 3:
					Driver.Aim(Number(words[1]), Number(words[2]));
					break;
				case "back":
					Driver.Back();
					break;
				case "wait" when words.Length == 2:
					Driver.Wait(Number(words[1]));
					break;
				case "net" when words.Length == 2:
					Engine.NetworkReachable = words[1] == "on";
					break;
				case "show":
					Console.WriteLine(Driver.Show());
					break;
				case "quit":
					return;
				default:
					Console.WriteLine("commands: tap NAME, aim X Y, back, wait SECONDS, net on|off, show, quit");
					continue;
			}
			Report();
		}
		if (Engine.QuitRequested) Console.WriteLine("the game quit");
	}

	private static int sUrls;
	private static int sErrors;

	/// <summary>The scene and the top of the input stack, and what the game opened or threw.</summary>
	private static void Report()
	{
		foreach (string url in Engine.OpenedUrls.Skip(sUrls)) Console.WriteLine("opened " + url);
		foreach (Exception error in Engine.Errors.Skip(sErrors)) Console.WriteLine("script error: " + error.Message);
		sUrls = Engine.OpenedUrls.Count;
		sErrors = Engine.Errors.Count;
		Console.WriteLine("[" + Application.loadedLevelName + "] " + Driver.InputStack().LastOrDefault());
	}

	private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
}
