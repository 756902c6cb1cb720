using System;
using System.IO;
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
	}
}
