/*
 * Central sound player: it creates AudioSources, wraps each in an AudioEffect record and keeps the
 * playing ones in a list. Every frame, Update fires finish callbacks for that list and destroys
 * finished sources. A clip plays on one of three sources: a new AudioSource added to the manager's
 * own object, one shared one-shot source, or, for BurstAudio, a new child GameObject. Effects
 * given a string id are also kept in their own list, so starting an id first stops the effect that
 * id already has. Muting follows the game settings, read once when each AudioEffect is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

public class AudioEffectManager : Singleton<AudioEffectManager>
{
    public AudioFiles AudioFile;
    /// <summary>
    /// Static copy of the AudioFiles asset from the first instance whose Awake finds it still null;
    /// later instances leave it unchanged.
    /// </summary>
    public static AudioFiles Files;

    public AudioMixerGroup Effect;
    public AudioMixerGroup Music;

    /// <summary>
    /// Loaded from Resources on the first PlayMiscAudio call; if no asset exists it stays null and
    /// the load is tried again on every call.
    /// </summary>
    private AudioReference miscAudioReference;

    public List<AudioSource> AudioSources = new List<AudioSource>();
    public List<AudioEffect> PlayingAudioEffects = new List<AudioEffect>();

    /// <summary>
    /// Effects started by PlayIdAudioEffect; StopIdAudioEffect stops and removes the first one
    /// whose id matches.
    /// </summary>
    List<AudioEffect> idEffects = new List<AudioEffect>();

    /// <summary>
    /// One AudioSource shared by all one-shot plays, added to the manager object the first time a
    /// one-shot is requested.
    /// </summary>
    AudioSource audioSourceOneShotEffect;

    public AudioClip DropEffect;
    public AudioClip DragSound;
    public AudioClip Confirmation;
    public AudioClip AssetAppear;
    public AudioClip AssetDisapper;
    public AudioClip Door;
	public AudioClip DefaultIconBtnTab;

    protected override void Awake()
    {
        if (Files == null)
        {
            Files = AudioFile;
        }

        base.Awake();
    }

    void OnMusixChanged(bool enable)
    {
    }

    void OnEffectChanged(bool enable)
    {
    }

    /// <summary>
    /// Collects effects to remove during Update's scan; they are destroyed and removed from
    /// PlayingAudioEffects only after the loop ends.
    /// </summary>
    private Queue<AudioEffect> effectsToRemove = new Queue<AudioEffect>();

    /// <summary>
    /// Plays on a new child GameObject from CreateAudioSource. PlayedOnManager stays false, so
    /// Update destroys that whole child object once playback ends. The volumne argument is applied
    /// to the source directly.
    /// </summary>
    public AudioEffect BurstAudio(AudioFile file, bool loop, Action OnFinish = null, float volumne = 1)
    {
        var source = CreateAudioSource();

        source.loop = loop;
        source.volume = volumne;

        AudioEffect effect = new AudioEffect(source, file);
        effect.Loop = loop;
        effect.OnFinish = OnFinish;

        effect.Play();
        PlayingAudioEffects.Add(effect);

        return effect;
    }


    /// <summary>
    /// Looks the key up in the misc AudioReference asset and plays the clip without looping; with
    /// oneShot true it goes through the shared one-shot source and nothing is tracked.
    /// </summary>
    public void PlayMiscAudio(string soundKey, bool oneShot = true)
    {
        if (miscAudioReference == null)
        {
            miscAudioReference = AudioReference.GetMiscReferences();
        }

        if (miscAudioReference == null)
        {
            Debug.LogWarning("no audioReference found for " + AudioReference.FILE_NAME_MISC + ", can't prvovide cut sound: " + soundKey);
        }
        else
        {
            var clip = miscAudioReference.GetAudioClip(soundKey);
            PlayAudioEffect(clip, false, oneShot);
        }
    }

    /// <summary>
    /// Stopping the id first means this method keeps at most one effect per id. If PlayAudioEffect
    /// returns null (sound disabled, null clip, or a non-looping one-shot), no id is recorded.
    /// </summary>
    public AudioEffect PlayIdAudioEffect(string effectId, AudioClip clip, bool loop = false, bool oneShot = false)
    {
        StopIdAudioEffect(effectId);

        Debug.Log("PlayIdAudioEffect effectId: '" + effectId + "'");

        var effect = PlayAudioEffect(clip, loop, oneShot);

        if (effect != null)
        {
            effect.id = effectId;
            idEffects.Add(effect);
        }

        return effect;
    }

    public void StopIdAudioEffect(string effectId)
    {
        // FirstOrDefault yields null when no effect has this id, which makes the call a no-op.
        var effect = idEffects.Where(a => a.id == effectId).FirstOrDefault();

        if (effect != null)
        {
            Debug.Log(" stopping effectId: '" + effectId + "'");
            effect.Stop();
            idEffects.Remove(effect);
        }
    }

    public AudioClip GetRndClip(AudioClip[] clips)
    {
        if (clips == null || clips.Length <= 0)
        {
            Debug.LogWarning("GetRndClip failed, given clips are null or empty");
            return null;
        }

        // The integer overload excludes the upper bound, so with 3 clips the index is 0, 1 or 2.
        var rndVal = UnityEngine.Random.Range(0, clips.Length);
        return clips[rndVal];
    }

    public AudioEffect PlayAudioEffectRnd(AudioClip[] clips, bool loop = false, bool oneShot = false)
    {
        return PlayAudioEffect(GetRndClip(clips), loop, oneShot);
    }

    /// <summary>
    /// Returns a tracked AudioEffect for looping or non-one-shot plays. Returns null when sound is
    /// disabled or the clip is null, and also after firing a non-looping one-shot.
    /// </summary>
    public AudioEffect PlayAudioEffect(AudioClip clip, bool loop = false, bool oneShot = false)
    {

        if (!SoundHelper.SoundEnabled)
        {
            return null;
        }

        if (clip == null)
        {
            Debug.LogWarning("PlayAudioEffect failed, given clip is null");
            return null;
        }

        if (oneShot)
        {
            if (audioSourceOneShotEffect == null)
            {
                audioSourceOneShotEffect = this.gameObject.AddComponent<AudioSource>();
            }
        }

        // Non-one-shot plays add a new AudioSource component to the manager's own object. The
        // effect is marked PlayedOnManager so that Update destroys only that component.
        var source = oneShot ? audioSourceOneShotEffect : this.gameObject.AddComponent<AudioSource>();

        // PlayOneShot cannot loop, so a looping one-shot is set up as a tracked effect and plays
        // its clip on the shared source.
        if (!oneShot || loop)
        {
            var file = new AudioFile(clip, AudioType.Effect);
            var audioEffect = new AudioEffect(source, file);

            audioEffect.PlayedOnManager = true;

            audioEffect.Loop = loop;

            audioEffect.Play();
            PlayingAudioEffects.Add(audioEffect);

            return audioEffect;
        }
        else
        {
            // PlayOneShot layers the clip on the shared source without replacing its assigned
            // clip; since no AudioEffect exists, no callback or id applies.
            source.PlayOneShot(clip);
        }

        return null;
    }

    void Update()
    {
        AudioEffect effect = null;

        // Walks the list backwards. A source that was already destroyed is queued without firing
        // OnFinish; a source that has stopped playing fires OnFinish first. Looping effects keep
        // playing, so they are only removed after something stops them.
        for (int i = PlayingAudioEffects.Count - 1; i >= 0; i--)
        {
            effect = PlayingAudioEffects[i];

            if (effect.Source == null)
            {
                effectsToRemove.Enqueue(effect);
                continue;
            }

            if (!effect.Source.isPlaying)
            {
                if (effect.OnFinish != null)
                {
                    effect.OnFinish.Invoke();
                }

                effectsToRemove.Enqueue(effect);
            }
        }

        while (effectsToRemove.Count > 0)
        {
            var effectToDel = effectsToRemove.Dequeue();

            // Sources from CreateAudioSource live on their own child object, which is destroyed
            // whole; sources added to the manager object are removed as components only.
            if (effectToDel.Source != null && !effectToDel.PlayedOnManager)
            {
                Destroy(effectToDel.Source.gameObject);
            }
            else
            {
                Destroy(effectToDel.Source);
            }

            PlayingAudioEffects.Remove(effectToDel);
        }
    }

    AudioSource CreateAudioSource()
    {
        // The name uses the list count at creation, so the fourth source created becomes "Source +
        // 3".
        GameObject sourceObject = new GameObject("Source + " + AudioSources.Count, typeof(AudioSource));

        sourceObject.transform.SetParent(this.transform);

        var source = sourceObject.GetComponent<AudioSource>();

        AudioSources.Add(sourceObject.GetComponent<AudioSource>());

        return source;
    }

    /// <summary>
    /// Pairs an AudioSource with the AudioFile it plays, plus the loop flag, finish callback and
    /// optional id that the manager reads.
    /// </summary>
    public class AudioEffect
    {
        public AudioSource Source;
        public AudioFile File;
        public Action OnFinish;
        public float Volumne;
        public bool Loop;
        [HideInInspector]
        public string id;

        [HideInInspector]
        public bool PlayedOnManager;

        /// <summary>
        /// The mute state comes from the GameManager setting for the file's type and is read only
        /// once, here.
        /// </summary>
        public AudioEffect(AudioSource source, AudioFile file)
        {
            File = file;
            Source = source;

            switch (file.Type)
            {
                case AudioType.Effect:
                    SettingChaged(GameManager.Instance.PlaySoundEffects);
                    break;

                case AudioType.Music:
                    SettingChaged(GameManager.Instance.PlayMusic);
                    break;
            }
        }

        void SettingChaged(bool enabled)
        {
            Source.mute = !enabled;
        }

        public void Stop()
        {
            if (Source != null)
            {
                Source.Stop();
            }
        }

        /// <summary>
        /// Copies the clip and Loop onto the source at this moment, so Loop must be set before Play
        /// is called.
        /// </summary>
        public void Play()
        {
            Source.clip = File.Clip;
            Source.loop = Loop;

            Source.Play();
        }
    }
}

/// <summary>
/// A parameterless serializable UnityEvent, so click handlers can be assigned in the inspector.
/// </summary>
[System.Serializable]
public class OnClick : UnityEvent
{
}
