/*
 * Shows a named accessory of a character model while an animator state is active. Entering enables
 * it and raises its Enable event, every state update enables it again without the event, and
 * exiting disables it with the event. The static helpers toggle an accessory by name or by
 * instance.
 */
using UnityEngine;

public class EnableCharacterAccessoire : StateMachineBehaviour
{
    public string Accessoire;

    private CharacterModel.CharacterAccessoire characterAccessoire;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        CharacterModel cm = animator.GetComponent<CharacterModel>();
        // Find returns null when no accessory has that name. In that case the helper below does
        // nothing for this state.
        characterAccessoire = cm.Accessoires.Find(x => x.Name == Accessoire);

        SetAccesoireEnabled(characterAccessoire, true, true);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Re-enabled every frame, so anything hiding the accessory during the state is undone at
        // once.
        SetAccesoireEnabled(characterAccessoire, true);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SetAccesoireEnabled(characterAccessoire, false, true);
    }

    public static void SetAccesoireEnabled(string accessoirName, CharacterModel cm, bool enableIt, bool triggerEnableDisableEvent = false)
    {
        CharacterModel.CharacterAccessoire characterAccessoire = cm.Accessoires.Find(x => x.Name == accessoirName);
        SetAccesoireEnabled(characterAccessoire, enableIt, triggerEnableDisableEvent);
    }

    public static void SetAccesoireEnabled(CharacterModel.CharacterAccessoire characterAccessoire, bool enableIt, bool triggerEnableDisableEvent = false)
    {
        if (characterAccessoire != null)
        {
            // A missing renderer only logs a warning. The Enable event below still fires.
            if (characterAccessoire.MeshRenderer == null)
            {
                Debug.LogWarning("SetAccesoireEnabled failed, mesh renderer is null ,characterAccessoire: " + characterAccessoire.Name);
            }
            else
            {
                characterAccessoire.MeshRenderer.enabled = enableIt;
                characterAccessoire.MeshRenderer.gameObject.SetActive(enableIt);
            }

            // Fires only when the caller asks for it, which the update call does not.
            if (characterAccessoire.Enable != null)
            {
                characterAccessoire.Enable.Invoke(enableIt);
            }
        }
    }
}
