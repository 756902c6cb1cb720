/*
 * A ScriptableObject asset, created from the asset menu, that holds a level number and a list of
 * named, described sprite atlases, each tagged HD or SD.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

[CreateAssetMenu(fileName = "Create AtlasCollection")]
public class AtlasCollection : ScriptableObject
{
    public int Level;
    public List<AtalasCollectionDictionary> SpriteAltlases = new List<AtalasCollectionDictionary>();


    [System.Serializable]
    public class AtalasCollectionDictionary
    {
        public string Name;
        public string Description;
        public AtlasType type;
        public SpriteAtlas SpriteAtlas;
    }

    public enum AtlasType
    {
        HD,
        SD
    }
}
