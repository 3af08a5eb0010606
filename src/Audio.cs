/*
 * Stores a named audio clip with the scene ids it is limited to and its playback options; every
 * constructor leaves scenesUsed as a non-null list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Audio
{
	[Tooltip("Name of the sfx, this will be used as id to play the sfx later.")]
	public string name;
	
	[Tooltip("Audio asset")]
	public AudioClip clip;
	
	[Tooltip("Ids of the scenes where this sfx is used, if it's empty, will be active in all the scenes.")]
	public List<int> scenesUsed;

	public AudioOptions audioOptions;

	public Audio(string name, AudioClip clip)
	{
		this.name = name;
		this.clip = clip;
		this.scenesUsed = new List<int>();
		audioOptions = new AudioOptions(1, false, true, 1, 128);
	}

	public Audio(string name, AudioClip clip, List<int> scenesUsed)
	{
		this.name = name;
		this.clip = clip;
		// A null list becomes an empty one, which by the tooltip above means the sound is active
		// in every scene.
		this.scenesUsed = (scenesUsed == null) ? new List<int>() : scenesUsed;
		// Same default options as the two-argument constructor.
		audioOptions = new AudioOptions(1, false, true, 1, 128);
	}

	public Audio(string name, AudioClip clip, List<int> scenesUsed, AudioOptions audioOptions)
	{
		this.name = name;
		this.clip = clip;
		this.scenesUsed = (scenesUsed == null) ? new List<int>() : scenesUsed;
		// Stored as given, without the null check applied to scenesUsed.
		this.audioOptions = audioOptions;
	}
}
