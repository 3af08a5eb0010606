using UnityEngine;

/// <summary>
/// This class describes the audio audioOptions
/// </summary>
[System.Serializable]
public class AudioOptions
{
    /// <summary>
    /// Set the source to loop. If loop points are defined in the clip, these will be respected.
    /// </summary>
    [Tooltip("Set the source to loop. If loop points are defined in the clip, these will be respected.")]
    public bool loop; //Loops the audio?

    /**Volume of the audios*/
    [Range(0, 1)]
    public float volume = 1;

    /// <summary>
    /// Play sound when the scene loads
    /// </summary>
    [Tooltip("Play sound when the scene loads")]
    public bool playOnAwake = true; // Play on scene load?

    /**Pitch of the audios*/
    [Range(-3, 3)]
    public float pitch = 1;

    /// <summary>
    /// Sets the priority of the Audiosource to a value of [0..255] where 0 = max priority and 255 = min priority. The priority sets the priority of the AudioSource relative to other Audiosources in the Scene (The internal priority calculation is: priority + distance to audiolistener). Default = 128. Use 0 for music tracks to avoid occlusion.
    /// </summary>
    [Range(0, 255)]
    public int priority = 128; // Priority of the Audio

    /// <summary>
    /// Constructor
    /// </summary>
    public AudioOptions()
    {
        // Same values as the field initializers, so both ways of constructing an instance start
        // alike.
        this.volume = 1;
        this.loop = false;
        this.playOnAwake = true;
        this.pitch = 1;
        this.priority = 128;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="volume"></param>
    public AudioOptions(float volume)
    {
        this.volume = volume;
        this.loop = false;
        this.playOnAwake = true;
        this.pitch = 1;
        this.priority = 128;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public AudioOptions(float volume, bool loop)
    {
        // Each overload fills the arguments it does not take with fixed defaults: loop false,
        // playOnAwake true, pitch 1, priority 128.
        this.volume = volume;
        this.loop = loop;
        this.playOnAwake = true;
        this.pitch = 1;
        this.priority = 128;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="volume"></param>
    public AudioOptions(float volume, bool loop, bool playOnAwake)
    {
        this.volume = volume;
        this.loop = loop;
        this.playOnAwake = playOnAwake;
        this.pitch = 1;
        this.priority = 128;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="volume"></param>
    public AudioOptions(float volume, bool loop, bool playOnAwake, float pitch)
    {
        this.volume = volume;
        this.loop = loop;
        this.playOnAwake = playOnAwake;
        this.pitch = pitch;
        this.priority = 128;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="volume"></param>
    public AudioOptions(float volume, bool loop, bool playOnAwake, float pitch, int priority)
    {
        // Values are stored as given, without range checks. The Range attributes only limit edits
        // made in the inspector.
        this.volume = volume;
        this.loop = loop;
        this.playOnAwake = playOnAwake;
        this.pitch = pitch;
        this.priority = priority;
    }
}
