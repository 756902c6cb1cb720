using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	/// <summary>
	/// The start: does the engine's part, as Unity would with the game's scenes: registers the scenes, loads scene 0,
	/// runs frames and reads typed commands from standard input, one per line, until the input ends. The sample scene's name
	/// (Benchmark03) as the argument starts in it instead, as the editor opens one.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			Start(args.Length > 0 ? args[0] : null);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				Console.WriteLine("> " + line.Trim());
				Console.WriteLine(Commands.Execute(line));
			}
		}

		/// <summary>Registers the game's scenes, loads scene 0 (or the named one) and runs its first frames.</summary>
		public static void Start(string scene = null)
		{
			Engine.Reset();
			Scenes.Register();
			if (scene != null) SceneManager.LoadScene(scene); else SceneManager.LoadScene(0);
			Engine.Run(0.5f);
		}
	}
}
