using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keyed prefab list stored as an asset; the misc list is loaded from a Resources folder under
/// FILE_NAME_MISC.
/// </summary>
public class PrefabReference : ScriptableObject
{
    /// <summary>
    /// resource file name of the misc prefab references
    /// </summary>
    public const string FILE_NAME_MISC = "PrefabReferenceMisc";
    /// <summary>
    /// key for default particle 'fireworks' effect
    /// </summary>
    public const string KEY_DEFAULT_CONFIRMATION_PARTICLES = "ParticleStars";

    [Tooltip("add an optional description for this reference list data, f.ex. 'animal sounds'")]
    public string description;
    [Tooltip("here please provide the needed references , use unique keys to find them again later")]
    public List<ReferenceEntry> references = new List<ReferenceEntry>();

    [System.Serializable]
    public class ReferenceEntry
    {
        public string key;
        public GameObject prefab;
        public string optionalDescription;
    }

    public static PrefabReference GetMiscReferences()
    {
        // Returns null when no such asset exists in Resources.
        return Resources.Load<PrefabReference>(FILE_NAME_MISC);
    }

    /// <summary>
    /// tries to find the entry otherwise logs warnings and returns null
    /// </summary>
    /// <param name="key">key must be unique</param>
    public GameObject GetPrefab(string key)
    {
        if (references == null || references.Count <= 0)
        {
            Debug.LogWarning("no references prepared, please fix inspector setup for the prefab reference scriptable object");
            return null;
        }

        // Keys are compared exactly; with duplicate keys the first entry wins.
        var found = references.Where(r => r.key == key).FirstOrDefault();
        if (found == null)
        {
            Debug.LogWarning("no references found for '" + key + "', please fix inspector setup for the prefab reference scriptable object");
            return null;
        }

        if (found.prefab == null)
        {
            Debug.LogWarning("referenced prefab for '" + key + "' is null, please fix inspector setup for the prefab reference scriptable object");
            return null;
        }
        return found.prefab;
    }


    /// <summary>
    /// returns the default confirmation particles prefab from the misc references
    /// </summary>
    public static GameObject GetDefaultConformationParticles()
    {
        // Needs an entry under KEY_DEFAULT_CONFIRMATION_PARTICLES in the misc list, otherwise this
        // logs a warning and returns null.
        return GetMiscReferences().GetPrefab(KEY_DEFAULT_CONFIRMATION_PARTICLES);
    }
}
