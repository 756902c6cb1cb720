using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	/// <summary>
	/// The start: does the engine's part, as Unity would with the game's scenes: registers the scenes, loads scene 0,
	/// runs frames and reads typed commands from standard input, one per line, until the input ends.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			Start();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				Console.WriteLine("> " + line.Trim());
				Console.WriteLine(Commands.Execute(line));
			}
		}

		/// <summary>Registers the game's scenes, loads scene 0 and runs its first frames.</summary>
		public static void Start()
		{
			Engine.Reset();
			Scenes.Register();
			SceneManager.LoadScene(0);
			Engine.Run(0.5f);
		}
	}
}
