using UnityEngine;


/// <summary>
/// Request the camera to do a cool shake
/// The camera might see who requested the shake (that's why it's in a component)
/// </summary>
public sealed class CameraShakeRequester : MonoBehaviour {
	[SerializeField]
	private float delay = 0;
	[SerializeField]
	private float intensity = .5f;
	[SerializeField]
	private float time = .15f;
	
	// Use this for initialization
	void Start () {
		// Without a camera the shake request is silently skipped.
		if (CameraController.Instance != null)
		{
			CameraController.Instance.StartCameraShake(this.gameObject, intensity, time, delay);
		}
	}
	

}
