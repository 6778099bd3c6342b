/*
 * Keeps this object over a target in UI space: SetTargetObject stores the target and picks cameras
 * for its layer and the UI layer, then FollowPos projects a point through the world camera to
 * screen and back through the UI camera. Awake must run first, since it sets cachedTransform.
 */
using UnityEngine;

public class ScreenspaceObjectFollower : MonoBehaviour
{
	private Camera worldCam;
	private Camera uiCam;
	
	//we use local vars for speed.
	//wait till Awake to obtain vars
	protected Transform cachedTransform;
	private Transform targetObjectTransform;

	private GameObject targetObject;
	public Vector3 WorldOffset { get; set; }

	public void SetTargetObject(GameObject value)
	{
		targetObject = value;
		targetObjectTransform = targetObject.transform;
			
		worldCam = NGUITools.FindCameraForLayer( targetObject.layer );
		uiCam = NGUITools.FindCameraForLayer ( GameController.Instance.UIManager.gameObject.layer);
		FollowTarget();
	}

	protected virtual Bounds TargetBounds { get { return new Bounds( cachedTransform.position, Vector3.one ); } }

	void Awake()
	{
		cachedTransform = transform;
	}

	public void FollowTarget()
	{
		if (targetObject == null)
			return;

		Vector3 objPos = targetObjectTransform.position;
		// Default bounds are a unit cube at this object's own position, so y becomes this object's
		// y plus 1.
		objPos.y = TargetBounds.max.y + 0.5f;

		FollowPos(objPos);
	}

	public void FollowPos(Vector3 pos)
	{
		Vector3 worldToScreen = worldCam.WorldToScreenPoint(pos + WorldOffset);
		// Depth 1 sets the point one unit in front of the UI camera.
		cachedTransform.position = uiCam.ScreenToWorldPoint(new Vector3(worldToScreen.x, worldToScreen.y, 1));
		cachedTransform.rotation = Quaternion.identity;
	}
}
