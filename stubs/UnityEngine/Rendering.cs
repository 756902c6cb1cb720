// Stand-in for UnityEngine's art and drawing types (Sprite, Texture, Material, Renderer, SpriteRenderer, Camera, ...),
// written for this project: blank placeholders that keep what the scripts set, and an orthographic camera that maps
// screen points to world points.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		[EngineData] public int widthValue = 64, heightValue = 64;
		public int width { get { return widthValue; } set { widthValue = value; } }
		public int height { get { return heightValue; } set { heightValue = value; } }
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { widthValue = width; heightValue = height; }
	}
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { widthValue = width; heightValue = height; }
		public int antiAliasing { get; set; } = 1;
	}

	/// <summary>A blank placeholder for a piece of art, known by its name.</summary>
	public class Sprite : Object
	{
		[EngineData] public Rect rectValue = new Rect(0, 0, 100, 100);
		[EngineData] public float pixelsPerUnitValue = 100f;
		/// <summary>
		/// The bounds are always centred on the origin, while Unity's sprite bounds move with the
		/// sprite's pivot.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rectValue.width / pixelsPerUnitValue, rectValue.height / pixelsPerUnitValue, 0.2f)); } }
		/// <summary>A blank sprite of 1 x 1 world units with that name.</summary>
		public static Sprite Placeholder(string name) { return new Sprite { name = name }; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// This always returns a new shader of that name, while Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		[EngineData] public Shader shaderValue;
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Material(Shader shader) { shaderValue = shader; name = shader?.name; }
		public Material(Material source) { shaderValue = source.shaderValue; name = source.name; foreach (var kv in source.properties) properties[kv.Key] = kv.Value; }
		public void SetTexture(string name, Texture value) { properties[name] = value; }
		public Texture GetTexture(string name) { return properties.TryGetValue(name, out var v) ? v as Texture : null; }
		public void SetColor(string name, Color value) { properties[name] = value; }
		public Color GetColor(string name) { return properties.TryGetValue(name, out var v) && v is Color c ? c : Color.white; }
		public void SetFloat(string name, float value) { properties[name] = value; }
		public float GetFloat(string name) { return properties.TryGetValue(name, out var v) && v is float f ? f : 0f; }
	}

	public class Renderer : Component
	{
		[EngineData] public bool enabledValue = true;
		[EngineData] public Material sharedMaterialValue;
		[EngineData] public string sortingLayerNameValue = "Default";
		[EngineData] public int sortingOrderValue;
		Material instanceMaterial;
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public Material sharedMaterial { get { return sharedMaterialValue; } set { sharedMaterialValue = value; instanceMaterial = null; } }
		public Material material
		{
			get
			{
				// The copy keeps the source's name, while Unity appends " (Instance)" to the
				// instance material's name.
				if (instanceMaterial == null) instanceMaterial = sharedMaterialValue != null ? new Material(sharedMaterialValue) : new Material((Shader)null);
				return instanceMaterial;
			}
			set { instanceMaterial = value; sharedMaterialValue = value; }
		}
		public string sortingLayerName { get { return sortingLayerNameValue; } set { sortingLayerNameValue = SortingLayer.IDToName(SortingLayer.NameToID(value)); } }
		public int sortingOrder { get { return sortingOrderValue; } set { sortingOrderValue = value; } }
		/// <summary>
		/// This is a unit box at the position, scaled by lossyScale, with rotation ignored; Unity
		/// computes renderer bounds from the rendered geometry.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(Vector3.one, transform.lossyScale)); } }
	}

	public struct SortingLayer
	{
		// The project's sorting layers, from the back to the front (its tag manager settings); an unknown name is Default.
		static readonly List<string> names = new List<string> { "Background", "Default", "Placeable", "Foreground" };
		public static int NameToID(string name) { int i = names.IndexOf(name); return i < 0 ? 1 : i; }
		public static string IDToName(int id) { return id >= 0 && id < names.Count ? names[id] : "Default"; }
		public static int GetLayerValueFromName(string name) { return NameToID(name) - 1; }
	}

	public class SpriteRenderer : Renderer
	{
		[EngineData] public Sprite spriteValue;
		[EngineData] public Color colorValue = Color.white;
		[EngineData] public bool flipXValue;
		public Sprite sprite { get { return spriteValue; } set { spriteValue = value; } }
		public Color color { get { return colorValue; } set { colorValue = value; } }
		public bool flipX { get { return flipXValue; } set { flipXValue = value; } }
		public override Bounds bounds
		{
			get
			{
				var size = spriteValue != null ? spriteValue.bounds.size : Vector3.one;
				return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

	public class Camera : Behaviour
	{
		[EngineData] public float orthographicSizeValue = 5f;
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
				{
					// When no enabled camera is tagged MainCamera, this falls back to the first
					// enabled camera found, while Unity returns null.
					if (!c.enabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}
		public float orthographicSize { get { return orthographicSizeValue; } set { orthographicSizeValue = value; } }
		float aspectValue = -1f;
		public float aspect { get { return aspectValue > 0 ? aspectValue : (float)Screen.width / Screen.height; } set { aspectValue = value; } }
		public DepthTextureMode depthTextureMode { get; set; }
		public bool forceIntoRenderTexture { get; set; }
		public RenderTexture targetTexture { get; set; }

		/// <summary>
		/// Both conversions treat the camera as orthographic and unrotated and use the Screen size,
		/// which Unity does not assume.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unitsPerPixel = 2f * orthographicSizeValue / Screen.height;
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float pixelsPerUnit = Screen.height / (2f * orthographicSizeValue);
			var c = transform.position;
			return new Vector3((p.x - c.x) * pixelsPerUnit + Screen.width / 2f, (p.y - c.y) * pixelsPerUnit + Screen.height / 2f, p.z - c.z);
		}
	}

	public class Font : Object
	{
		[EngineData] public Material materialValue;
		public Material material { get { return materialValue; } set { materialValue = value; } }
	}
	public class AvatarMask : Object { }

	public static class Gizmos
	{
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}

namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object { }
}
