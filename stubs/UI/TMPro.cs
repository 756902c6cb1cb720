// Stand-in for TextMesh Pro (TMP_Text, TextMeshPro, TextAlignmentOptions), written for this project:
// only what src calls. Nothing is drawn; the text and its settings are kept for the start to read.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight, Justified }

	public abstract class TMP_Text : MaskableGraphic
	{
		[EngineData] internal string textValue = "";
		[EngineData] internal float fontSizeValue = 36f;
		[EngineData] internal TextAlignmentOptions alignmentValue = TextAlignmentOptions.TopLeft;

		public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
		public float fontSize { get { return fontSizeValue; } set { fontSizeValue = value; } }
		public TextAlignmentOptions alignment { get { return alignmentValue; } set { alignmentValue = value; } }
	}

	/// <summary>A TextMesh Pro text in the world, drawn by a MeshRenderer.</summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMeshPro : TMP_Text { }
}
