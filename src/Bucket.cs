/*
 * Clickable element that plays one of its particle systems with the audio clip of the same index,
 * and destroys IDropOnBucket items dropped on it. With more than one particle system it never
 * repeats the previous pick. While _preventClickSpam is set, clicks are ignored until the clip's
 * length has passed, or one second when no clip played.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class ParticlePlayEvent : UnityEvent<int> { }
public class Bucket : Element
{
    private bool _pauseClicking;
    public ParticlePlayEvent OnParticlePaly;
    public List<ParticleSystem> Particles = new List<ParticleSystem>();
    public List<AudioClip> AudioClips = new List<AudioClip>();
    [Tooltip("prevent new effect until current effect is finished")]
    public bool _preventClickSpam = true;

    /// <summary>
    /// -1 until the first random pick, so any index is allowed then.
    /// </summary>
    private int lastIndex = -1;
    public override void OnClick(Vector2 position)
    {
        if (_pauseClicking) return;


        float endAnimationTime = 1;
        int newIndex = -1;
        if (Particles.Count > 1)
        {

            // Redraws until the pick differs from the last, e.g. with three systems and lastIndex
            // 1 only 0 or 2 come through.
            do
            {
                newIndex = Random.Range(0, Particles.Count);
            } while (lastIndex == newIndex);
            lastIndex = newIndex;

        }
        else
        {
            newIndex = 0;
        }
        Particles[newIndex].Play();

        // AudioClips is matched to Particles by index; a missing or null clip only logs a warning
        // and keeps the one second pause.
        if (newIndex >= 0 && newIndex < AudioClips.Count)
        {
            if (AudioClips[newIndex] == null)
            {
                Debug.LogWarning("can't play audio clip " + newIndex + " , clip is null, please fix inspector setup for bucket");
            }
            else
            {
                Singleton<AudioEffectManager>.Instance.PlayAudioEffect(AudioClips[newIndex], false, true);
                //wait for the clip to finish till reallow clicking
                endAnimationTime = AudioClips[newIndex].length;
            }
        }
        else
        {
            Debug.LogWarning("can't play audio clip " + newIndex + " out of bounds, please fix inspector setup for bucket");
        }

        if (_preventClickSpam)
        {
            _pauseClicking = true;
            // Stops a pending timer by name first, so only the newest delay reopens clicking.
            this.StopCoroutine("ReallowClickCoroutine");
            this.StartCoroutine("ReallowClickCoroutine", endAnimationTime);
        }
        base.OnClick(position);
    }

    IEnumerator ReallowClickCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        _pauseClicking = false;
    }

    public override void OnDrop(Element element)
    {
        if (element is IDropOnBucket)
        {
            // The item frees its bar slot itself when it is destroyed (Food.OnDestroy), so it is
            // not freed here a second time.
            Destroy(element.gameObject);
        }
        base.OnDrop(element);
    }
}
