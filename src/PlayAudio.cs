/*
 * Plays a clip on this object's own AudioSource. Playback can be triggered by the owning Level's
 * StartLevel event, by play-on-awake when no Level is found, in Start, after a delay, or by direct
 * calls. In play mode Awake runs Init, which finds the Level, subscribes AudioPlay and AudioStop
 * to its events, configures the source and routes it to the manager's music or effect mixer group.
 * OnDestroy unsubscribes from the cached Level. A finish callback is scheduled with Invoke for the
 * clip's length, and AudioStop cancels it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class PlayAudio : MonoBehaviour
{
    public bool logOn;

    public AudioClip AudioClip;

    public bool Loop;

    public bool isBackground;

    public bool WaitForFinish;

    [Tooltip("will not work if object is instatiated at runtime - like prefab items, therefore use 'PlayDelayedOnStart' instead")]
    public bool PlayOnLevelStart;

    [Tooltip("name is missleading, it really means that the sound will be stopped on level end, but DO NOT RENAME, else most setups will be broken")]
    public bool PlayOnLevelEnd;

    public bool PlayDelayedOnStart;
    public float PlayDelayedOnStartDelay = 1.2f;

    public Action OnFinishCallBack;

    [SerializeField]
    private bool playOnScritpStart;

    [SerializeField]
    private Level level;
    /// <summary>
    /// Walks upward calling GetComponentInParent until a Level turns up. Past the root, parent
    /// becomes null and the next call throws; the catch then leaves the field null, so the getter
    /// returns null and searches again on every access.
    /// </summary>
    public Level Level
    {

        get
        {

            if (level == null)
            {
                Level level = null;
                Transform parent = transform;

                try
                {
                    do
                    {
                        level = parent.GetComponentInParent<Level>();

                        if (level == null)
                        {
                            parent = parent.parent;
                        }
                    } while (level == null);

                    this.level = level;
                }
                catch (Exception e)
                {

                }
            }

            // Refers to the field, which the search above sets only when it found a Level.
            return level;
        }

        set
        {
            this.level = value;
        }
    }

    [SerializeField]
    AudioSource audioSource;
    /// <summary>
    /// Fetched through GetOrAddComponent on first access and cached in the serialized field.
    /// </summary>
    public AudioSource AudioSource
    {
        get
        {
            if (audioSource == null)
            {
                audioSource = this.GetOrAddComponent<AudioSource>();
            }

            return audioSource;
        }
    }

    void Awake()
    {
        if (Application.isPlaying)
        {
            Init();
        }

        // Runs whether or not the application is playing; the coroutine calls AudioPlay after
        // PlayDelayedOnStartDelay seconds, 1.2 by default.
        if (PlayDelayedOnStart)
        {
            StartCoroutine("PlayDelayedOnStartCoroutine");
        }
    }

    private IEnumerator PlayDelayedOnStartCoroutine()
    {
        yield return new WaitForSeconds(PlayDelayedOnStartDelay);
        AudioPlay();
    }

    void Start()
    {
        if (playOnScritpStart)
        {
            AudioPlay();
        }
    }

    void Init()
    {
        if (PlayOnLevelStart)
        {
            if (Level != null)
            {
                if (logOn)
                {
                    Debug.Log(gameObject.name + ": register for level start to play Audio, LevelToLoad: " + Level.gameObject.name);
                }

                // AudioPlay then runs every time the Level raises StartLevel; OnDestroy removes
                // the handler again.
                Level.StartLevel += AudioPlay;
            }
            else
            {
                // Without a level, falls back to play on awake.
                if (SoundHelper.SoundEnabled)
                {
                    AudioSource.playOnAwake = true;
                }
            }
        }

        if (PlayOnLevelEnd && Level != null)
        {
            if (logOn)
            {
                Debug.Log(gameObject.name + ": register for level end to stop  Audio, LevelToLoad: " + Level.gameObject.name);
            }

            Level.CleanUp += AudioStop;
        }

        AudioSource.loop = Loop;
        // Recomputed from scratch, so playOnAwake is true only when PlayOnLevelStart is set, no
        // Level was found and sound is enabled, whatever the inspector held.
        AudioSource.playOnAwake = PlayOnLevelStart && Level == null && SoundHelper.SoundEnabled;
        AudioSource.clip = AudioClip;

        // Background sounds go to the manager's Music mixer group, all others to its Effect group.
        if (isBackground)
        {
            AudioSource.outputAudioMixerGroup = AudioEffectManager.Instance.Music;
        }
        else
        {
            if (AudioEffectManager.Instance != null)
            {
                AudioSource.outputAudioMixerGroup = AudioEffectManager.Instance.Effect;
            }
        }
    }

    void OnDestroy()
    {
        // A level that lives on no longer calls this component.
        if (level != null)
        {
            level.StartLevel -= AudioPlay;
            level.CleanUp -= AudioStop;
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Replaces the configured clip, so later AudioPlay calls, such as from level start, play the
    /// new clip.
    /// </summary>
    public void PlayClip(AudioClip clip)
    {
        AudioSource.loop = Loop;
        AudioClip = clip;
        AudioPlay();
    }

    public void AudioPlay()
    {
        if (!SoundHelper.SoundEnabled)
        {
            return;
        }

        if (logOn)
        {
            Debug.Log(gameObject.name + ": AudioPlay");
        }

        // With WaitForFinish, a call made while the source is playing is ignored and schedules no
        // finish callback; otherwise the clip restarts from the beginning.
        if (WaitForFinish)
        {
            if (!AudioSource.isPlaying)
            {
                AudioSource.clip = AudioClip;
                AudioSource.Play();
            }
        }
        else
        {
            AudioSource.clip = AudioClip;
            AudioSource.Play();

            if (OnFinishCallBack != null && AudioClip != null)
            {
                // Schedules FinishAudio after the clip's length in seconds, e.g. 2.5 s for a
                // 2.5-second clip. Each AudioPlay schedules another call, so repeated plays can
                // fire the callback more than once.
                Invoke("FinishAudio", AudioClip.length);
            }
        }
    }

    private void FinishAudio()
    {
        if (logOn)
        {
            Debug.Log(gameObject.name + ": FinishAudio");
        }

        if (OnFinishCallBack != null)
        {
            OnFinishCallBack();
        }
    }

    public void AudioStop()
    {
        // Unity's overloaded null comparison is true for a destroyed component, so a call from a
        // still-subscribed event does nothing.
        if (this != null)
        {
            if (logOn)
            {
                Debug.Log(gameObject.name + ": AudioStop");
            }

            // Cancelling keeps a stopped sound from still firing its finish callback later.
            CancelInvoke("FinishAudio");

            if (AudioSource != null)
            {
                AudioSource.Stop();
            }
        }
    }
}
