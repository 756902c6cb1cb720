using UnityEngine;

/// <summary>
/// Added by a machine (the cake conveyor, the marble machine) so that the active character reacts
/// to what the machine does: it claps, winks or smiles.
/// </summary>
public class HelperCharacterReactOnMachinery : MonoBehaviour
{
    public enum CharacterReaction
    {
        RANDOM = 0,
        CLAP = 1,
        WINK = 2,
        SMILE = 3
    }

    /// <summary>
    /// show true lets the active character play the reaction (RANDOM picks one of the others);
    /// show false ends its smile. Without an active character in the scene nothing happens.
    /// </summary>
    public void ShowCharacterReaction(bool show, CharacterReaction reaction)
    {
        if (Singleton<GameManager>.Instance == null)
        {
            return;
        }

        Character character = Singleton<GameManager>.Instance.ActiveCharacter;
        if (character == null || !character.gameObject.activeInHierarchy)
        {
            return;
        }

        if (!show)
        {
            character.StopSmiling();
            return;
        }

        if (reaction == CharacterReaction.RANDOM)
        {
            reaction = (CharacterReaction)Random.Range((int)CharacterReaction.CLAP, (int)CharacterReaction.SMILE + 1);
        }

        switch (reaction)
        {
            case CharacterReaction.CLAP:
                character.TriggerClapOnly();
                break;
            case CharacterReaction.WINK:
                character.JustWink();
                break;
            case CharacterReaction.SMILE:
                character.Smiling(2f);
                break;
        }
    }
}
