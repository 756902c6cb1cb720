using UnityEngine;

public class PlayCharacterAnimation : MonoBehaviour {
	public string TriggerName;

	/// <summary>
	/// Sets the named trigger on whichever character GameManager currently holds as active.
	/// </summary>
	public void PlayAnimation() {
		Singleton<GameManager>.Instance.ActiveCharacter.Animator.SetTrigger(TriggerName);
	}
}
