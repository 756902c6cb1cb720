/*
 * Maps a character name to its model and its character component among the serialized references.
 * GetCharacterSprite also shows or hides the model's parent object.
 */
using UnityEngine;

public class CharacterPool : MonoBehaviour
{

    public CharacterModel Freddy;
    public CharacterModel Citty;
    public Character CharacterFreddy;
    public Character CharacterCitty;
    
    public CharacterModel Bonnie;
    public Character CharacterBonnie;
    public CharacterModel Doody;
    public Character CharacterDoody;


    public CharacterModel GetCharacter(Character.CharacterNames name)
    {
        switch (name)
        {
            case Character.CharacterNames.Freddy:
                return Freddy;
            case Character.CharacterNames.Citty:
                return Citty;
            // The enum value Bonni selects the Bonnie fields.
            case Character.CharacterNames.Bonni:
                return Bonnie;
            case Character.CharacterNames.Doody:
                return Doody;
        }


        // Reached for any name not handled by the switch.
        return null;
    }

    public Character GetCharacterSprite(Character.CharacterNames name, bool enable = true)
    {

        switch (name)
        {
            case Character.CharacterNames.Freddy:
				// The parent of the model is activated or deactivated depending on enable, and
				// that happens before the matching Character is returned.
				Freddy.transform.parent.gameObject.SetActive (enable);
                return CharacterFreddy;
            case Character.CharacterNames.Citty:
                Citty.transform.parent.gameObject.SetActive(enable);
                return CharacterCitty;
            case Character.CharacterNames.Bonni:
                Bonnie.transform.parent.gameObject.SetActive(enable);
                return CharacterBonnie;
            case Character.CharacterNames.Doody:
                Doody.transform.parent.gameObject.SetActive(enable);
                return CharacterDoody;
        }

        return null;
    }

}
