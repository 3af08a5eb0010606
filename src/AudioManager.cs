/*
 * Keeps one persistent audio manager that, at Awake, turns a list of sound effects and a list of
 * music tracks into child AudioSources keyed by name. On each scene load it pauses or stops the
 * sources tied to the previous scene, then enables and plays those tied to the new one, judged by
 * each entry's scene list. Master, effect and music properties for volume and pitch rescale the
 * matching sources by their configured values and raise static events. The master mute flag also
 * sets each source's mute flag, and name lookups log an error and return null for unknown names.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    #region Delegates

    /// <summary>
    /// Static events let listeners subscribe before any instance exists, and each is raised only
    /// when it has subscribers. Volume and pitch events pass the new value first and the previous
    /// one second.
    /// </summary>
    public delegate void OnAudioManagerInstanceCreatedAction();
    public static event OnAudioManagerInstanceCreatedAction onAudioManagerInstanceCreated;

    public delegate void OnAudioManagerMutedAction();
    public static event OnAudioManagerMutedAction onAudioManagerMuted;

    public delegate void OnAudioManagerUnmutedAction();
    public static event OnAudioManagerUnmutedAction onAudioManagerUnmuted;

    public delegate void OnAudioManagerVolumeChangedAction(float newVolume, float lastVolume);
    public static event OnAudioManagerVolumeChangedAction onAudioManagerVolumeChanged;

    public delegate void OnAudioManagerPitchChangeAction(float newPitch, float lastPitch);
    public static event OnAudioManagerPitchChangeAction onAudioManagerPitchChanged;

    public delegate void OnSfxMutedAction();
    public static event OnSfxMutedAction onSfxMuted;

    public delegate void OnSfxUnmutedAction();
    public static event OnSfxUnmutedAction onSfxUnmuted;

    public delegate void OnSfxVolumeChangedAction(float sfxNewVolume, float sfxLastVolume);
    public static event OnSfxVolumeChangedAction onSfxVolumeChanged;

    public delegate void OnSfxPitchChangeAction(float sfxNewPitch, float sfxLastPitch);
    public static event OnSfxPitchChangeAction onSfxPitchChanged;

    public delegate void OnBgmMutedAction();
    public static event OnBgmMutedAction onBgmMuted;

    public delegate void OnBgmUnmutedAction();
    public static event OnBgmUnmutedAction onBgmUnmuted;

    public delegate void OnBgmVolumeChangedAction(float bgmNewVolume, float bgmLastVolume);
    public static event OnBgmVolumeChangedAction onBgmVolumeChanged;

    public delegate void OnBgmPitchChangedAction(float bgmNewPitch, float bgmLastPitch);
    public static event OnBgmPitchChangedAction onBgmPitchChanged;

    #endregion
    /// <summary>
    /// Lazily finds an existing manager in the scene when Awake has not yet stored one, and marks
    /// it to persist across scene loads.
    /// </summary>
    public static AudioManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AudioManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Setting either value raises the matching event and then sets or clears the mute flag on
    /// every effect and music source, even when the value does not change.
    /// </summary>
    public bool muted
    {
        get
        {
            return _muted;
        }
        set
        {
            _muted = value;
            if (value)
            {
                OnAudioManagerMutedInternalEvent();
            }
            else
            {
                OnAudioManagerUnmutedInternalEvent();
            }
        }
    }

    /// <summary>
    /// Stores the new master volume and rescales every effect and music source at once, so
    /// whichever master, effect or music setter was called last decides a source's volume.
    /// </summary>
    public float volume
    {
        get
        {
            return _volume;
        }
        set
        {
            float lastVolume = _volume;
            _volume = value;
            OnAudioManagerVolumeChangedInternalEvent(_volume, lastVolume);
        }
    }

    /// <summary>
    /// Works like volume, but scales each source's configured pitch.
    /// </summary>
    public float pitch
    {
        get
        {
            return _pitch;
        }
        set
        {
            float lastPitch = _pitch;
            _pitch = value;
            OnAudioManagerPitchChangedInternalEvent(_pitch, lastPitch);
        }
    }

    /// <summary>
    /// Only stores the flag and raises onSfxMuted or onSfxUnmuted; source mute flags stay as they
    /// are.
    /// </summary>
    public bool sfxIsMuted
    {
        get
        {
            return _sfxIsMuted;
        }
        set
        {
            _sfxIsMuted = value;
            if (value)
            {
                OnSfxMutedInternalEvent();
            }
            else
            {
                OnSfxUnmutedInternalEvent();
            }
        }
    }

    /// <summary>
    /// Rescales only effect sources, and master volume is not multiplied in.
    /// </summary>
    public float sfxVolume
    {
        get
        {
            return _sfxVolume;
        }
        set
        {
            float lastVolume = _sfxVolume;
            _sfxVolume = value;
            OnSfxVolumeChangedInternalEvent(_sfxVolume, lastVolume);
        }
    }

    public float sfxPitch
    {
        get
        {
            return _sfxPitch;
        }
        set
        {
            float lastPitch = _sfxPitch;
            _sfxPitch = value;
            OnSfxPitchChangedInternalEvent(_sfxPitch, lastPitch);
        }
    }


    /// <summary>
    /// Like sfxIsMuted, this only stores the flag and raises the music mute events.
    /// </summary>
    public bool bgmIsMuted
    {
        get
        {
            return _bgmIsMuted;
        }
        set
        {
            _bgmIsMuted = value;
            if (value)
            {
                OnBgmMutedInternalEvent();
            }
            else
            {
                OnBgmUnmutedInternalEvent();
            }
        }
    }

    public float bgmVolume
    {
        get
        {
            return _bgmVolume;
        }
        set
        {
            float lastVolume = _bgmVolume;
            _bgmVolume = value;
            OnBgmVolumeChangedInternalEvent(_bgmVolume, lastVolume);
        }
    }

    public float bgmPitch
    {
        get
        {
            return _bgmPitch;
        }
        set
        {
            float lastPitch = _bgmPitch;
            _bgmPitch = value;
            OnBgmPitchChangedInternalEvent(_bgmPitch, lastPitch);
        }
    }


    /// <summary>
    /// The first manager to wake becomes the instance and persists. Any later one destroys its own
    /// object and returns before building sources, so only the survivor owns the dictionaries.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            // Passing the component persists its whole GameObject, along with the child sources
            // parented to it.
            DontDestroyOnLoad(this);
            Debug.Log("Audio manager instance created.");
            OnAudioManagerInstanceCreatedInternalEvent();
        }
        else
        {
            if (this != _instance)
            {
                Destroy(this.gameObject);
                Debug.LogError("There is already another instance of audio manager.");
                return;
            }
        }
        // Sources must exist before scene activation looks them up by name. previousLoadedScene is
        // still 0 here, so scene 0 clips go through the deactivation pass first, which changes
        // nothing because no source is playing or enabled yet.
        InitializeSet(sfxList, _sfxDictionary, SFX_PREFIX);
        InitializeSet(bgmList, _bgmDictionary, BGM_PREFIX);
        ActivateSceneLoadedAudios(Application.loadedLevel);
        // Recorded so the next load can release this scene's audio.
        previousLoadedScene = Application.loadedLevel;
    }

    /// <summary>
    /// Unity calls this after each scene load with the new scene's build index.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        // A duplicate waiting for its destruction built no sources.
        if (this != _instance) return;
        ActivateSceneLoadedAudios(level);
        previousLoadedScene = level;
    }

    /// <summary>
    /// Activates all audios.
    /// </summary>
    public void ActivateAllAudios()
    {
        // Every source is enabled, and playOnAwake entries start unless already playing; other
        // entries stay silent.
        foreach (Audio sfx in sfxList)
        {
            GetSfx(sfx.name).gameObject.SetActive(true);
            if (sfx.audioOptions.playOnAwake)
            {
                PlaySfx(sfx.name);
            }
        }
        foreach (Audio bgm in bgmList)
        {
            GetBgm(bgm.name).gameObject.SetActive(true);
            if (bgm.audioOptions.playOnAwake)
            {
                PlayBgm(bgm.name);
            }
        }
    }

    /// <summary>
    /// Deactivates all audios
    /// </summary>
    public void DeactivateAllAudios()
    {
        // playOnAwake entries are only paused and stay enabled, while the rest are stopped and
        // disabled.
        foreach (Audio sfx in sfxList)
        {
            if (sfx.audioOptions.playOnAwake)
            {
                PauseSfx(sfx.name);
            }
            else
            {
                StopSfx(sfx.name);
                GetSfx(sfx.name).gameObject.SetActive(false);
            }
        }
        foreach (Audio bgm in bgmList)
        {
            if (bgm.audioOptions.playOnAwake)
            {
                PauseBgm(bgm.name);
            }
            else
            {
                StopBgm(bgm.name);
                GetBgm(bgm.name).gameObject.SetActive(false);
            }
        }
    }

    private void InitializeSet(List<Audio> list, Dictionary<string, AudioSource> dictionary, string prefix)
    {
        foreach (Audio clip in list)
        {
            // Each entry gets its own object named by prefix plus clip name, so an effect named
            // Click becomes SFX-Click.
            var sourceObject = new GameObject(prefix + clip.name);
            var source = sourceObject.AddComponent<AudioSource>();
            source.clip = clip.clip;
            var options = clip.audioOptions;
            source.volume = options.volume;
            source.loop = options.loop;
            source.playOnAwake = options.playOnAwake;
            source.pitch = options.pitch;
            source.priority = options.priority;
            // Keys are bare clip names; a repeated name makes Dictionary.Add throw, ending Awake
            // before the music set is built.
            dictionary.Add(clip.name, source);
            // Parenting to the manager lets the source survive scene loads along with it.
            sourceObject.transform.SetParent(transform);
            // Starts disabled until a scene that lists it activates it.
            sourceObject.SetActive(false);
        }
    }

    private void ActivateSceneAudios(int scene, List<Audio> list, System.Func<string, AudioSource> getAudio, System.Action<string> playAudio)
    {
        foreach (Audio clip in list)
        {
            // scenesUsed holds scene indices; an entry whose list omits the scene is left
            // untouched.
            if (clip.scenesUsed.Contains(scene))
            {
                getAudio(clip.name).gameObject.SetActive(true);
                if (clip.audioOptions.playOnAwake && !getAudio(clip.name).isPlaying)
                {
                    playAudio(clip.name);
                }
            }
        }
    }

    private void DesactivateSceneAudios(int scene, List<Audio> list, System.Func<string, AudioSource> getAudio, System.Action<string> stopAudio, System.Action<string> pauseAudio)
    {
        foreach (Audio clip in list)
        {
            if (clip.scenesUsed.Contains(scene))
            {
                // A clip listed for more than one scene is only paused and stays enabled, so it
                // keeps its position, while a clip used by this scene alone is stopped and
                // disabled. The pause happens even when the next scene does not use the clip.
                if (clip.scenesUsed.Count > 1)
                {
                    pauseAudio(clip.name);
                }
                else
                {
                    stopAudio(clip.name);
                    getAudio(clip.name).gameObject.SetActive(false);
                }
            }
        }
    }

    private void ActivateSceneLoadedAudios(int scene)
    {
        // Releasing the old scene before activating the new one lets a playOnAwake clip shared by
        // both be enabled and played again after its pause. Reloading the same scene stops and
        // disables its single-scene clips, then enables and restarts them.
        DesactivateSceneSfxs(previousLoadedScene);
        DesactivateSceneBgms(previousLoadedScene);
        ActivateSceneSfxs(scene);
        ActivateSceneBgms(scene);
    }

    private void ModifyAudioVolume(Dictionary<string, AudioSource> dictionary, float newVolume, float lastVolume, System.Func<string, Audio> getAudio)
    {
        foreach (var item in dictionary)
        {
            // Each source's volume becomes the new value times its configured volume divided by
            // DEFAULT_VOLUME: a configured 0.5 with a new value of 0.8 gives 0.4.
            var percenteage = getAudio(item.Key).audioOptions.volume / DEFAULT_VOLUME;
            item.Value.volume = newVolume * percenteage;
        }
    }

    private void ModifyAudioPitch(Dictionary<string, AudioSource> dictionary, float newPitch, float lastPitch, System.Func<string, Audio> getAudio)
    {
        foreach (var item in dictionary)
        {
            // Pitch follows the same rule: a configured 1.2 with a new pitch of 0.5 gives 0.6.
            var percenteage = getAudio(item.Key).audioOptions.pitch / DEFAULT_PITCH;
            item.Value.pitch = newPitch * percenteage;
        }
    }

    // ===========================================================================================================
    // ======================================SOUND==============================================================
    // ===========================================================================================================
    public void MuteAllSfx()
    {
        // Sets the mute flag on each effect source without changing sfxIsMuted or raising events.
        foreach (Audio audio in sfxList)
        {
            GetSfx(audio.name).mute = true;
        }
    }

    public void UnmuteAllSfx()
    {
        foreach (Audio audio in sfxList)
        {
            GetSfx(audio.name).mute = false;
        }
    }

    public void ActivateSceneSfxs(int scene)
    {
        ActivateSceneAudios(scene, sfxList, GetSfx, PlaySfx);
    }

    public void DesactivateSceneSfxs(int scene)
    {
        DesactivateSceneAudios(scene, sfxList, GetSfx, StopSfx, PauseSfx);
    }

    /// <summary>
    /// Unknown names log an error and return null. The play, pause, stop and time helpers test that
    /// result through Unity's object truthiness, so they do nothing or return 0 for such names, and
    /// each repeated lookup logs again.
    /// </summary>
    public AudioSource GetSfx(string name)
    {
        if (_sfxDictionary.ContainsKey(name))
        {
            return _sfxDictionary[name];
        }
        Debug.LogError("Sfx " + name + " does not exists.");
        return null;
    }

    public AudioClip GetSfxClip(string name)
    {
        return GetSfx(name) ? GetSfx(name).clip : null;
    }

    /// <summary>
    /// Linear search over the configured entries, used to read configuration rather than the live
    /// source.
    /// </summary>
    public Audio getSfxAudio(string name)
    {
        foreach (Audio audio in sfxList)
        {
            if (audio.name.Equals(name))
            {
                return audio;
            }
        }
        Debug.LogError("Sfx " + name + " does not exists.");
        return null;
    }

    public void PlaySfx(string name)
    {
        // Play is skipped when the source is already playing, so calling it twice does not restart
        // the sound.
        if (GetSfx(name) && !SfxIsPlaying(name))
        {
            GetSfx(name).Play();
        }
    }

    public bool SfxIsPlaying(string name)
    {
        // Unknown names count as not playing.
        return GetSfx(name) && GetSfx(name).isPlaying;
    }

    public void PauseSfx(string name)
    {
        // Pause and stop act only on a playing source, so both do nothing on silent or unknown
        // names.
        if (GetSfx(name) && SfxIsPlaying(name))
        {
            GetSfx(name).Pause();
        }
    }

    public void StopSfx(string name)
    {
        if (GetSfx(name) && SfxIsPlaying(name))
        {
            GetSfx(name).Stop();
        }
    }

    public float GetSfxActualTime(string name)
    {
        // Returns the playback position in seconds, or 0 for an unknown name.
        return GetSfx(name) ? GetSfx(name).time : 0;
    }

    // ===========================================================================================================
    // ===========================================================================================================


    // ===========================================================================================================
    // ======================================BACKGROUND MUSIC=====================================================
    // ===========================================================================================================
    public void MuteAllBgm()
    {
        // Mirrors MuteAllSfx for music sources; bgmIsMuted is neither read nor changed.
        foreach (Audio audio in bgmList)
        {
            GetBgm(audio.name).mute = true;
        }
    }

    public void UnmuteAllBgm()
    {
        foreach (Audio audio in bgmList)
        {
            GetBgm(audio.name).mute = false;
        }
    }

    public void ActivateSceneBgms(int scene)
    {
        ActivateSceneAudios(scene, bgmList, GetBgm, PlayBgm);
    }

    public void DesactivateSceneBgms(int scene)
    {
        DesactivateSceneAudios(scene, bgmList, GetBgm, StopBgm, PauseBgm);
    }

    /// <summary>
    /// Same lookup and error rule as GetSfx, for music.
    /// </summary>
    public AudioSource GetBgm(string name)
    {
        if (_bgmDictionary.ContainsKey(name))
        {
            return _bgmDictionary[name];
        }
        Debug.LogError("Bgm " + name + " does not exists.");
        return null;
    }

    public AudioClip GetBgmClip(string name)
    {
        return GetBgm(name) ? GetBgm(name).clip : null;
    }

    public Audio getBgmAudio(string name)
    {
        foreach (Audio audio in bgmList)
        {
            if (audio.name.Equals(name))
            {
                return audio;
            }
        }
        Debug.LogError("Bgm " + name + " does not exists.");
        return null;
    }
    
    public void PlayBgm(string name)
    {
        if (GetBgm(name) && !BgmIsPlaying(name))
        {
            GetBgm(name).Play();
        }
    }

    public bool BgmIsPlaying(string name)
    {
        return GetBgm(name) && GetBgm(name).isPlaying;
    }

    public void PauseBgm(string name)
    {
        if (GetBgm(name) && BgmIsPlaying(name))
        {
            GetBgm(name).Pause();
        }
    }

    public void StopBgm(string name)
    {
        if (GetBgm(name) && BgmIsPlaying(name))
        {
            GetBgm(name).Stop();
        }
    }

    public float GetBgmActualTime(string name)
    {
        return GetBgm(name) ? GetBgm(name).time : 0;
    }

    // ===========================================================================================================
    // ===========================================================================================================

    private void OnAudioManagerInstanceCreatedInternalEvent()
    {
        // Raised only for the first manager, from Awake, before any sources exist; the lazy getter
        // path does not raise it.
        if (onAudioManagerInstanceCreated != null)
        {
            onAudioManagerInstanceCreated();
        }
    }

    private void OnAudioManagerMutedInternalEvent()
    {
        // Listeners run before the sources are muted, so a handler that reads a source's mute flag
        // still sees the old state.
        if (onAudioManagerMuted != null)
        {
            onAudioManagerMuted();
        }
        MuteAllSfx();
        MuteAllBgm();
    }

    private void OnAudioManagerUnmutedInternalEvent()
    {
        // Unmuting uses the same order: the event first, then every source is unmuted.
        if (onAudioManagerUnmuted != null)
        {
            onAudioManagerUnmuted();
        }
        UnmuteAllSfx();
        UnmuteAllBgm();
    }

    private void OnAudioManagerVolumeChangedInternalEvent(float newVolume, float lastVolume)
    {
        // Sources are rescaled before listeners are told, the reverse of the mute order, so
        // handlers already see the new source volumes.
        ModifyAudioVolume(_sfxDictionary, newVolume, lastVolume, getSfxAudio);
        ModifyAudioVolume(_bgmDictionary, newVolume, lastVolume, getBgmAudio);
        if (onAudioManagerVolumeChanged != null)
        {
            onAudioManagerVolumeChanged(newVolume, lastVolume);
        }
    }

    private void OnAudioManagerPitchChangedInternalEvent(float newPitch, float lastPitch)
    {
        // Pitch follows the same rescale-then-notify order.
        ModifyAudioPitch(_sfxDictionary, newPitch, lastPitch, getSfxAudio);
        ModifyAudioPitch(_bgmDictionary, newPitch, lastPitch, getBgmAudio);
        if (onAudioManagerPitchChanged != null)
        {
            onAudioManagerPitchChanged(newPitch, lastPitch);
        }
    }

    private void OnSfxMutedInternalEvent()
    {
        if (onSfxMuted != null)
        {
            onSfxMuted();
        }
    }

    private void OnSfxUnmutedInternalEvent()
    {
        if (onSfxUnmuted != null)
        {
            onSfxUnmuted();
        }
    }

    private void OnSfxVolumeChangedInternalEvent(float sfxNewVolume, float sfxLastVolume)
    {
        // Only effect sources are touched; music keeps whatever the last master or music change
        // set.
        ModifyAudioVolume(_sfxDictionary, sfxNewVolume, sfxLastVolume, getSfxAudio);
        if (onSfxVolumeChanged != null)
        {
            onSfxVolumeChanged(sfxNewVolume, sfxLastVolume);
        }
    }

    private void OnSfxPitchChangedInternalEvent(float sfxNewPitch, float sfxLastPitch)
    {
        ModifyAudioPitch(_sfxDictionary, sfxNewPitch, sfxLastPitch, getSfxAudio);
        if (onSfxPitchChanged != null)
        {
            onSfxPitchChanged(sfxNewPitch, sfxLastPitch);
        }
    }

    private void OnBgmMutedInternalEvent()
    {
        if (onBgmMuted != null)
        {
            onBgmMuted();
        }
    }

    private void OnBgmUnmutedInternalEvent()
    {
        if (onBgmUnmuted != null)
        {
            onBgmUnmuted();
        }
    }

    private void OnBgmVolumeChangedInternalEvent(float bgmNewVolume, float bgmLastVolume)
    {
        // Only music sources are touched.
        ModifyAudioVolume(_bgmDictionary, bgmNewVolume, bgmLastVolume, getBgmAudio);
        if (onBgmVolumeChanged != null)
        {
            onBgmVolumeChanged(bgmNewVolume, bgmLastVolume);
        }
    }

    private void OnBgmPitchChangedInternalEvent(float bgmNewPitch, float bgmLastPitch)
    {
        ModifyAudioPitch(_bgmDictionary, bgmNewPitch, bgmLastPitch, getBgmAudio);
        if (onBgmPitchChanged != null)
        {
            onBgmPitchChanged(bgmNewPitch, bgmLastPitch);
        }
    }

    /// <summary>
    /// Configured volumes and pitches are divided by these when rescaling, so a configured value of
    /// 1 follows the manager value exactly.
    /// </summary>
    public const float DEFAULT_VOLUME = 1; //Default volume of audiomanager
    public const float DEFAULT_PITCH = 1f; //Default sound of audio mannager
    public const bool DEFAULT_MUTE_STATE = false; //Default mute state of audio manager
    /// <summary>
    /// Prefixes only the child object's name; dictionary keys use the bare clip name.
    /// </summary>
    public const string SFX_PREFIX = "SFX-"; //Fixed prefix when instantiates a sfx
    public const string BGM_PREFIX = "BGM-"; //Fixed prefix when instantiates a bgm

    /// <summary>
    /// Set by the first Awake or by the lazy getter; a duplicate compares itself with it to decide
    /// whether to destroy itself.
    /// </summary>
    private static AudioManager _instance; //Local variable for instance
    /// <summary>
    /// Starts at 0 and is updated after every activation pass.
    /// </summary>
    private int previousLoadedScene; //local variable for previous loaded scene
    private bool _muted = DEFAULT_MUTE_STATE; // Local boolean to know if the AudioManager is muted
    private bool _sfxIsMuted = false; // Local boolean to know if the SFXs is muted
    private bool _bgmIsMuted = false; // Local boolean to know if the BGMs is muted

    [Range(0, 1)]
    private float _volume = DEFAULT_VOLUME; // Local float for the audio's volume
    [Range(-3, 3)]
    private float _pitch = DEFAULT_PITCH; // Local float for the audio's pitch

    /**List of sfx*/
    public List<Audio> sfxList = new List<Audio>();
    /**Dictionary of sfx*/
    private Dictionary<string, AudioSource> _sfxDictionary = new Dictionary<string, AudioSource>();
    /**Volume of the sfx*/
    [Range(0, 1)]
    private float _sfxVolume = 1;
    /**Pitch of the sfx*/
    [Range(0, 1)]
    private float _sfxPitch = 1;


    /**List of bgm*/
    public List<Audio> bgmList = new List<Audio>();
    /**Dictionary of bgm*/
    private Dictionary<string, AudioSource> _bgmDictionary = new Dictionary<string, AudioSource>();
    /**Volume of the bgm*/
    [Range(0, 1)]
    private float _bgmVolume = 1;
    /**Pitch of the bgm*/
    [Range(0, 1)]
    private float _bgmPitch = 1;


}
