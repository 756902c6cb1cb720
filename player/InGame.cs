using UnityEngine;

namespace Player
{
	/// <summary>The in-game UI with the content bar, and the bar's items (configs, scene prefabs, icons).</summary>
	public static partial class Scenes
	{
		static void RegisterItemAssets() { }

		/// <summary>InGameUI with its ContentBar under the in-game canvas.</summary>
		static InGameUI BuildInGameUI(Transform canvas)
		{
			return New("InGameUI", canvas, typeof(RectTransform), typeof(InGameUI)).GetComponent<InGameUI>();
		}

		/// <summary>The bar items and item objects of a level.</summary>
		static void AddItems(Level level) { }
	}
}
