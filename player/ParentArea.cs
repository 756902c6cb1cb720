using UnityEngine;

namespace Player
{
	/// <summary>The parent area with its pages (gate, settings, imprint, shop, issue dialog) under the start canvas.</summary>
	public static partial class Scenes
	{
		static UIParentArea BuildParentArea(Transform canvas)
		{
			return New("ParentArea", canvas, typeof(RectTransform), typeof(UIParentArea)).GetComponent<UIParentArea>();
		}
	}
}
