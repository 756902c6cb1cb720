// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image and Text, written for this project: only what src calls.
// Nothing is drawn; the components keep what the scripts set (sprite, color, text, material) for the start to read.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[EngineData] internal Color colorValue = Color.white;
		[EngineData] internal bool raycastTargetValue = true;
		[EngineData] internal Material materialValue;
		static Material defaultMaterialValue;

		static Graphic() { Engine.OnReset += () => defaultMaterialValue = null; }

		/// <summary>The material shared by every Graphic that has none of its own.</summary>
		public static Material defaultGraphicMaterial
		{
			get { return defaultMaterialValue ?? (defaultMaterialValue = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
		}
		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
		public virtual Material material { get { return materialValue != null ? materialValue : defaultMaterial; } set { materialValue = value; } }
		public virtual Color color { get { return colorValue; } set { colorValue = value; } }
		public virtual bool raycastTarget { get { return raycastTargetValue; } set { raycastTargetValue = value; } }

		/// <summary>The nearest active and enabled Canvas on the object or above it.</summary>
		public Canvas canvas
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
				{
					var c = t.GetComponent<Canvas>();
					if (c != null && c.isActiveAndEnabled) return c;
				}
				return null;
			}
		}
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[EngineData] internal Sprite spriteValue;
		[EngineData] internal bool preserveAspectValue;

		public Sprite sprite { get { return spriteValue; } set { spriteValue = value; } }
		public bool preserveAspect { get { return preserveAspectValue; } set { preserveAspectValue = value; } }
	}

	public class Text : MaskableGraphic
	{
		[EngineData] internal string textValue = "";

		protected Text() { colorValue = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f); }

		public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
	}
}
