/*
 * On Start, requests the clipName track from MusicController, and does nothing when no controller
 * exists.
 */
using UnityEngine;

public class MusicTrackRequester : MonoBehaviour
{
	[HideInInspector]
	public string clipName;
	
	private void Start ()
	{
        if (MusicController.Instance == null)
        {
            return;
        }

	    MusicController.Instance.PlayMusicTrackNamed(clipName);
	}
}
