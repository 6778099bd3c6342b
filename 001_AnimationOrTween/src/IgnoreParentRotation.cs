using UnityEngine;


/// <summary>
/// Keeps the world rotation this object had at Start, so parent rotation never turns it.
/// </summary>
public class IgnoreParentRotation : MonoBehaviour {

	Quaternion startWorldRotation;
	Transform cachedTransform;

	// Use this for initialization
	void Start () {

		this.cachedTransform = transform;
		startWorldRotation = this.cachedTransform.rotation;
	}
	
	// Update is called once per frame
	void LateUpdate()
	{
		this.cachedTransform.rotation = startWorldRotation;
	}
}
