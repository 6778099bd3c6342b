/*
 * Each frame, turns this object to face the camera's forward direction flattened onto the ground
 * plane, ignoring camera pitch.
 */
using UnityEngine;

public class PlayerAudioListener : MonoBehaviour
{
    
    private Transform cachedTransform;

    private void Awake()
    {
        this.cachedTransform = this.transform;
    }


	private void Update ()
	{
        if(CameraController.Instance == null) return;
        // With the camera's right at (1,0,0), the cross product gives (0,0,-1), so negating it
        // yields forward (0,0,1).
        this.cachedTransform.forward = -1f * Vector3.Cross(Vector3.up, CameraController.Instance.transform.right);

	}
}
