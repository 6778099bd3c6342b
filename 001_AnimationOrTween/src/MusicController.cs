/*
 * Plays music clips loaded with Resources.Load under Music/ by crossfading between two audio
 * sources. PlayMusicTrackNamed starts a coroutine that ignores a request for the track already
 * playing or already being faded to. Otherwise it waits for any running crossfade, fades the main
 * source out while fading the alternate in over crossFadeTime, and then swaps which source is
 * main. isCrossFading and crossFadeToClipName are shared by these coroutines so only one crossfade
 * runs at a time.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoBehaviour
{
    private static MusicController instance;
    public static MusicController Instance
    {
        get { return instance; }
    }

    [SerializeField]
    private AudioSource audioSource1, audioSource2;

    [SerializeField]
    private float crossFadeTime = 1.0f;

    private string currentlyPlayingClipName;

    private AudioSource currentMainAudioSource;
    /// <summary>
    /// Returns whichever of the two sources isn't main. A null or unknown main source falls back to
    /// audioSource2.
    /// </summary>
    private AudioSource currentAlternateAudioSource
    {
        get
        {
            if (currentMainAudioSource == null)
            {
                return audioSource2;
            }

            if(currentMainAudioSource == audioSource1)
            {
                return audioSource2;
            }

            if(currentMainAudioSource == audioSource2)
            {
                return audioSource1;
            }

            Debug.LogWarning("current main audio source is an unknown audio source! " + currentMainAudioSource.name, currentMainAudioSource);
            return audioSource2;
        }
    }

    private bool isCrossFading;
    private string crossFadeToClipName;

    private void Awake()
    {
        // A second instance disables itself and leaves the first one as the singleton.
        if (instance != null)
        {
            Debug.LogWarning("multiple instances of MusicController found, disabling this one", this);
            enabled = false;
            return;
        }

        instance = this;

        // The swap logic needs two distinct sources, but a missing or shared source is only logged
        // here.
        if (audioSource1 == null || audioSource2 == null || audioSource1 == audioSource2)
        {
            Debug.LogError("Music controller audio sources need to be hooked up correctly");
        }

        currentMainAudioSource = audioSource1;
    }

    private void Start()
    {
        AudioController.Instance.RegisterAudioTrack(AudioType.Music, audio);
    }

    public void PlayMusicTrackNamed(string clipName)
    {
        if (GameController.Instance.Listener.IsDebugLogEnabled == true)
        {
            Debug.Log("requesting music track " + clipName);
        }
        StartCoroutine(SwitchToAudioClipNamed(clipName));
    }

    /// <summary>
    /// Typically you wont need to call this, but this has you refresh the current track volume based on player options.
    /// Will not affect tracks that are getting faded in/out.
    /// </summary>
    public void UpdateMusicTrackVolume()
    {
        // This is skipped during a crossfade because the fade loops set the volume every frame.
        if(currentMainAudioSource != null && isCrossFading == false)
        {
            currentMainAudioSource.volume = AudioController.Instance.MusicVolume;
        }
    }

    IEnumerator SilenceAudioSource(AudioSource source)
    {
        if (source == null)
        {
            Debug.LogWarning("null audio source passed into SilenceAudioSource", this);
            yield break;
        }

        float timer = 0;
        while (timer < crossFadeTime)
        {
            // Volume falls linearly. With crossFadeTime 1 and 0.25 s elapsed, the source plays at
            // 75% of MusicVolume.
            float relativeVolume = 1.0f - (timer / crossFadeTime);
            source.volume = AudioController.Instance.MusicVolume * relativeVolume;
            timer += Time.deltaTime;
            yield return null;
        }

        source.volume = 0;
        // Clearing the clip and stopping leaves the source idle, ready to be used as the alternate
        // next time.
        source.clip = null;
        source.Stop();

        yield break;
    }

    IEnumerator StartAudioSource(AudioSource source, string clipName)
    {
        if (source == null)
        {
            Debug.LogWarning("null audio source passed into StartAudioSource", this);
            yield break;
        }

        // If no clip is supplied, stay silent (mostly for preventing unecessary warnings when testing with a single sound and when trying to turn sound off in AC)
        if (string.IsNullOrEmpty(clipName))
        {
            yield break;
        }

        AudioClip clip = Resources.Load("Music/" + clipName, typeof(AudioClip)) as AudioClip;
        if (clip == null)
        {
            Debug.LogError("Failed to load audio clip named " + clipName);
            yield break;
        }

        // The source starts at zero volume before Play so the first frame isn't heard at full
        // volume.
        source.volume = 0;
        source.clip = clip;
        source.Play();

        float timer = 0;
        while (timer < crossFadeTime)
        {
            float relativeVolume = (timer / crossFadeTime);
            source.volume = AudioController.Instance.MusicVolume * relativeVolume;
            timer += Time.deltaTime;
            yield return null;
        }

        // Full volume is set after the loop because the last step inside it ends just below 1.
        source.volume = AudioController.Instance.MusicVolume;

        yield break;
    }

    IEnumerator SwitchToAudioClipNamed(string clipName)
    {
        // If this clip is currently playing, we dont need to do anything (already at correct volume, assuming player hasnt changed prefs)
        if (isCrossFading == false)
        {
            if (clipName == currentlyPlayingClipName)
            {
                yield break;
            }
        }
        else
        {
            if(clipName == crossFadeToClipName)
            {
                yield break;
            }
        }

        // wait for any pending crossfading to complete before starting the new clip
        while (isCrossFading == true)
        {       
            // Requests that arrive during a crossfade wait here. When isCrossFading clears, the
            // first waiter to resume sets it again, and the others keep waiting.
            yield return null;
        }

        isCrossFading = true;
        crossFadeToClipName = clipName;

        Coroutine stoppingCo = StartCoroutine(SilenceAudioSource(currentMainAudioSource));
        Coroutine startingCo = StartCoroutine(StartAudioSource(currentAlternateAudioSource, clipName));

        // Waiting on both coroutines means the state below changes only after both the fade-out
        // and the fade-in have finished.
        yield return stoppingCo;
        yield return startingCo;


        currentlyPlayingClipName = clipName;
        // currentAlternateAudioSource is read while main is still the old source, so main flips to
        // the source that was just faded in.
        currentMainAudioSource = currentAlternateAudioSource;
        isCrossFading = false;
        crossFadeToClipName = null;
        yield return null;
    }
}
