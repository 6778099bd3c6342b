using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Two-finger zoom of a scroll view's content, scaling the bounds widget about the point between
/// the fingers.
/// </summary>
public class PinchZoom : MonoBehaviour
{
	#region Constants
    /// <summary>
    /// Only the first two touches are tracked; further fingers are ignored until one is lifted.
    /// </summary>
    private const int maxTouchCount = 2;
	
	private const float maxScale = 2f;
	#endregion
	
	#region Fields
	//scrollview panel that holds the scroll bounds (not clickable)
	[SerializeField]
	private UIPanel panel;
	//the background bounds of the scrollview that defines how much empty space
	//is in the map (outside of the actual dimensions, outside of frustrum)
	[SerializeField]
	private UIWidget bounds;
	private UIScrollView scrollview;
	
	private UICamera cachedGuiCamera;
	
    private List<int> touchIds = new List<int>();
	
    private Vector3? fixedCentroidMapSpacePos = null;	
	
	//saved initial two touch distance for fingers that have just come down in Zoom phase
	//these will be used to multiplicatively adjust zoom
	private float cachedInitialTouchDistance;
	//saved zoom at time of entering zoom mode since the adjustments are all multiplicative
	private float cachedStartScale;
	
	//the current zoom target that we want to set the scale to
    private float targetScale;
	/// <summary>
	/// Minumum zoom allowed depending on current bounds and panel sizes. This changes size of buildings
	/// that can be zoomed out to each map. When you zoom out, you reveal more bounds to the surrounding
	/// panel mask.
	/// </summary>
	private float minScale = maxScale;
	/// <summary>
	/// Whether the current pinch has cached its starting touch distance, scale and centroid.
	/// </summary>
	private bool ZoomInitialized
	{get; set;}
	/// <summary>
	/// The first press after the map is shown is discarded, so a touch left over from the scene
	/// change doesn't start a zoom.
	/// </summary>
	private bool FirstTouch
	{get;set;}
	#endregion
	
	#region Properties
	/// <summary>
	/// Because zooming art objects in the scene is itself a scale operation, caching the zoom parameter
	/// will make it easy to traverse different objects for dimensions. Instead of switching cases 
	/// depending on which zoom each object targets, we can have a single zoom property.
	/// Callers are not expected to clamp themselves.
	/// </summary>
	private float TargetScale
	{
	    get { return this.targetScale; }
	    set { 
				// Every write goes through this clamp, so scale stays between minScale and 2.
				this.targetScale = Mathf.Clamp(value,minScale,maxScale); 
		}
	}
	
    private Vector3 TargetScaleVector3
    {
        get { return new Vector3(TargetScale, TargetScale, TargetScale); }
    }
	
	private Transform cachedTransform
	{
		get; set;
	}
		
	#endregion
	
	#region Events
	/// <summary>
	/// Action callback
	/// </summary>
	private event System.Action onPinchStart;
	#endregion
	
	#region Public methods
	/// <summary>
	/// Alias and wrapper for event subscriptions (to keep event semantics locked to this class).
	/// </summary>
	public void SetCallback(System.Action pinchStart)
	{
		this.onPinchStart = pinchStart;
	}
	#endregion
	
	#region Private methods
	private bool CanZoom
	{
		get { return touchIds.Count >= maxTouchCount; }
	}	
	
    /// <summary>
    /// Sets the default targets for zoom and centroid tracking.
    /// </summary>
    private void SetDefaultTargets()
    {
        // Follows the live scale while not zooming, so the next pinch starts from the current
        // zoom.
        this.TargetScale = cachedTransform.localScale.x;
        fixedCentroidMapSpacePos = null;
    }
	
	/// <summary>
	/// Change the cachedTransform's scale to the value of TargetScale, which will be clamped by min/max.
	/// Apply scrollview bounds to cachedTransform if the scrollview is not null.
	/// </summary>
	private void ZoomFinger()
	{
		Vector3 Rpoint1 = GetScreenSpacePosOfTouchId(touchIds[0]);
		Vector3 Rpoint2 = GetScreenSpacePosOfTouchId(touchIds[1]);
		
		float posMag = (Rpoint1-Rpoint2).magnitude;
		
		if (ZoomInitialized == false)
		{
			ZoomInitialized = true;
						
			//save the original values of stuff we're going to change
			cachedInitialTouchDistance = (Rpoint1-Rpoint2).magnitude;
			
			cachedStartScale = this.cachedTransform.localScale.x;
			
			//centroid of the fingers between the points (screen space)
			Vector3 rightCentroidOnInit = MidPoint(Rpoint1,Rpoint2);
			
			//convert screen space to map space
			fixedCentroidMapSpacePos = ScreenSpacePointToMapSpacePoint(rightCentroidOnInit);
            if (this.onPinchStart != null) this.onPinchStart();
		}
		
		// Example: fingers 100 apart at the start and 150 now, from scale 1, give target 1.5, then
		// clamped.
		this.TargetScale = cachedStartScale * ((posMag) / cachedInitialTouchDistance);
        cachedTransform.localScale = TargetScaleVector3;
		
        //wherever the touches move, keep the fixed initial centroid aligned with them on drag
        if (fixedCentroidMapSpacePos.HasValue)
        {
            // Moves the content so the map point first under the finger midpoint stays under it as
            // fingers move and scale changes.
            Vector3 newWorldCenter = ScreenSpacePointToMapSpacePoint(this.CalcTouchScreenSpaceCentroid());
            Vector3 worldDelta = newWorldCenter - fixedCentroidMapSpacePos.Value;
            scrollview.MoveRelative(worldDelta);
			
			// Second move brings the scaled bounds back over the panel's clip area if the first
			// move left a gap.
			Vector3 translateByBoundary = this.GetTranslationByBoundary();
			scrollview.MoveRelative(translateByBoundary);
			
			//otherwise the content never snaps to boundaries
			UpdateScrollView();
        }
	}
		
