/*
 * Asset holding the sprite pools, scale and particle prefab that clouds draw from, with helpers
 * that pick a random sprite.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CloudConfig", menuName = "LevelToLoad/Create Cloud")]
public class CloudConfig : ScriptableObject
{
    public List<Sprite> CloudAnimals = new List<Sprite>();
    public List<Sprite> CloudSprites = new List<Sprite>();
    public AudioClip AudioTab;
    public ParticleSystem CloudParticle;

    public float BaseScale;
    public Sprite RandomSprite()
    {
        // Random.Range with int bounds excludes the maximum, so every index can be picked;
        // CloudSprites must not be empty.
        return CloudSprites[Random.Range(0, CloudSprites.Count)];
    }

    public Sprite RandomAnimal()
    {
        // A null result turns Cloud.Show and Cloud.Reset into no-ops.
        if (CloudAnimals == null || CloudAnimals.Count <= 0)
        {
            return null;
        }
        return CloudAnimals[Random.Range(0, CloudAnimals.Count)];
    }
}
