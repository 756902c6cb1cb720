/*
 * Clickable element that cycles through PictureSprites, starting at the first in Start, and plays
 * AudioClip through a PlayAudio component added on click if missing.
 */
using UnityEngine;
using System.Collections.Generic;
public class Picture : Element
{

    public List<Sprite> PictureSprites = new List<Sprite>();

    void Start () {

        spriteID = 0;
        // PictureSprites needs at least one sprite here.
        Sprite.sprite = PictureSprites[spriteID]; 
	}

    public AudioClip AudioClip;    

    int spriteID = 0;

    Sprite GetCurrentSprite()
    {        
        return PictureSprites[spriteID];
    }

    public override void OnClick(Vector2 position)
    {
        // Cycles in order; after the last index it wraps to 0.
        spriteID++;
        if(spriteID > PictureSprites.Count-1)
        {
            spriteID = 0;
        }
        Sprite.sprite = GetCurrentSprite();
        PlayAudio audio = this.GetOrAddComponent<PlayAudio>();
        audio.AudioClip = AudioClip;
        audio.AudioPlay();
        base.OnClick(position);
    }
}
