/*
 * Shows one sprite from an inspector array on a SpriteRenderer, chosen at random on Start or by
 * index through SetSprite. The chosen index is kept for GetCurrentSpriteId. Any failed check logs
 * a warning and leaves both the sprite and the stored index unchanged.
 */
using System;
using UnityEngine;

public class RndSprite : MonoBehaviour
{
    [Tooltip("left null to auto detect renderer on current object")][SerializeField]
    SpriteRenderer spriteRenderer;
    [Tooltip("provide sprites to be choosed from")][SerializeField]
    Sprite[] sprites;

    int currentSpriteId;
    
    void Start()
    {
        // An id of -1 asks SetSprite for a random pick.
        SetSprite(-1);
    }

    /// <summary>
    /// Returns 0 until a SetSprite call succeeds.
    /// </summary>
    public int GetCurrentSpriteId()
    {
        return currentSpriteId;
    }

    public void SetSprite(int id)
    {
        if (sprites == null || sprites.Length <= 0)
        {
            Debug.LogWarning("RandomSprite, SetSprite " + "<color=red>" + "failed" + "</color>" + ", sprite array is null, please edit inspector setup. Gameobject: " + gameObject.name);
            return;
        }

        if (id == -1)
        {
            // The upper bound is exclusive, so three sprites give an index from 0 to 2.
            id = UnityEngine.Random.Range(0, sprites.Length);
        }

        if (id < 0 || id >= sprites.Length)
        {
            Debug.LogWarning("RandomSprite, SetSprite " + "<color=red>" + "failed" +"</color>"+ ", sprite id is out of bounds, id: " + id + " available sprites: "  + sprites.Length +  " ,gameobject: " + gameObject.name);
            return;
        }

        // The renderer is looked up once and then cached in the field.
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                Debug.LogWarning("RandomSprite, SetSprite " + "<color=red>" + "failed" + "</color>" + ", spriteRenderer is null, consider fixing inspector setup on " + gameObject.name);
                return;
            }
        }
        currentSpriteId = id;
        spriteRenderer.sprite = sprites[currentSpriteId];
    }
}
