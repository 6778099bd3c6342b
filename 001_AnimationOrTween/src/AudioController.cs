using UnityEngine;
using System.Collections.Generic;

public class AudioController : MonoBehaviour
{
	private const string MusicVolumePrefsKey = "musicVolume";
	private const string SFXVolumePrefsKey = "sfxVolume";
	
	// Dictionary of currently playing sounds that are using no overlap, so we can avoid multiples
	private static Dictionary<string, GameObject> currentlyPlayingSounds = new Dictionary<string, GameObject>();
	
    /// <summary>
    /// Stored music volume is half the value passed in, so a slider at 1 saves 0.5; the getter
    /// returns that stored half value, and reading then writing it back halves it again.
    /// </summary>
    public float MusicVolume
	{
		get
		{
			// Lazily loaded from prefs on first read; the default 0.5 matches what a setter call
			// with 1 would store.
			if (musicVolume == null)
			{
				musicVolume = PlayerPrefs.GetFloat(MusicVolumePrefsKey, 0.5f);
			}
			return musicVolume.Value;
		}
		set
		{
			// Scaling happens before clamping, so inputs up to 2 map into 0..1; for example 1.5
			// becomes 0.75.
			musicVolume = Mathf.Clamp01(0.5f * value);
			PlayerPrefs.SetFloat(MusicVolumePrefsKey, musicVolume.Value);
			if (musicSource != null)
			{
				musicSource.volume = musicVolume.Value;
			}
		}
	}
	
	public float SFXVolume
	{
		get
		{
			if (sfxVolume == null)
			{
				sfxVolume = PlayerPrefs.GetFloat(SFXVolumePrefsKey, 1f);
			}
			return sfxVolume.Value;
		}
		set
		{
			// Effects volume is saved unscaled and also pushed to every registered ambient source
			// at once.
			sfxVolume = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat(SFXVolumePrefsKey, sfxVolume.Value);
			SetAmbientSourcesVolume(sfxVolume.Value);
		}
	}
	
	private void SetAmbientSourcesVolume(float volume)
	{
		// Entries can be destroyed sources still in the list, so null ones are skipped rather than
		// removed.
		foreach (AudioSource source in ambientSources)
		{
			if (source != null)
			{
				source.volume = volume;
			}
		}
	}
	
	
	private AudioSource musicSource;
	private List<AudioSource> ambientSources = new List<AudioSource>();
	private float? musicVolume;
	private float? sfxVolume;
	
	private static AudioController instance;
    public static AudioController Instance
    {
        get { return instance; }
    }
	
	
    
    private void Awake()
    {
    	instance = this;
    	DontDestroyOnLoad(gameObject);
    }
	
	/// <summary>
	/// Registering any track reapplies both volumes, so a music source gets the current volume as
	/// soon as it appears.
	/// </summary>
	public void RegisterAudioTrack(AudioType type, AudioSource source)
	{
		if (type == AudioType.Music)
		{
			musicSource = source;
		}
		else if (type == AudioType.Ambient)
		{
			ambientSources.Add(source);
		}
		ApplyVolumes();
	}
	
	/// <summary>
	/// Only ambient sources are tracked in a list; a music source stays referenced until another
	/// one replaces it.
	/// </summary>
	public void UnregisterAudioTrack(AudioType type, AudioSource source)
	{
		if (type == AudioType.Ambient)
		{
			ambientSources.Remove(source);
		}
	}
	
	private void ApplyVolumes()
	{
		if (musicSource != null)
		{
			musicSource.volume = this.MusicVolume;
		}

		SetAmbientSourcesVolume(this.SFXVolume);
	}
	
	// temporarily set the music volume without updating the prefs
	public void SetTemporaryMusicVolume(float volume)
	{
		musicVolume = Mathf.Clamp01(volume);
		if (musicSource != null)
		{
			musicSource.volume = musicVolume.Value;
		}
	}
	
	public void RestoreMusicVolume()
	{
		// reload the music volume from prefs, discarding our temporary change
		musicVolume = PlayerPrefs.GetFloat(MusicVolumePrefsKey, 0.5f);
		if (musicSource != null)
		{
			musicSource.volume = musicVolume.Value;
		}
	}
	
	public static void MuteVolume(bool mute)
    {
        // Affects the global listener, independent of the music and effects settings.
        AudioListener.volume = mute ? 0 : 1;
    }
	
