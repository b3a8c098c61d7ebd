// The start: plays the engine's part for the game's scene, a "Main Camera" with Camera and the Game script.
// It steps frames until the game asks to quit (or a frame count passes), printing the screen whenever it changes;
// what the game logs with Debug.Log goes to the console as well.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 300;
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<Game>();
		string screen = null;
		for (int frame = 1; frame <= maxFrames; frame++) {
			Engine.Step();
			if (Engine.ScreenText != screen) {
				screen = Engine.ScreenText;
				Console.WriteLine($"--- screen at frame {frame} ---\n{screen}");
			}
			if (Engine.QuitRequests > 0) {
				Console.WriteLine($"The game asked to quit at frame {frame}.");
				return;
			}
		}
		Console.WriteLine($"{maxFrames} frames passed.");
	}
}
