using UnityEngine;

namespace Player
{
	/// <summary>The garden and the sky of the outside world.</summary>
	public static partial class Scenes
	{
		static void RegisterGardenAssets() { }

		static void PlantGarden(Level area) { }
	}
}
