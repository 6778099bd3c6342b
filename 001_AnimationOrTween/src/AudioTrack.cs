/*
 * On Awake, registers this GameObject's AudioSource with AudioController under the serialized
 * type, and unregisters it on destroy.
 */
using UnityEngine;

public class AudioTrack : MonoBehaviour
{
	[SerializeField] AudioType type;
	
	// Use this for initialization
	void Awake ()
	{
		// Needs AudioController.Instance to be set already, so the controller's Awake must have
		// run first.
		AudioController.Instance.RegisterAudioTrack(type, GetComponent<AudioSource>());
	}
	
	
	void OnDestroy()
	{
		AudioController.Instance.UnregisterAudioTrack(type, GetComponent<AudioSource>());
	}
}
