/*
 * Keeps the user's sound-effect and music on/off choices as static flags backed by PlayerPrefs
 * integers, with 1 for on and 0 for off. The first read of either property loads both flags at
 * once, and each setter updates its flag and writes it straight back.
 */
using UnityEngine;


/// <summary>
/// use to  unified store & retrieve the sound & music preferences for user
/// </summary>
public class SoundHelper 
{
    private const string KEY_SOUND_ENABLED = "PiFy46D9FQmN";
    private const string KEY_MUSIK_ENABLED = "PSFe3XMs32bJ";

    private static bool s_Initialized;
    private static bool s_SoundEnabled;
    private static bool s_MusicEnabled;

    public static bool SoundEnabled
    {
        get
        {
            if (!s_Initialized)
            {
                s_Initialized = true;
                // A missing key yields the default 1, so a fresh install starts with sound and
                // music on. Any stored value other than 1 reads as off.
                s_SoundEnabled = PlayerPrefs.GetInt(KEY_SOUND_ENABLED, 1) == 1;
                s_MusicEnabled = PlayerPrefs.GetInt(KEY_MUSIK_ENABLED, 1) == 1;
            }

            return s_SoundEnabled;
        }
        set
        {
            // The setter leaves s_Initialized unchanged. If it runs before any read, the later
            // first read reloads both flags from PlayerPrefs, which already holds the value just
            // written.
            s_SoundEnabled = value;
            PlayerPrefs.SetInt(KEY_SOUND_ENABLED, s_SoundEnabled ? 1 : 0);
        }
    }

    public static bool MusicEnabled
    {
        get
        {
            if (!s_Initialized)
            {
                s_Initialized = true;
                s_SoundEnabled = PlayerPrefs.GetInt(KEY_SOUND_ENABLED, 1) == 1;
                s_MusicEnabled = PlayerPrefs.GetInt(KEY_MUSIK_ENABLED, 1) == 1;
            }
            return s_MusicEnabled; 
        }
        set
        {
            s_MusicEnabled = value;
            PlayerPrefs.SetInt(KEY_MUSIK_ENABLED, s_MusicEnabled ? 1 : 0);
        }
    }
}