	private Vector3 GetScreenSpacePosOfTouchId(int touchId)
	{
		UICamera.MouseOrTouch touchdata = UICamera.GetTouch(touchId);
		
		return touchdata.pos;
	}
	
	/// <summary>
	/// Calculates the screen space centroid of the touch fingers (should be within the screen not NGUI orthocam)
	/// </summary>
	private Vector3 CalcTouchScreenSpaceCentroid()
	{
		if (!CanZoom) return Vector3.zero;
		
		Vector3 Rpoint1 = GetScreenSpacePosOfTouchId(touchIds[0]);
		Vector3 Rpoint2 = GetScreenSpacePosOfTouchId(touchIds[1]);
		
		//centroid of the fingers between the points (screen space)
		return MidPoint(Rpoint1,Rpoint2);
	}

	/// <summary>
	/// Converts a point intended in screen space to "map space", which is the local space of the electron
	/// microscope view, ignoring the scroll zoom.
	/// 
	/// The input to this method is in screen space and is the native format that the Unity Input class provides.
	/// The position argument should be normalized to pixels.
	/// </summary>
	private Vector3 ScreenSpacePointToMapSpacePoint(Vector3 inVec)
	{
			//converts a pixel coordinate to a world coordinate
	        Vector3 rightCentroidWorld = UICamera.mainCamera.ScreenToWorldPoint(inVec);
	        Vector3 rightCentroidOnCache = scrollview.transform.InverseTransformPoint(rightCentroidWorld);
			//have to cancel the scroll zoom or this doesn't work
	        rightCentroidOnCache /= TargetScale;
			
			return rightCentroidOnCache;
	}

    /// <summary>
    /// Gets the clamped boundary to keep the scrollview from overshooting past edges.
    /// </summary>
    Vector3 GetTranslationByBoundary()
    {
        if (scrollview == null) return Vector3.zero;

        Vector3 constraint = Vector3.zero;
		
		Vector3 scale = cachedTransform.localScale;
		//half of the size, which is needed because we can translate only until the edge and no further
		Vector2 changedbounds = new Vector2(this.bounds.width / 2 * scale.x, this.bounds.height / 2 * scale.y);
		//half of panel rect width
        Vector2 halfPanelRect = new Vector2(scrollview.panel.width / 2f, scrollview.panel.height / 2f);

		//top
		float top = scrollview.panel.clipOffset.y + halfPanelRect.y;

		// Each edge is checked separately, so if the bounds are smaller than the panel both sides
		// can add a correction.
		if (changedbounds.y < top)
			constraint.y += top - (changedbounds.y);

		//bottom
		float bottom = scrollview.panel.clipOffset.y - halfPanelRect.y;
		
		if (-changedbounds.y > bottom)
			constraint.y += bottom + changedbounds.y;

		//right
		float right = scrollview.panel.clipOffset.x + halfPanelRect.x;

		if (changedbounds.x < right)
			constraint.x += right - (changedbounds.x);

		//left
		float left = scrollview.panel.clipOffset.x - halfPanelRect.x;
		if (-changedbounds.x > left)
			constraint.x += left + changedbounds.x;

		return constraint;
    }
	
	/// <summary>
	/// Rounds to whole values (currently unused).
	/// </summary>
	private Vector3 RoundVector (Vector3 inVec)
	{
		return new Vector3(){ 
					x = Mathf.Round(inVec.x),
					y = Mathf.Round(inVec.y),
					z = Mathf.Round(inVec.z),
		};
	}
	
	/// <summary>
	/// Tells the scrollview to update bounds and restrict bounds
	/// to make sure zoom and centroid are all taken into account.
	/// </summary>
	void UpdateScrollView()
	{
        if (scrollview != null)
        {
            scrollview.RecalculateBounds();
            scrollview.RestrictWithinBounds(true);
        }
	}
	
	/// <summary>
	/// Wrapper for a module touch list that is expected to be either
	/// two or less touches. Only call after ensuring that maximum capacity isn't exceeded.
	/// </summary>
	bool ContainsTouchId(int id)
	{
		return touchIds.Contains(id);
	}
	
