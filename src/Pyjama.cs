/*
 * Pyjama item: released inside PlacableRect it is placed normally; released elsewhere it dresses
 * the active character in the cloth named for the context's active pyjama, plays that pyjama's
 * clip, advances the UI entry, removes the UI item and destroys itself.
 */
using System;
using UnityEngine;

public class Pyjama : PLaceableItem,IDropEffect {

    PyjamaUI.PyjamaContext MyContext;
    public override void AddItemContext(IItemContext context)
    {
        MyContext = (PyjamaUI.PyjamaContext) context.Get();
        Sprite.sprite = MyContext.Pyjamas[MyContext.ActivePyjama];
    }


    public override void OnPointerUp(Vector2 position)
    {                       
        if (PlacableRect.Contains(position))
        {

            base.OnPointerUp(position);

        }
        else
        {            
            SetCloth();
        }
    }

    

    void SetCloth()
    {
        var character = GameManager.Instance.ActiveCharacter;
        if (MyContext != null)
        {
            Debug.Log("Is not null Null");
        }
        else
        {
            Debug.Log("Is Null");
        }

        if (MyContext.Clips.Count > 0)
        {
            AudioClip clip = MyContext.Clips[MyContext.ActivePyjama];

            if (clip != null)
            {
                Debug.Log(" play pyjama sound " + clip);
                AudioEffectManager.Instance.PlayAudioEffect(clip, false, true);
            }
            else
            {
                Debug.LogWarning("missing clip for pyjama in context");
            }            
        }

        // Read before UsePyjama, which advances ActivePyjama; swapping these lines would dress the
        // character in the next pyjama.
        character.CharacterModel.SetCloth(MyContext.CharacterClothName[MyContext.ActivePyjama]);

        MyContext.UsePyjama();

        MyUIItem.RemoveItem();
        Destroy(gameObject);

        // Captures the character active at drop time; each drop adds one more handler.
        Level.CleanUp += () =>
        {
            character.CharacterModel.SetCloth("Default");
        };


    }

    public void Effect(Character character)
    {
        
    }
}
