/*
 * ScriptableObject asset holding the drag and drop sound entries, creatable from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AuudioFiles")]
public class AudioFiles: ScriptableObject
{
	public AudioFile drag_asset;
	public AudioFile drop_asset;
}
