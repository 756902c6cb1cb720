using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reference sprites , use instead of null / preloading references
/// </summary>
public class SpriteReference : ScriptableObject
{
    /// <summary>
    /// resource file name of the misc sprite references
    /// </summary>
    public const string FILE_NAME_MISC = "SpriteReferenceMisc";

    [Tooltip("add an optional description for this reference list data, f.ex. 'shop sprites'")]
    public string description;
    [Tooltip("here please provide the needed references , use unique keys to find them again later")]
    public List<ReferenceEntry> references = new List<ReferenceEntry>();

    /// <summary>
    /// Entries are found by key only; the description is for the inspector.
    /// </summary>
    [System.Serializable]
    public class ReferenceEntry
    {
        public string key;
        public Sprite sprite;
        public string optionalDescription;
    }

    /// <summary>
    /// Loads SpriteReferenceMisc from a Resources folder; returns null when no such asset exists.
    /// </summary>
    public static SpriteReference GetMiscReferences()
    {
        return Resources.Load<SpriteReference>(FILE_NAME_MISC);
    }

    /// <summary>
    /// tries to find the entry otherwise logs warnings and returns null
    /// </summary>
    /// <param name="key">key must be unique</param>
    public Sprite GetSprite(string key)
    {
        if (references == null || references.Count <= 0)
        {
            Debug.LogWarning("no references prepared, please fix inspector setup for the sprite reference scriptable object");
            return null;
        }

        // Keys are compared exactly and case-sensitively; with duplicate keys the first entry
        // wins.
        var found = references.Where(r => r.key == key).FirstOrDefault();
        if (found == null)
        {
            Debug.LogWarning("no references found for '" + key + "', please fix inspector setup for the sprite reference scriptable object");
            return null;
        }

        // An entry with an empty sprite slot is treated like a missing key: a warning and null.
        if (found.sprite == null)
        {
            Debug.LogWarning("referenced sprite for '" + key + "' is null, please fix inspector setup for the sprite reference scriptable object");
            return null;
        }
        return found.sprite;
    }
}
