// Stand-in for the Unity player: loads scene "Main" and plays it from commands read one a line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length > 0 && !File.Exists(args[0])) {
			Console.WriteLine("no such command file: " + args[0]);
			return 1;
		}
		MainScene.Register();
		Host.onLog = Console.WriteLine;
		Host.Start("Main");
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				continue;
			}
			string[] words = line.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
			if (words[0] == "quit") {
				break;
			}
			if (!Run(words)) {
				Console.WriteLine("? " + line + "  (commands: frames N, tap X Y, press NAME, drag NAME DX, key NAME, seed N, screen, quit)");
			}
		}
		Host.Quit();
		return 0;
	}

	static bool Run(string[] words)
	{
		float x, y;
		int n;
		if (words[0] == "screen" && words.Length == 1) {
			Console.WriteLine(Host.DescribeScreen());
		}
		else if (words[0] == "frames" && words.Length == 2 && int.TryParse(words[1], out n)) {
			Host.Frames(n);
		}
		else if (words[0] == "seed" && words.Length == 2 && int.TryParse(words[1], out n)) {
			Host.Seed(n);
		}
		else if (words[0] == "tap" && words.Length == 3 && Number(words[1], out x) && Number(words[2], out y)) {
			Host.Tap(x, y);
		}
		else if (words[0] == "press" && words.Length == 2) {
			if (!Host.Press(words[1])) Console.WriteLine("no active button: " + words[1]);
		}
		else if (words[0] == "drag" && words.Length == 3 && Number(words[2], out x)) {
			if (!Host.Drag(words[1], x)) Console.WriteLine("no active scroll view: " + words[1]);
		}
		else if (words[0] == "key" && words.Length == 2) {
			if (!Host.Key(words[1])) Console.WriteLine("no such key: " + words[1]);
		}
		else {
			return false;
		}
		return true;
	}

	static bool Number(string s, out float value)
	{
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}
}
