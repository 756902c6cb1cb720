using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Plays a looping ambient clip for as long as this object lives.
/// </summary>
public class AtmoSound : MonoBehaviour {

	public AudioClip audioClipAtmp;

	AudioEffectManager.AudioEffect effectSoundScript;

	void Start () {
		
		effectSoundScript = 	AudioEffectManager.Instance.PlayAudioEffect(audioClipAtmp, true);
		
		}

	void OnDestroy()
	{
		// PlayAudioEffect returns null when sound is off or the clip is missing.
		if(effectSoundScript != null)
		{
		effectSoundScript.Stop();
		}
	}

}