	void RemoveTouch(int id)
	{
		if (touchIds.Contains(id))
			touchIds.Remove(id);
	}
	
	static Vector3 MidPoint(Vector3 a, Vector3 b)
	{
	    return (a + b) * 0.5f;
	}
	
	/// <summary>
	/// Caches the scroll view, the bounds transform and the GUI camera.
	/// </summary>
	private void Awake()
	{
		scrollview = this.panel.GetComponent<UIScrollView>();
		this.cachedTransform = this.bounds.transform;
		
		this.cachedGuiCamera = GameController.Instance.UIManager.nguiCamera;
		
		this.FirstTouch = true;
	}
	
	/// <summary>
	/// Calculates the new minScale depending on both aspect ratios, which governs
	/// how far you can zoom out (changing the bounds but also changing the size of
	/// objects when you zoom far out)
	/// </summary>
	public void CalculateMinScale()
    {
		//fit the longer side of the bounds to the panel
		minScale = bounds.width > bounds.height ? panel.width / bounds.width : panel.height / bounds.height;
	}
	
	/// <summary>
	/// Resets multi-touch and drag state on disable.
	/// </summary>
	private void OnDisable()
	{
		if (this.cachedGuiCamera != null)
		{
			// Turns multi-touch off for the whole GUI camera, not only this map.
			this.cachedGuiCamera.allowMultiTouch = false;
		}
		
		if (scrollview != null)
		{
			scrollview.disableDrag = false;
		}
		touchIds.Clear();
	}
	
	/// <summary>
	/// Resets the zoom targets every frame while not zooming.
	/// </summary>
	private void LateUpdate()
	{
		if (!base.enabled)
			return;

		// While fewer than two fingers are down, the target keeps following the actual scale each
		// frame.
		if (!CanZoom)
			SetDefaultTargets();
	}
	#endregion
	
	#region Unity events
	/// <summary>
	/// Enables and initializes for new map.
	/// manually and once per scene transition
	/// </summary>
	void OnEnable()
	{
		// minScale is worked out again on every enable, so new bounds or panel sizes apply when
		// the map is next shown.
		CalculateMinScale();
		UpdateScrollView();
		
		ZoomInitialized = false;
		touchIds.Clear();
		FirstTouch = true;
		SetDefaultTargets();
	}

   	//hook for onpress
	void OnPress(bool isDown)
	{
		Press(isDown);
	}
	
	/// <summary>
	/// Handles down and up touch states. Unity doesn't track touch objects after a
	/// finger has been lifted, so touches have to be saved and cancelled when the up
	/// state is delivered. This is not the save as tracking an actual touaches state
	/// as drags/holds, which are the other pointer callbacks and are stored by Unity natively.
	/// Ultimately all this does is let us control which fingers are allowed to trigger
	/// the zoom signal and which are not.
	/// </summary>
	public void Press(bool isDown)
	{
		if (!base.enabled || !base.gameObject.activeInHierarchy) 
			return;
		
		//discard first press when the scene is loaded
		if (this.FirstTouch)
		{
			// The first press after enable is dropped, whether down or up, and that touch is never
			// tracked.
			FirstTouch = false;
			return;
		}
		
        // Ensure we have two-finger touch detection set up
        this.cachedGuiCamera.allowMultiTouch = true;

        int id = UICamera.currentTouchID;

        if (isDown)
        {
            if (touchIds.Count < maxTouchCount && !ContainsTouchId(id))
            {
                touchIds.Add(id);

                if (CanZoom && scrollview != null)
                {
                    SetDefaultTargets();

                    // Scroll-view drag is off once two fingers are down, so one-finger panning
                    // doesn't fight the zoom.
                    scrollview.disableDrag = true;
                }
            }
        }
        else
        {
			// Lifting any finger ends the pinch; a new pinch starts from fresh distances once two
			// fingers are down again.
			ZoomInitialized = false;
			
			fixedCentroidMapSpacePos = null;
			
            RemoveTouch(id);
			
			// It's only possible to have 0 touches if there were just 2, so we re-enable dragging when we get down to
			// 0 touches because we're sure we won't be zooming anymore
			if (scrollview != null && touchIds.Count == 0)
			{
				scrollview.disableDrag = false;
			}
			
			SetDefaultTargets();
        }
	}

	//hook for OnDrag
	void OnDrag(Vector2 delta)
	{
		Drag(delta);
	}
	
	/// <summary>
	/// Handles the zoom signal/drag of this object. Delta is unused because we use our own
	/// internally cached deltas from absolute points and storing screen space at the last stored
	/// touch index instead.
	/// </summary>
	public void Drag(Vector2 delta)
	{
		// The delta is ignored; zoom is worked out from the two tracked touches' absolute
		// positions.
		if (!CanZoom) return;
		
		ZoomFinger();
		
	}
	#endregion
}
