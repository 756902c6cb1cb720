// Stand-in for UnityEngine.TextMesh and TextAnchor (legacy 3D text), written for this project: only what src calls.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		[EngineData] internal string textValue = "";
		[EngineData] internal Font fontValue;
		[EngineData] internal int fontSizeValue;
		[EngineData] internal Color colorValue = Color.white;
		[EngineData] internal TextAnchor anchorValue;

		/// <summary>
		/// Setting these only stores the value; unlike Unity, no text mesh is built for the
		/// MeshRenderer.
		/// </summary>
		public string text { get { return textValue; } set { textValue = value ?? ""; } }
		public Font font { get { return fontValue; } set { fontValue = value; } }
		public int fontSize { get { return fontSizeValue; } set { fontSizeValue = value; } }
		public Color color { get { return colorValue; } set { colorValue = value; } }
		public TextAnchor anchor { get { return anchorValue; } set { anchorValue = value; } }
	}
}
