using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lawn of a garden room. It holds the plant sprite variants; a plant keeps the index of its
/// variant (Plant.spriteIdFromLawn), by which SaveableItemPlant gives a restored plant its sprite.
/// </summary>
public class Lawn : MonoBehaviour
{
    [Tooltip("the sprite variants of the plants on the lawn")]
    public List<Sprite> PlantSprites = new List<Sprite>();
}
