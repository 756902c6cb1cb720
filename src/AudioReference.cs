/*
 * Looks sounds up by string key in ScriptableObject assets loaded from Resources. There is one
 * misc asset, plus one asset per character whose file name is the base name followed by the
 * character value. GetAudioClip logs a warning and returns null when the list is empty, the key is
 * unknown or the entry has no clip.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// a central file to retrieve audio clips
/// </summary>
public class AudioReference : ScriptableObject
{
    public const string FILE_NAME_MISC = "AudioReferenceMisc";
    public const string FILE_NAME_CHARACTER_BASE = "AudioReferenceCharacter_";

	public const string KEY_DEFAULT_ICON_BTN = "icon_tab";

    [Tooltip("add an optional description for this reference list data, f.ex. 'animal sounds'")]
    public string description;

    [Tooltip("here please provide the needed references , use unique keys to find them again later")]
    public List<ReferenceEntry> references = new List<ReferenceEntry>();

    public static AudioReference GetMiscReferences()
    {
        return Resources.Load<AudioReference>(FILE_NAME_MISC);
    }

    public static AudioReference GetCharacterReferences(Character.CharacterNames character)
    {
        // The character value is appended to the base name through its string form.
        return Resources.Load<AudioReference>(FILE_NAME_CHARACTER_BASE + character);
    }

    public AudioClip GetAudioClip(string key)
    {
        if (references == null || references.Count <= 0)
        {
            Debug.LogWarning("no references prepared, please fix inspector setup for the audio reference scriptable object");
            return null;
        }

        // If keys are duplicated, the first entry in list order wins.
        var entry = references.Where(r => r.key == key).FirstOrDefault();

        if (entry == null)
        {
            Debug.LogWarning("no references found for '" + key + "', please fix inspector setup for the audio reference scriptable object");
            return null;
        }

        if (entry.clip == null)
        {
            Debug.LogWarning("referenced audio clip for '" + key + "' is null, please fix inspector setup for the audio reference scriptable object");
            return null;
        }

        return entry.clip;
    }

    /// <summary>
    /// Returns the clip set on the manager in the inspector, not an entry from any reference asset.
    /// </summary>
    public static AudioClip GetDefaultIconBtnSound()
    {
		return AudioEffectManager.Instance.DefaultIconBtnTab;
    }

    [System.Serializable]
    public class ReferenceEntry
    {
        public string key;
        public AudioClip clip;
        public string optionalDescription;
    }
}
