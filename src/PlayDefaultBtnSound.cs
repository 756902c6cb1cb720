/*
 * Exposes a Play method that plays the manager's default icon button clip as a tracked effect.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayDefaultBtnSound : MonoBehaviour
{
    public void Play()
    {
        AudioEffectManager.Instance.PlayAudioEffect(AudioEffectManager.Instance.DefaultIconBtnTab);
    }
}
