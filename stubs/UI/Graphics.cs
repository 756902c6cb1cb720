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
		public RectTransform rectTransform { get { return transform as RectTransform; } }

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

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		[EngineData] internal Sprite spriteValue;
		[EngineData] internal Sprite overrideSpriteValue;
		[EngineData] internal Type typeValue;
		[EngineData] internal float fillAmountValue = 1f;
		[EngineData] internal bool preserveAspectValue;

		public Sprite sprite { get { return spriteValue; } set { spriteValue = value; } }
		public Sprite overrideSprite { get { return overrideSpriteValue != null ? overrideSpriteValue : spriteValue; } set { overrideSpriteValue = value; } }
		public Type type { get { return typeValue; } set { typeValue = value; } }
		public float fillAmount { get { return fillAmountValue; } set { fillAmountValue = Mathf.Clamp01(value); } }
		public bool preserveAspect { get { return preserveAspectValue; } set { preserveAspectValue = value; } }

		/// <summary>Sizes the rect to the sprite's pixels (at 100 pixels per unit of the canvas).</summary>
		public override void SetNativeSize()
		{
			var s = overrideSprite;
			var rt = rectTransform;
			if (s == null || rt == null) return;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = s.rect.size * (100f / (s.pixelsPerUnit > 0f ? s.pixelsPerUnit : 100f));
		}
	}

	public class Text : MaskableGraphic
	{
		[EngineData] internal string textValue = "";
		[EngineData] internal Font fontValue;
		[EngineData] internal int fontSizeValue = 14;

		protected Text() { colorValue = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f); }

		public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
		public Font font { get { return fontValue; } set { fontValue = value; } }
		public int fontSize { get { return fontSizeValue; } set { fontSizeValue = value; } }
	}
}
