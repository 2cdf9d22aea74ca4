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
			string[] w = line.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
			if (w[0] == "quit") {
				break;
			}
			if (!Run(w)) {
				Console.WriteLine("? " + line + "  (commands: frames N, tap X Y, press NAME, drag NAME DX, key NAME, seed N, screen, quit)");
			}
		}
		Host.Quit();
		return 0;
	}

	static bool Run(string[] w)
	{
		float x, y;
		int n;
		if (w[0] == "screen" && w.Length == 1) {
			Console.WriteLine(Host.DescribeScreen());
		}
		else if (w[0] == "frames" && w.Length == 2 && int.TryParse(w[1], out n)) {
			Host.Frames(n);
		}
		else if (w[0] == "seed" && w.Length == 2 && int.TryParse(w[1], out n)) {
			Host.Seed(n);
		}
		else if (w[0] == "tap" && w.Length == 3 && Number(w[1], out x) && Number(w[2], out y)) {
			Host.Tap(x, y);
		}
		else if (w[0] == "press" && w.Length == 2) {
			if (!Host.Press(w[1])) Console.WriteLine("no active button: " + w[1]);
		}
		else if (w[0] == "drag" && w.Length == 3 && Number(w[2], out x)) {
			if (!Host.Drag(w[1], x)) Console.WriteLine("no active scroll view: " + w[1]);
		}
		else if (w[0] == "key" && w.Length == 2) {
			if (!Host.Key(w[1])) Console.WriteLine("no such key: " + w[1]);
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
