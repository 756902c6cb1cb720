using UnityEngine;

/// <summary>
/// Stops the listed id audio effects, by default when its level is cleaned up.
/// </summary>
public class CancelIdAudio : MonoBehaviour
{
    [SerializeField]
    private string[] audioIdsToCancel;

    [SerializeField]
    [Tooltip("provide level to listen to, keep null to use auto detection on awake")]
    Level levelToListenTo;
    [SerializeField]
    [Tooltip("auto trigger cancel when given level is cleaned up, else 'CancelIdAudios' must be called manual/by other script")]
    bool cancelOnLevelExit = true;


	// as some level also from txt file are created during runtime, most levels will not be prepared with its level script and wait for cleanup
	// trigger to get invoked, so this class can attach itself
	void Awake()
    {
		if (levelToListenTo == null) {
			FindLevel finder = GetComponent<FindLevel> ();
			if (finder == null) {
				// Added on demand so a level found at runtime can still be located.
				finder = gameObject.AddComponent<FindLevel> ();
			}
			levelToListenTo = finder.Get;
		}

        if(levelToListenTo != null)
        {
            // Removing first keeps a single subscription if Awake runs again for the same level.
            levelToListenTo.CleanUp -= OnLevelCleanup;
            levelToListenTo.CleanUp += OnLevelCleanup;
        }
	
	}

    public void CancelIdAudios()
    {
        // A null or empty list does nothing.
        if (audioIdsToCancel != null && audioIdsToCancel.Length > 0)
        {
            for (int i = 0; i < audioIdsToCancel.Length; i++)
            {
                Singleton<AudioEffectManager>.Instance.StopIdAudioEffect(audioIdsToCancel[i]);
            }
        }
    }

    void OnDestroy()
    {
        if(levelToListenTo != null)
        {
            levelToListenTo.CleanUp -= OnLevelCleanup;
        }
    }

    void OnLevelCleanup()
    {
        if (cancelOnLevelExit)
        {
            CancelIdAudios();
        }
    }
}
