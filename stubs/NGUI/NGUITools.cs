// Stand-in for NGUI's NGUITools: only the member the game calls.
using UnityEngine;

/// <summary>
/// Plays a sound through one AudioSource kept across scene loads.
/// </summary>
public static class NGUITools
{
	static AudioSource source;

	public static void PlaySound(AudioClip clip)
	{
		if (clip == null)
			return;
		if (source == null)
		{
			GameObject go = new GameObject("NGUITools Sound");
			Object.DontDestroyOnLoad(go);
			source = go.AddComponent<AudioSource>();
		}
		source.clip = clip;
		source.Play();
	}
}
