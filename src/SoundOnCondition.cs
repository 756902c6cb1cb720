/*
 * Holds inspector references only: a level, an animator bool name, an audio player and a mute
 * flag, with no behaviour.
 */
using UnityEngine;

public class SoundOnCondition : MonoBehaviour
{
    public string boolName = "on";
	public Level levelToListenTo;
    public Animator animatorWithCondition;
    public PlayAudio playAudio;
	public bool muteSoundOnLevelExit = true;
}
