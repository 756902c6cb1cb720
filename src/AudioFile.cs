/*
 * Serializable pairing of a clip with its audio type; the clip's name is cached when a clip is
 * given.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioFile
{

	public AudioClip Clip;

	[HideInInspector]
	public string ClipName;

	public AudioType Type;

	public AudioFile(AudioClip clip, AudioType Type)
	{
		Clip = clip;
		this.Type = Type;

		if (clip != null)
		{
		ClipName = clip.name;
		}
	}
}
