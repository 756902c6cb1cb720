using UnityEngine;

namespace Player
{
	/// <summary>The house's furniture and room elements, floor by floor.</summary>
	public static partial class Scenes
	{
		static void RegisterFurnitureAssets() { }

		static void Furnish(Level floor) { }
	}
}
