using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The state of the running game: the house and level that are played, the active character, the
/// pool of characters, the main music and the sound settings.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    [Tooltip("object holding the CharacterPool; characters go back below it when a level is cleaned up")]
    public GameObject CharacterPool;

    [Tooltip("mixer with the exposed parameter 'BackgroundMusic'")]
    public AudioMixer Mixer;

    [Tooltip("source of the main music, leave empty to use an AudioSource on this object")]
    public AudioSource MainSound;

    [Tooltip("whether the intro plays at startup")]
    public bool ShowIntroScene = true;

    [SerializeField]
    private LevelManger levelManger;

    private bool playSoundEffects = true;
    private bool playMusic = true;
    private float mainVolume = 1f;

    public Character ActiveCharacter { get; set; }

    /// <summary>
    /// The level that was loaded in the background and waits to be shown.
    /// </summary>
    public Level NextLevel { get; set; }

    public int HouseID { get; set; }

    public LevelManger LevelManger
    {
        get
        {
            if (levelManger == null)
            {
                levelManger = GetComponent<LevelManger>();
            }
            if (levelManger == null)
            {
                levelManger = FindObjectOfType<LevelManger>();
            }
            return levelManger;
        }
    }

    public CharacterPool Pool
    {
        get
        {
            return CharacterPool != null ? CharacterPool.GetComponent<CharacterPool>() : null;
        }
    }

    /// <summary>
    /// Sound effects on or off.
    /// </summary>
    public bool PlaySoundEffects
    {
        get
        {
            return playSoundEffects;
        }
        set
        {
            playSoundEffects = value;
        }
    }

    /// <summary>
    /// Music on or off; a change also mutes or unmutes the main music.
    /// </summary>
    public bool PlayMusic
    {
        get
        {
            return playMusic;
        }
        set
        {
            playMusic = value;
            if (MainMusicSource != null)
            {
                MainMusicSource.mute = !value;
            }
        }
    }

    private AudioSource MainMusicSource
    {
        get
        {
            if (MainSound == null)
            {
                MainSound = GetComponent<AudioSource>();
            }
            return MainSound;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        playSoundEffects = SoundHelper.SoundEnabled;
        playMusic = SoundHelper.MusicEnabled;
    }

    /// <summary>
    /// Starts or stops the main music. A volume given with play is kept for later calls; without
    /// one the last volume is used.
    /// </summary>
    public void PlayMainSound(bool play, float volume = -1f)
    {
        if (volume >= 0f)
        {
            mainVolume = volume;
        }

        AudioSource source = MainMusicSource;
        if (source == null)
        {
            return;
        }

        if (play)
        {
            source.volume = mainVolume;
            source.loop = true;
            source.mute = !playMusic;
            if (!source.isPlaying)
            {
                source.Play();
            }
        }
        else
        {
            source.Stop();
        }
    }

    /// <summary>
    /// The character of that name from the pool, its model shown; null without a pool.
    /// </summary>
    public Character GetCharacterFromPool(Character.CharacterNames name)
    {
        if (Pool == null)
        {
            return null;
        }
        return Pool.GetCharacterSprite(name);
    }
}
