/*
 * Seats one Character dropped onto this static element. The character is parented to AnchorPoint
 * at its local origin, turned to Rotation, given overrideScaling and put into its sitting pose.
 * The seat then listens to the character's OnPlacedChanged and the level's CleanUp. Either event,
 * or destroying the chair, releases the character and undoes those settings. hasCharacter keeps a
 * second drop from replacing the one already seated.
 */
using System.Collections;
using UnityEngine;

public class Armchair : StaticElement
{
    public Transform AnchorPoint;
    public float overrideScaling = 2.28f;
    bool hasCharacter;
    Character character;
    public Vector3 Rotation;

    /// <summary>
    /// A Character is seated only while the seat is empty; base.OnDrop runs for every drop either
    /// way.
    /// </summary>
    public override void OnDrop(Element element)
    {
        if (element is Character && !hasCharacter)
        {
            SetCharacter((Character)element);
        }
        base.OnDrop(element);
    }
    private void SetCharacter(Character character)
    {
        hasCharacter = true;
        this.character = character;
        // Any running action is cancelled before the character is reparented and pinned to the
        // anchor.
        character.CancelAction();
        character.SetPlaced(true);
        character.transform.SetParent(AnchorPoint);
        character.gameObject.transform.localPosition = new Vector3(0, 0, 0);
        character.CharacterModel.SetRotation(Rotation);
        character.OverrideScaling = overrideScaling;
        // Both events call the parameterless overload, so picking the character up again or
        // cleaning the level frees the seat.
        character.OnPlacedChanged += RemoveCharacter;
        if (Level != null)
            Level.CleanUp += RemoveCharacter;
        // Its parent changed, so its draw order is marked for recalculation.
        character.GetComponent<SortingComponent>().SetDirty();
        character.CharacterModel.Sitting(true);
    }
    IEnumerator LerpPosition(Vector3 targetPosition)
    {
        while (Vector3.Distance(character.transform.position, targetPosition) > 0.5f)
        {
            Debug.Log("distance: " + (Vector3.Distance(transform.position, targetPosition)));
            character.transform.position = Vector3.Lerp(character.transform.position, targetPosition, Time.deltaTime * 2);
            yield return null;
        }
        character.gameObject.transform.localPosition = new Vector3(0, 0, 0);
        yield return null;
    }
    private void RemoveCharacter()
    {
        RemoveCharacter(true);
    }
    /// <summary>
    /// Unsubscribes from both events so a released character no longer empties this seat, then
    /// resets scaling to 0, rotation to (0, 180, 0) and nesting.
    /// </summary>
    private void RemoveCharacter(bool remove)
    {
        if (character != null)
        {
            hasCharacter = false;
            character.CharacterModel.Sitting(false);
            character.OnPlacedChanged -= RemoveCharacter;
            if (Level != null)
                Level.CleanUp -= RemoveCharacter;
            character.OverrideScaling = 0;
            character.CharacterModel.SetRotation(new Vector3(0, 180, 0));
            character.GetComponent<SortingComponent>().IsNested = false;
            // Cleared so OnDestroy does not release a character that has already left.
            character = null;
        }
    }

    void OnDestroy()
    {
        if (character != null)
        {
            RemoveCharacter(true);
        }
    }
}
