// Stand-in for UnityEngine.UI.HorizontalLayoutGroup, written for this project: it lines up the active children of its
// object from the left, each at its own width (times its scale) plus the spacing, centred vertically, every frame.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class HorizontalLayoutGroup : EventSystems.UIBehaviour
	{
		[EngineData] internal float spacingValue;
		[EngineData] internal float paddingLeft;

		public float spacing { get { return spacingValue; } set { spacingValue = value; } }
		public float padding { get { return paddingLeft; } set { paddingLeft = value; } }

		void LateUpdate() { Arrange(); }

		/// <summary>Places the active children side by side from the left edge of this rect.</summary>
		public void Arrange()
		{
			var own = transform as RectTransform;
			float x = own.rect.xMin + paddingLeft;
			for (int i = 0; i < transform.childCount; i++)
			{
				var child = transform.GetChild(i) as RectTransform;
				if (child == null || !child.gameObjectValue.activeSelf) continue;
				float width = child.rect.width * Mathf.Abs(child.localScale.x);
				child.localPosition = new Vector3(x + width * child.pivot.x, own.rect.center.y, child.localPosition.z);
				x += width + spacingValue;
			}
		}
	}
}
