using System;
using System.IO;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Each test starts from a fresh engine and a fresh data folder, as a new start of the game would.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string DataDir;

		protected GameTest()
		{
			DataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataDir);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
			Engine.Reset();
		}

		public void Dispose()
		{
			Engine.Reset();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}

		protected static readonly string[] English = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };

		/// <summary>Starts the game as the player does and plays into the garden.</summary>
		protected static void Play()
		{
			Program.Start();
			Commands.Execute("tap ButtonPlay");
			Engine.Run(3f);
		}

		protected static void ToHouse()
		{
			Commands.Execute("tap HouseDoor");
			Engine.Run(3f);
		}

		/// <summary>Starts the game, goes into the house and up that many floors (0 kitchen, 1 living room, 2 bathroom, 3 bedroom).</summary>
		protected static Level Floor(int up)
		{
			Play();
			ToHouse();
			for (int i = 0; i < up; i++)
			{
				Commands.Execute("tap " + House.Instance.ActiveLevel.name + "/ButtonUp");
				Engine.Run(2);
			}
			return House.Instance.ActiveLevel;
		}

		protected static GameObject Find(string path) { return Commands.Find(path); }
		protected static Character Freddy { get { return GameManager.Instance.ActiveCharacter; } }
		protected static void Tap(string name) { Assert.StartsWith("tapped", Commands.Execute("tap " + name)); }

		/// <summary>Runs the action and returns what it printed (warnings included).</summary>
		protected static string Logged(Action action)
		{
			var old = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try { action(); } finally { Console.SetOut(old); }
			return log.ToString();
		}

		/// <summary>As a parent: reads the number words that `show` prints and taps their digits (or, wrongly, other digits).</summary>
		protected static void AnswerGate(bool right = true, string[] words = null)
		{
			var shown = Regex.Match(Commands.Execute("show Text_Numbers"), "text=\"([^\"]*)\"").Groups[1].Value;
			foreach (var word in shown.Split(", "))
			{
				int digit = Array.IndexOf(words ?? English, word);
				Assert.InRange(digit, 1, 9);
				Tap("Key_" + (right ? digit : digit % 9 + 1));
			}
		}

		protected static void OpenThroughGate(string startButton, string[] words = null)
		{
			Tap(startButton);
			Engine.Run(0.5f);
			AnswerGate(true, words);
			Engine.Run(1f);
		}
	}
}