	/// <summary>
	/// Play an sfx clip
	/// </summary>
	public static GameObject PlaySfxClip(AudioClip clip, Transform parentTransform, Vector3 localOffset, float volumeMultiplier = 1.0f, bool useRandomPitch = false)
	{
		if (clip == null)
		{
			Debug.LogError("passed null clip into PlaySfxClip");
			return null;
		}
		GameObject obj = new GameObject("one shot audio " + clip.name);
		obj.transform.parent = parentTransform;
		obj.transform.localPosition = localOffset;
		AudioSource source = obj.AddComponent<AudioSource>();
		// Without a controller instance the multiplier alone is used as the volume, ignoring saved
		// settings.
		if (Instance != null)
		{
			source.volume = Instance.SFXVolume * volumeMultiplier;
		}
		else
		{
			source.volume = volumeMultiplier;
		}
		source.minDistance = 10;
		source.maxDistance = 100;
		source.clip = clip;
		source.loop = false;
		source.panLevel = 0.5f;
		source.pitch = useRandomPitch ? Random.Range (0.9f, 1.1f) : 1;
		
		source.Play();
		// Half a second beyond the clip length so the tail is not cut off; random pitch below 1
		// can still stretch playback past this.
		Destroy(obj, clip.length + 0.5f);
		return obj;
	}

	/// <summary>
	/// Play an sfx clip on picker (position is then local to it) or, when picker is null, at a world
	/// position. The pitch is randomised with the given odds, and onlyIfNotPlaying skips a clip that
	/// is already playing.
	/// </summary>
	public static GameObject PlaySfxClip(AudioClip clip, Component picker, Vector3 position, float oddsOfPitchUp, bool onlyIfNotPlaying)
	{
		Transform parentTransform = picker != null ? picker.transform : null;
		bool useRandomPitch = Random.value < oddsOfPitchUp;
		if (onlyIfNotPlaying)
		{
			return PlaySfxClipNoOverlap(PreventMode.PREVENT_NEW, clip, parentTransform, position, 1.0f, useRandomPitch);
		}
		return PlaySfxClip(clip, parentTransform, position, 1.0f, useRandomPitch);
	}

	public static GameObject PlayUiClip(AudioClip clip, float volume = 1.0f)
	{
		if (clip == null)
		{
			Debug.LogWarning("passed null clip into PlayUiClip");
			return null;
		}
		GameObject obj = new GameObject("one shot UI audio " + clip.name);
		AudioSource source = obj.AddComponent<AudioSource>();
		if (Instance != null)
		{
			source.volume = volume * Instance.SFXVolume;
		}
		else
		{
			source.volume = volume;
		}
		source.clip = clip;
		source.loop = false;
		source.panLevel = 0;
		source.pitch = 1;
		
		source.Play();
		Destroy(obj, clip.length + 0.5f);
		return obj;
	}
	
	/// <summary>
	/// play a clip that plays over a period of time until the clip auto-destroys itself
	/// </summary>
	public static GameObject PlayUiClipLoop(AudioClip clip, float length)
	{
		if (clip == null)
		{
			Debug.LogError("passed null clip into PlayUiClip");
			return null;
		}
		GameObject obj = new GameObject("one shot UI audio " + clip.name);
		AudioSource source = obj.AddComponent<AudioSource>();
		if (Instance != null)
		{
			source.volume = Instance.SFXVolume;
		}
		else
		{
			source.volume = 1.0f;
		}
		source.clip = clip;
		source.loop = true;
		source.panLevel = 0;
		source.pitch = 1;
		
		source.Play();
		// Destroyed after the given length rather than the clip length, since the source loops.
		Destroy(obj, length);
		return obj;
	}
	
	/// <summary>
	/// Play an sfx clip that will stop an existing clip playing or prevent it from playing based on the mode
	/// </summary>
	/// <param name="mode">Whether to destroy an existing clip or prevent a new one from playing if the clip is already playing</param>
	public static GameObject PlaySfxClipNoOverlap(PreventMode mode, AudioClip clip, Transform parentTransform, Vector3 localOffset, float volumeMultiplier = 1.0f, bool useRandomPitch = false)
	{
		if (clip == null)
		{
			Debug.LogError("passed null clip into PlaySfxClipNoOverlap");
			return null;
		}
		GameObject currentObject = null;
		// A key whose object has already been destroyed counts as not playing, so stale entries
		// are overwritten.
		bool alreadyPlaying = currentlyPlayingSounds.TryGetValue(clip.name, out currentObject) && currentObject != null;
		if (alreadyPlaying)
		{
			if (mode == PreventMode.PREVENT_NEW)
			{
				// already playing, return
				return null;
			}
			else
			{
				// stop the current clip
				Destroy(currentObject);
			}
		}
		
		// Entries are keyed by clip name, so different clips sharing a name block or cancel each
		// other.
		GameObject obj = PlaySfxClip(clip, parentTransform, localOffset, volumeMultiplier, useRandomPitch);
		
		currentlyPlayingSounds[clip.name] = obj;
		
		return obj;
	}
	
	public enum PreventMode
	{
		CANCEL_PLAYING,
		PREVENT_NEW
	}
}
