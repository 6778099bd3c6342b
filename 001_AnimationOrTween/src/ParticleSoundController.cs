/*
 * Plays an optional one-shot clip at this object's position on Start and another on destroy. Both
 * go through AudioController with PREVENT_NEW, and a null clip is skipped.
 */
using UnityEngine;

/*
== ParticleSoundController ==
This component plays a given sound on some conditions.
*/
public class ParticleSoundController : MonoBehaviour
{
	[SerializeField]
    private AudioClip startOneShotClip;

    [SerializeField]
    private AudioClip onDestroyOneShotClip;

	void Start()
	{
        PlayClip(startOneShotClip);
	}

    private void OnDestroy()
    {
        PlayClip(onDestroyOneShotClip);
    }

    private void PlayClip(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }
        AudioController.PlaySfxClipNoOverlap(AudioController.PreventMode.PREVENT_NEW, clip, null, transform.position, 1f, false);
    }
}
