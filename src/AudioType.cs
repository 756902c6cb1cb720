/// <summary>
/// Kind of an AudioFile: a sound effect or music, each muted by its own switch in the settings.
/// </summary>
public enum AudioType
{
    Effect,
    Music
}
