using UnityEngine;

/// <summary>
/// Awake and Start also run in the editor here. OnDrawGizmos sets Instance again when it is null,
/// such as after a scene reload in edit mode.
/// </summary>
[ExecuteInEditMode]
public class SceneCameraAligner : MonoBehaviour 
{	
	public static SceneCameraAligner Instance;
	
	public SafeFrame safeFrame;//The safeframe, important to display
	
	//The size of the orthographic camera
	public float orthoSize = 1000;
	
	//The position offset, for giving the camera a different focus rather than the safe frame object
	public Vector3 targetOffset = new Vector3(0,0,10);
	
	public Vector3 localOffset = new Vector3(0,0,-10);
	
	//The target to align the camera towards
	[HideInInspector]
	public GameObject alignTarget;
	
	public Rect forcedCameraRect = new Rect(0,0,1050,700);
	
	public bool forceCameraSizeInEditor = true;
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start()
	{
		Instance = this;
	}
	
	void OnDrawGizmos()
	{
		if(Instance == null)//Just in case
		{
			Instance = this;
		}
	}
}
