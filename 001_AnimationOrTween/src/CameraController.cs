/*
 * Each LateUpdate smooths a centroid toward the weighted, velocity-predicted positions of the
 * targets and keeps it within 5 m of the primary target. It then places the camera at that
 * centroid plus an offset, plus a shake displacement, pulled back along its forward axis by the
 * current distance. Distance also drives pitch: each time CurrentCameraDistance is set,
 * UpdateCameraAngle tilts the camera between the zoomed-in and zoomed-out angles of the active
 * Settings. Zooms are eased interpolations that ZoomToDistance starts and LateUpdate advances. A
 * shake moves a separate helper object with iTween, and the camera adds that object's local
 * position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ExitGames.Client.Photon;

using UnityEngine;

using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;


/// <summary>
/// Adjusts the camera to follow a weighted set of targets, with zoom, offset damping and shake
/// </summary>
public class CameraController : MonoBehaviour
{
	private const float maximumDistanceFromPrimaryTarget = 5f;	// meters
	/// <summary>
	/// Squared so it can be compared with sqrMagnitude without a square root; here it is 25.
	/// </summary>
	private const float maximumDistanceFromPrimaryTargetSquared = maximumDistanceFromPrimaryTarget * maximumDistanceFromPrimaryTarget;
	
	/// <summary>
	/// Base offset that lifts the framed point 1 m above the centroid; SmoothDampToAdditionalOffset
	/// measures its targets from here.
	/// </summary>
	private readonly Vector3 StandardOffset = new Vector3(0f, 1f, 0f);
	private static CameraController instance;
	/// <summary>
	/// The smoothed centroid is clamped to stay within maximumDistanceFromPrimaryTarget of this
	/// object.
	/// </summary>
	private GameObject primaryTarget;	// typically the player

	// centroid of all targets we care about for different game contexts
	private Vector3 currentOffset;
	/// <summary>
	/// The point the camera frames. It is smoothed every frame and snapped only when the first
	/// target is added.
	/// </summary>
	private Vector3 currentCentroid;
	
	/// <summary>
	/// SmoothDamp velocity state; these must persist between frames or the damping restarts from
	/// rest.
	/// </summary>
	private Vector3 referenceVel;
	private Vector3 referenceVelOffset;
	
	private List<Target> targets = new List<Target>();

	// Camera settings
	private List<Settings> allCameraSettings;
	/// <summary>
	/// Indices into allCameraSettings, chosen in OnWorldDataSet; both are fixed in Awake.
	/// </summary>
	private int dungeonCameraSettingIndex;
	private int townCameraSettingsIndex;
	private int currentCameraSettingsIndex;
	private Settings currentSettings;
	
	// zooming
	bool zooming;
	private ZoomPriority currentZoomPriority;
	private float zoomStart;
	private float zoomEnd;
	private float zoomElapsed;
	private float zoomTime;
	
	// smooth damping offset
	bool smoothDampingOffset;
	Vector3 smoothDampOffsetTarget;
	float smoothDampingTime;
	
	// shake
	private GameObject cameraShakeReferenceObject;
	
	private Transform cachedTransform;
	
	private float currentCameraDistance;
	
	// cycle through the camera settings with Z or using a debug button
	private int CurrentCameraSettingsIndex
	{
		get
		{
			return currentCameraSettingsIndex;
		}
		set
		{
			// Wraps with modulo so the index cycles: with two presets, 1 + 1 gives 0.
			currentCameraSettingsIndex = value % allCameraSettings.Count;
			
			// This will set the camera settings and apply them
			CurrentSettings = allCameraSettings[currentCameraSettingsIndex];
		}
	}
	
	private Settings CurrentSettings
	{
		get
		{
			return currentSettings;
		}
		set
		{
			// Assigning the same Settings instance does nothing, so the current distance is kept.
			if (currentSettings != value)
			{
				// when changing settings, adjust our current camera distance to be same ratio inside next min/max distance
				float ratio = 1.0f;
				if (currentSettings != null)
				{
					// Keeps the relative zoom. For example, distance 11 in a 6–16 range is ratio
					// 0.5; switching to 5.5–12 gives 8.75.
					ratio = CurrentCameraDistanceRatio;
				}
				currentSettings = value;
				camera.fieldOfView = currentSettings.fov;
				// Setting the distance also re-tilts the camera for the new settings.
				CurrentCameraDistance = Mathf.Lerp(MinDistance, MaxDistance, ratio);
				
				Debug.Log("Setting current camera settings to " + CurrentSettings, this);
			}
		}
	}

	public float MinDistance
	{
		get
		{
			// Reads currentSettings directly, so it is valid only after Awake has picked a preset.
			return currentSettings.minDistance;
		}
	}
	
	public float MaxDistance
	{
		get
		{
			return currentSettings.maxDistance;
		}
	}

	private float ZoomedInCameraAngleDegrees
	{
		get
		{
			return currentSettings.zoomedInCameraAngleDegrees;
		}
	}
	
	private float ZoomedOutCameraAngleDegrees
	{
		get
		{
			return currentSettings.zoomedOutCameraAngleDegrees;
		}
	}
	
	// actual distance from the player
	private float CurrentCameraDistance
	{
		get
		{
			return currentCameraDistance;
		}
		set
		{
			currentCameraDistance = value;
			// Pitch follows every distance change, including each eased zoom step.
			UpdateCameraAngle();
		}
	}
	
	// get desired final camera distance
	public float DesiredCameraDistance
	{
		get
		{
			// While a zoom runs, reports where it will end rather than the in-between distance.
			if (zooming)
			{
				return zoomEnd;
			}
			return CurrentCameraDistance;
		}
	}
	
	private float CurrentCameraDistanceRatio
	{
		get
		{
			// Not clamped: easeInOutBack overshoot can push the ratio slightly below 0 or above 1.
			return (CurrentCameraDistance - MinDistance) / (MaxDistance - MinDistance);
		}
	}
	
	// based on distance, how tilted is the camera
	private float CurrentCameraAngle
	{
		get
		{
			// Mathf.Lerp clamps its t, so the pitch stays between the two angles. With the first
			// preset, ratio 0.5 gives 40°.
			return Mathf.Lerp(ZoomedInCameraAngleDegrees, ZoomedOutCameraAngleDegrees, CurrentCameraDistanceRatio);
		}
	}


	public static CameraController Instance
	{
		get { return instance; }
	}
	
	
	public void SetPrimaryTarget(GameObject go)
	{
		if (go == null)
		{
			throw new System.ArgumentNullException("gameObject");
		}

		// The old primary target is removed entirely, so it stops weighing into the centroid.
		if (primaryTarget != null)
		{
			// remove current primary target
			RemoveTarget(primaryTarget);
		}
		
		primaryTarget = go;
		AddTarget(go, 1.0f /* full weight */);
	}
	
	public void AddTarget(GameObject go, float weight = 1f)
	{
		if (go == null)
		{
			throw new ArgumentNullException("gameObject");
		}
		{
			// A duplicate is ignored; the existing entry keeps its old weight.
			Target existing = targets.Find(x => x.CamTarget == go);
			if (existing != null)
			{
				return;
			}
		}		
		ItemModelResponder itemModelResponder = go.GetComponent<ItemModelResponder>();
		if (itemModelResponder == null)
		{
			Debug.LogWarning("gameobject " + go.name + " doesn't have an ItemModelResponder", go);
		}
		else
		{
			// Lets a target drop out automatically when its item becomes invisible.
			itemModelResponder.Item.IsVisible.AddObserver(OnItemVisibleChanged);
		}
		if (targets.Count == 0)
		{
			// Snaps the first target's position so the camera does not sweep in from a stale
			// point.
			currentCentroid = go.transform.position; // set initial
		}
		targets.Add(new Target()
		{
			CamTarget = go,
			CamTargetActor = itemModelResponder,
			weight = weight
		});
	}
	
	private void OnItemVisibleChanged(Item item)
	{
		if (!item.IsVisible.Value)
		{
			ItemModelResponder model = GameController.Instance.GetItemModelResponderForItem(item);
			if (model == null)
			{
				Debug.LogWarning("no item model responder for an item in OnItemVisibleChanged?", this);
				return;
			}
			else
			{
				// Removes by responder, so every entry sharing this model goes.
				int removed = targets.RemoveAll(x => x.CamTargetActor == model);
				if (removed == 0) {
					Debug.LogWarning("couldn't find item in camera targets list to remove on visiblechanged = false", model);
				}
			}
			// Unsubscribes only on hiding; a visible item keeps its observer until RemoveTarget
			// runs.
			item.IsVisible.RemoveObserver(OnItemVisibleChanged);
		}
	}
	
	public void RemoveTarget(GameObject go)
	{
		Target existing = targets.Find(x => x.CamTarget == go);
		if (existing == null)
		{
			return;
		}
		else if (existing.CamTargetActor != null)
		{
			// Detaches the visibility observer that AddTarget attached for targets with a
			// responder.
			existing.CamTargetActor.Item.IsVisible.RemoveObserver(OnItemVisibleChanged);
		}
		targets.Remove(existing);
	}

	void Awake()
	{
		instance = this;
		
		cachedTransform = transform;
		
		// The list must exist before CurrentCameraSettingsIndex is assigned, because that setter
		// indexes it.
		allCameraSettings = new List<Settings>();
		allCameraSettings.Add(new Settings() { fov = 45f, minDistance = 6f, maxDistance = 16f, zoomedInCameraAngleDegrees = 35f, zoomedOutCameraAngleDegrees = 45f });
		allCameraSettings.Add(new Settings() { fov = 45f, minDistance = 5.5f, maxDistance = 12f, zoomedInCameraAngleDegrees = 30f, zoomedOutCameraAngleDegrees = 35f });
		
		dungeonCameraSettingIndex = 0;
		townCameraSettingsIndex = 1;
		
		// currentSettings is still null here, so the ratio defaults to 1 and the distance starts
		// at MaxDistance; the next line sets it explicitly as well.
		CurrentCameraSettingsIndex = 0;
		CurrentCameraDistance = MaxDistance;
		
		currentOffset = StandardOffset;
	}

	void Start()
	{
		GameController.Instance.Game.WorldDataSet += OnWorldDataSet;
		
		// For debug camera change
		DebugConsole.Instance.CustomFunctionality += DoOnCameraGui;
	}
	
	void OnDestroy()
	{
		// Unsubscribes from the two events that Start subscribed to.
		GameController.Instance.Game.WorldDataSet -= OnWorldDataSet;
		
		// cancel debug camera change
		DebugConsole.Instance.CustomFunctionality -= DoOnCameraGui;
	}
	
	void OnWorldDataSet(WorldData worldData)
	{
		// Dungeons use the first preset, which is wider and higher; other worlds use the second.
		if (GameController.IsInDungeon)
		{
			CurrentCameraSettingsIndex = dungeonCameraSettingIndex;
		}
		else
		{
			CurrentCameraSettingsIndex = townCameraSettingsIndex;
		}
	}

	private void DoOnCameraGui()
	{
		if (GUILayout.Button("Cycle camera views"))
		{
			DebugChangeCameraSettings();
		}
	}

	void Update()
	{
		// Debug keys: Z cycles presets, X shakes the camera around the player.
		if (Input.GetKeyDown (KeyCode.Z))
		{
			DebugChangeCameraSettings();
		}
		
		// debug, shake camera
		if (Input.GetKeyDown (KeyCode.X))
		{
			StartCameraShake(GameController.Instance.PlayerComponent.gameObject);
		}
	}

	private void DebugChangeCameraSettings ()
	{
		++this.CurrentCameraSettingsIndex;
	}
	
	private void OnDrawGizmos()
	{
		// Editor view: the small sphere is the smoothed centroid, blue is the raw predicted
		// centroid, and red marks the targets.
		Gizmos.DrawSphere(currentCentroid, 0.2f);
		
		Gizmos.color = Color.blue;
		if (targets != null && targets.Count > 0) {
			Gizmos.DrawSphere(GetVelocityWeightedCentroid(targets), 0.3f);
			Gizmos.color = Color.red;
			foreach (Target t in targets) {
				Gizmos.DrawSphere(t.CamTarget.transform.position, 0.3f);
				Gizmos.DrawLine(t.CamTarget.transform.position, currentCentroid);
			}
		}
	}
	
	private void SaveCameraDistance()
	{

	}
	
	private void UpdateCameraAngle()
	{
		Vector3 currentRotationEuler = cachedTransform.rotation.eulerAngles;
		// Only pitch changes; yaw and roll are preserved.
		currentRotationEuler.x = CurrentCameraAngle;
		cachedTransform.rotation = Quaternion.Euler(currentRotationEuler);
	}
	
	void LateUpdate()
	{
		// update the target position
		UpdateTargetPosition();
		
		// zoom
		if (zooming)
		{
			zoomElapsed += Time.deltaTime;
			if (zoomElapsed > zoomTime)
			{
				zooming = false;
				// Clamps so the final ratio is exactly 1 and zoomEnd is reached on the last step.
				zoomElapsed = zoomTime;
			}
			// lerp
			float ratio = zoomElapsed / zoomTime;
			// The easing overshoots near both ends, so the distance briefly passes beyond
			// zoomStart and zoomEnd.
			ratio = easeInOutBack(0f, 1f, ratio);
			float newDistance = zoomStart + ((zoomEnd - zoomStart) * ratio);
			
			CurrentCameraDistance = newDistance;
		}
		
		if (targets != null && targets.Count > 0)
		{
			// update the camera position
			Vector3 camShakeOffset = cameraShakeReferenceObject != null ? cameraShakeReferenceObject.transform.localPosition : Vector3.zero;
			cachedTransform.position = currentCentroid + currentOffset + camShakeOffset + this.CalculateDistanceOffset();
		}
	}
	
	// eases in and out with a slight overshoot at both ends
	private static float easeInOutBack(float start, float end, float value)
	{
		// The overshoot becomes 1.5 × 1.525 = 2.2875 in either branch. Tracing the curve: value 0
		// gives start, 0.5 gives the midpoint, and 1 gives end.
		float overshoot = 1.5f;
		end -= start;
		value /= 0.5f;
		if (value < 1f)
		{
			overshoot *= 1.525f;
			return end * 0.5f * (value * value * ((overshoot + 1f) * value - overshoot)) + start;
		}
		value -= 2f;
		overshoot *= 1.525f;
		return end * 0.5f * (value * value * ((overshoot + 1f) * value + overshoot) + 2f) + start;
	}
	
	private void UpdateTargetPosition() {
		UpdateVelocities();
		Vector3 weightedCentroid = GetVelocityWeightedCentroid(targets);
		// An empty list yields Vector3.zero, but when weights sum to zero or every CamTarget is
		// null the division gives NaN, and the centroid is then held.
		if (!float.IsNaN(weightedCentroid.x) && !float.IsInfinity(weightedCentroid.x)) {
			// A smoothing time of 0.3 s makes the centroid lag behind the targets rather than
			// jump.
			currentCentroid = Vector3.SmoothDamp(currentCentroid, weightedCentroid, ref referenceVel, 0.3f);
		}
		if (primaryTarget != null) {
			Vector3 offset = currentCentroid - primaryTarget.transform.position;
			if (offset.sqrMagnitude > maximumDistanceFromPrimaryTargetSquared) {
				Vector3 directionToLimit = offset.normalized * maximumDistanceFromPrimaryTarget;
				// For example, a centroid 8 m from the player is pulled back to 5 m along the same
				// direction.
				currentCentroid = primaryTarget.transform.position + directionToLimit;
			}
		}

		if (smoothDampingOffset)
		{
			Vector3 toNew = Vector3.SmoothDamp(currentOffset, smoothDampOffsetTarget, ref referenceVelOffset, smoothDampingTime);
			// Damping stops once every component has approximately stopped changing; currentOffset
			// then stays at that value.
			if (Mathf.Approximately(toNew.x, currentOffset.x) && Mathf.Approximately(toNew.y, currentOffset.y) && Mathf.Approximately(toNew.z, currentOffset.z))
			{
				smoothDampingOffset = false;
			}
			currentOffset = toNew;
		}
	}
	
	private static Vector3 GetVelocityWeightedCentroid(List<Target> targets) {
		if (targets == null || targets.Count == 0) {
			return Vector3.zero;
		}
		
		// Each target is projected ahead by half its velocity.
		float minutesOfPrediction = 0.5f;
		
		Vector3 weightedPosition = Vector3.zero;
		float finalWeight = 0;
		foreach (Target target in targets) {
			if (target.CamTarget == null) {
				continue;
			}
			Vector3 p = target.CamTarget.transform.position;
			
			p = target.CamTarget.transform.position + target.velocity * minutesOfPrediction;
			
			// Example: a target at the origin moving (4,0,0) and a static one at (10,0,0), both
			// weight 1, give ((2,0,0) + (10,0,0)) / 2 = (6,0,0).
			weightedPosition += p * target.weight;
			finalWeight += target.weight;
		}

		return weightedPosition / finalWeight;
	}
	
	/// <summary>
	/// Update the velocities of our targets for use in our offset/movement logic
	/// </summary>
	private void UpdateVelocities() {
		float deltaTime = Time.deltaTime;
		foreach (Target target in targets) {
			ItemModelResponder targetActor = target.CamTargetActor;
			// Entries without a responder or an item keep whatever velocity they last had.
			if (targetActor == null) {
				continue;
			}
			Item actorItem = targetActor.Item;
			if (actorItem == null) {
				continue;
			}
			if (actorItem.Velocity == null) {
				Debug.LogError("actorItem.Velocity is null?", targetActor);
				target.velocity = Vector3.zero;
			} else if (actorItem.IsMine) {
				// Previous velocity decayed by a deltaTime fraction; for example, 10 at dt 0.1
				// becomes 9.
				Vector3 ifNoNewVel = target.velocity - (target.velocity * deltaTime);
				// The reported velocity wins only when it is larger, so stopping eases out instead
				// of dropping to zero.
				Vector3 playerVel = Util.ToVector3(actorItem.Velocity).magnitude > ifNoNewVel.magnitude ? Util.ToVector3(actorItem.Velocity) : ifNoNewVel;
				target.velocity = playerVel;
			} else {
				// Only the local player's own items contribute velocity; other targets are
				// predicted as stationary.
				target.velocity = Vector3.zero;
			}
		}
	}
	
	private Vector3 CalculateDistanceOffset()
	{
		// Moves back along the view direction, so pitch and distance together set height and
		// pullback.
		Vector3 offset = cachedTransform.forward * -CurrentCameraDistance;
		return offset;
	}
	
	private class Settings
	{
		public float fov;
		public float minDistance;
		public float maxDistance;
		
		public float zoomedInCameraAngleDegrees;
		public float zoomedOutCameraAngleDegrees;
		
		public override string ToString ()
		{
			// Shows only the zoomed-out angle and the max distance.
			return string.Format ("FOV: {0}, Angle: {1}, Distance: {2}", fov, zoomedOutCameraAngleDegrees, maxDistance);
		}
	}
	
	// What contexts the camera might have for different stuff
	public enum ZoomPriority
	{
		/// <summary>
		/// Declaration order sets rank in ZoomToDistance: EndOfLevelFanfare beats TalkingToNPC,
		/// which beats AbilityFlourish.
		/// </summary>
		AbilityFlourish,
		TalkingToNPC,
		EndOfLevelFanfare
	}
	

	private class Target
	{
		public GameObject CamTarget;
		public ItemModelResponder CamTargetActor;
		public float weight;
		/// <summary>
		/// Predicted velocity, written by UpdateVelocities and read by GetVelocityWeightedCentroid.
		/// </summary>
		public Vector3 velocity;
	}

	/// <summary>
	/// Checked after the delay, so a flourish whose delay ends while another is running is dropped.
	/// </summary>
	private bool isDoingSpellFlourish;
	public void DoSpellFlourish(float delay, float zoomInTime, float zoomInAmountPercent, float holdTime, float zoomOutTime)
	{
		if (zoomInAmountPercent <= 0)
		{
			// nothing to do
			return;
		}
		StartCoroutine(DoSpellFlourishCoro(delay, zoomInTime, zoomInAmountPercent, holdTime, zoomOutTime));
	}

	private IEnumerator DoSpellFlourishCoro(float delay, float zoomInTime, float zoomInAmountPercent, float holdTime, float zoomOutTime)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		if (isDoingSpellFlourish)
		{
			yield break;
		}
		isDoingSpellFlourish = true;
		
		// zoomInAmountPercent is a 0–1 fraction of the range; with the first preset, 0.5 gives a
		// distance of 11. Values above 1 clamp to MinDistance.
		float targetDistance = Mathf.Lerp(CameraController.Instance.MaxDistance, CameraController.Instance.MinDistance, zoomInAmountPercent);
		CameraController.Instance.ZoomToDistance(targetDistance, zoomInTime, CameraController.ZoomPriority.AbilityFlourish);
		yield return new WaitForSeconds(zoomInTime + holdTime);
		
		// Returns to MaxDistance, not to the distance the camera had before the flourish.
		CameraController.Instance.ZoomToDistance(CameraController.Instance.MaxDistance, zoomOutTime, CameraController.ZoomPriority.AbilityFlourish);
		yield return new WaitForSeconds(zoomOutTime);
		
		isDoingSpellFlourish = false;
	}
	
	public void ZoomToDistance(float end, float time, ZoomPriority priority)
	{
		// A request of equal or higher priority replaces the running zoom; any request is accepted
		// when no zoom is active.
		if (zooming && currentZoomPriority > priority)
		{
			// ignore this request
			return;
		}
		zooming = true;
		currentZoomPriority = priority;
		// Starts from the live distance, so interrupting a zoom continues from where it is without
		// a jump.
		zoomStart = CurrentCameraDistance;
		zoomEnd = end;
		zoomElapsed = 0f;
		zoomTime = time;
	}
	
	/// <summary>
	/// Smoothly damp towards another camera offset and stay there, ignoring targets
	/// </summary>
	/// <param name="additionalOffset">New offset should be standard offset + this value</param>
	/// <param name="time">Smoothing time</param>
	public void SmoothDampToAdditionalOffset(Vector3 additionalOffset, float time)
	{
		smoothDampingOffset = true;
		// The damping runs in UpdateTargetPosition and stops itself once settled.
		smoothDampOffsetTarget = StandardOffset + additionalOffset;
		smoothDampingTime = time;
	}
	
	/// <summary>
	/// Shake the camera, in world space, back to where it was. Ignored while another shake is running or when the source is off screen
	/// </summary>
	/// <param name="sourceObject">Game object position to base the shake on</param>
	/// <param name="intensity">Intensity, higher is more! 0-1..2</param>
	/// <param name="time">Time of the shake</param>
	/// <param name="delay">Time to wait before shaking, if desired</param>
	public void StartCameraShake(GameObject sourceObject, float intensity = 0.5f, float time = 0.15f, float delay = 0)
	{
		if (sourceObject == null) {
			throw new ArgumentNullException("sourceObject");
		}
		// Tests a 1 m cube at the source against the view frustum.
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
		Bounds bounds = new Bounds(sourceObject.transform.position, Vector3.one);
		bool inCameraFrustum = GeometryUtility.TestPlanesAABB(planes, bounds);
		if (!inCameraFrustum)
		{
			return;
		}
		if (cameraShakeReferenceObject == null)
		{
			cameraShakeReferenceObject = new GameObject("Camera Shake Reference Object");
			cameraShakeReferenceObject.transform.position = Vector3.zero;
			cameraShakeReferenceObject.transform.rotation = Quaternion.identity;
		}
		// An iTween component still on the helper means a shake is in progress.
		iTween otherTween = cameraShakeReferenceObject.GetComponent<iTween>();
		if (otherTween != null)
		{
			// we're already doing some shaking, don't interrup it with another shake
			return;
		}
		// set reference object orientation towards camera
		cameraShakeReferenceObject.transform.rotation = cachedTransform.rotation;
		// Shakes only x and y in world space; the helper's rotation has just been aligned with the
		// camera's.
		iTween.ShakePosition(cameraShakeReferenceObject, iTween.Hash(
				"x", intensity,
				"y", intensity,
				"z", 0f,
				"time", time,
				"delay", delay,
				"space", Space.World,
				"oncomplete", "OnShakeComplete",
				"oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Invoked by iTween through the oncomplete message sent to this GameObject.
	/// </summary>
	private void OnShakeComplete()
	{
		// don't reset position, since that will snap our camera back, just set the values back to 0
		cameraShakeReferenceObject.transform.localPosition = Vector3.zero;
	}
}
