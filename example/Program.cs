// The game's start: loads the scene, runs the frames at 60 a second and reads typed commands, one a line.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	const string Help = "commands: wait SECONDS | press X Y | move X Y | lift | click NAME | back | show | quit";

	public static void Main(string[] args)
	{
		// A --data or --platform flag counts only when a value follows it. "--data DIR" makes
		// PlayerPrefs read and write under DIR.
		int data = Array.IndexOf(args, "--data");
		if (data >= 0 && data + 1 < args.Length) Application.persistentDataPath = args[data + 1];
		int platform = Array.IndexOf(args, "--platform");
		// An unknown platform name makes Enum.Parse throw, so the program stops before the scene
		// is built.
		if (platform >= 0 && platform + 1 < args.Length) Application.platform = Enum.Parse<RuntimePlatform>(args[platform + 1]);
		Scene.Build();
		Host.Step(1f / 60);
		Console.WriteLine(Help);
		string line;
		// Ends when Application.Quit has set isQuitting, or when standard input closes and
		// ReadLine returns null.
		while (!Application.isQuitting && (line = Console.ReadLine()) != null)
		{
			// Runs of spaces collapse, so "press  3   4" gives three words. A blank line is
			// skipped without an echo.
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			switch (w[0])
			{
				case "wait": Host.Wait(Number(w, 1)); break;
				case "press": Scene.Press(Number(w, 1), Number(w, 2)); break;
				case "move": Scene.Glide(Number(w, 1), Number(w, 2)); break;
				// lift, back and a successful click each advance one 1/60 s frame after acting.
				case "lift": EasyTouch.Lift(0); Host.Step(1f / 60); break;
				case "back": Host.PressKey(KeyCode.Escape); Host.Step(1f / 60); break;
				case "show": Console.WriteLine(Scene.Screen()); break;
				case "click":
					// A missing name, or one that Host.Click refuses, prints "cannot click" and
					// advances no frame.
					if (w.Length < 2 || !Host.Click(Scene.Find<UnityEngine.UI.Selectable>(w[1]))) Console.WriteLine("cannot click " + (w.Length < 2 ? "" : w[1]));
					else Host.Step(1f / 60);
					break;
				case "quit": return;
				default: Console.WriteLine(Help); break;
			}
		}
	}

	/// <summary>
	/// A missing or unparsable argument counts as 0, so "wait" alone waits 0 s. The invariant
	/// culture makes "0.5" parse the same in every locale.
	/// </summary>
	static float Number(string[] w, int i)
	{
		float f;
		return i < w.Length && float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0;
	}
}
