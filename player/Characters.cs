using UnityEngine;

namespace Player
{
	/// <summary>The characters: the pool with Freddy, Citty, Bonni and Doody and their models, and the objects the character jobs need.</summary>
	public static partial class Scenes
	{
		static void RegisterCharacterAssets() { }

		/// <summary>The CharacterPool object of scene 0 (GameManager.CharacterPool).</summary>
		static GameObject BuildCharacterPool(Transform parent) { return null; }

		/// <summary>Objects of the character jobs in a level (its path, items used on the character, ...).</summary>
		static void AddCharacterProps(Level level) { }
	}
}
