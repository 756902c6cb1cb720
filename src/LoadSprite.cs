/*
 * Holds an inspector-assigned SpriteAtlas; Start and Update are both empty.
 */
using UnityEngine;
using UnityEngine.U2D;

public class LoadSprite : MonoBehaviour
{
    public SpriteAtlas atlas;

    void Start()
    {

    }

    void Update()
    {

    }
}
