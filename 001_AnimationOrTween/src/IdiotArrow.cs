using UnityEngine;
using System.Collections.Generic;

using Detour;
using Photon.MmoDemo.Common;

public sealed partial class IdiotArrow
{

	/// <summary>
	/// Within this squared distance the POI icon shrinks away instead of following; the arrow uses
	/// its own larger distance below.
	/// </summary>
	private const float visibilityDistance = 7f;
	private const float scaleTimeSeconds = 0.66f; //39 frames
	private const float inverseScaleTimeSeconds = 1 / 0.66f; //39 frames

	private const float arrowVisibilityDistance = 15f;
	private const float arrowScaleTimeSeconds = 0.33f; //20 frames
	private const float arrowInverseScaleTimeSeconds = 1 / 0.66f; //39 frames;


	private Vector3 targetPosition;

	//smoothed target position used only for off screen tracking,//
	private Vector3 smoothedTargetPosition;

	//POIs can either be tracking points (pings) or tracking objects (such as spawn points or gantry)//
	//if we are tracking an object - targetTransform will be set and the transform will be //
	//queried as target.transform.position (instead of targetPosition)//
	private Transform targetTransform;

	/// <summary>
	/// Reads return the tracked transform's live position or the smoothed point, never the raw
	/// value just written; writes only set the raw target that smoothing moves toward.
	/// </summary>
	public Vector3 TargetPosition {
		get {
			return targetTransform ? targetTransform.position : smoothedTargetPosition;
		}
		set {
			targetPosition = value;
		}
	}

	private UISprite sprite;
	private UISprite directionalSprite;
	public Transform transform { get {return sprite.cachedTransform;} }

	public List<Vector3> pathToTarget;
	public List<Vector3> newPathToTarget;

	private Vector3? nextCrumb;

	private dtPolyRef startPolyRef = (dtPolyRef)0;
	private dtPolyRef endPolyRef = (dtPolyRef)0;

	public POIType poiType;


	//ratio of panelsize / reality//
	private readonly float xRatio;
	private readonly float yRatio;

	private readonly float halfPanelWidth;
	private readonly float halfPanelHeight;

	private readonly Camera mainCam;
	private readonly Transform mainCamTransform;

	private Vector3 currentScreenLoc;


	/// <summary>
	/// Strict inequalities, so a point exactly on a screen edge counts as off screen.
	/// </summary>
	public bool IsPointOnScreen(Vector3 point) {
		point = mainCam.WorldToScreenPoint(point);

		return (point.x > 0 && point.x < Screen.width && point.y > 0 && point.y < Screen.height);
	}

	/// <summary>
	/// Uses the raw target rather than the smoothed one, so the path logic reacts to the true
	/// target at once.
	/// </summary>
	bool IsTargetOnScreen() {

		Vector3 tar = (targetTransform != null) ? targetTransform.position : targetPosition;
		return IsPointOnScreen(tar);
	}

	/// <summary>
	/// Returns null for non-ping POIs or an empty path; callers then fall back to the target
	/// position.
	/// </summary>
	private Vector3? GetBreadcrumb(List<Vector3> path, Vector3 startPosition) {

		if (poiType != POIType.Ping || path.Count == 0) {
			return null;
		}

		int pathIndex = -1;

		for (int i = 0; i < path.Count; ++i)
		{
			if (!IsPointOnScreen(path[i]))
			{
				pathIndex = i;
				break;
			}
		}

		if (pathIndex == -1)
		{

			//The entire path is on the screen, not likely - but if it happens, early out//
			return path[path.Count - 1];
		}

		//The problem with the detour calculated path is that the points end up in the middle of walls//
		//by sampling both the offscreen point and the next point - I can get a better feel for the ...//
		//Direction to use//
		//EG//

		//O - onscreen = no path drawn//
		//8 - pathnode//
		//T - Target//
		//The original path the NGUI code would generate OR'd with the detour path nodes//
		//with the detour path node's next crumb being used to give it a direction vector//

		//O O O O O O O O O O O//
		//O O O O O O O O O O O//
		//O O O O O O O O O O O//
		//O O O O O O O O O O O//
		//O O O O O 8 O O O O O//
		//O O O O 8 O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 O O O O O O O//
		//O O O 8 7 6 5 O O O O//
		//O O 1 2 3 T O O O O O//

		//Assuming this is the path we had we would know the next crumb is (3,3) and the one after that (2,2) - ...//
		//Getting the average of the two and multipling by 250* would yield a point at (1.5 , 1.5) - much more along the actual ...//
		//Direction of the path//

		//Similarly, if we had a zig zag (neighter is a straight line from the start to the end) we would need some //
		//smoothing done - again - use this by combining it with the breadcrumb distance and average method//


		Vector3 gradientVector = path[pathIndex] - startPosition;
		// Averaging the first off-screen node with the one after it steadies the direction when
		// nodes sit near walls or zig-zag.
		if (Util.IsValidIndex(path, pathIndex + 1)) {
			gradientVector += (path[pathIndex + 1] - startPosition);
			gradientVector *= 0.5f;
		}


		// The crumb lies 250 units from startPosition along that direction.
		gradientVector.Normalize();
		Vector3 crumb = startPosition + gradientVector * 250f;

		return crumb;
	}

	/// <summary>
	/// call before pushing new path to circular buffer. returns whether or not new path has been created//
	/// </summary>
	/// <param name="start"></param>
	/// <returns></returns>
	private bool TryUpdatePOIPath(Vector3 start, out List<Vector3> newPath) {

		newPath = new List<Vector3>();

		try {
			dtPolyRef srcPoly = GetPolyRefForPosition(start);
			dtPolyRef endPoly = GetPolyRefForPosition(this.targetPosition);
			// Stored refs are updated only after both lookups succeed, so a failed lookup leaves
			// the cached pair unchanged.
			if (srcPoly == startPolyRef && endPoly == endPolyRef) {
				return false;
			}
			else {
				startPolyRef = srcPoly;
				endPolyRef = endPoly;
			}
		} catch (System.Exception e) {
			Debug.LogError("Error attempting to calculate path for poi: " + e);
			return false;
		}

		// findPath fills at most 256 refs; unused slots stay 0 and are skipped because
		// GetCenterPointInPoly is expected to fail for them.
		dtPolyRef[] path = GetPath(start, (targetTransform) ? targetTransform.position : this.targetPosition, startPolyRef, endPolyRef);
		foreach (dtPolyRef polyRef in path) {
			dtVector3 midpoint = new dtVector3(0f, 0f, 0f);
			if (GetCenterPointInPoly(polyRef, out midpoint)) {
				newPath.Add(midpoint.ToVector3());
			}
		}

		if (newPath.Count > 0) {
			// The last node is replaced by the exact target so the path ends on it rather than on
			// a polygon center.
			newPath[newPath.Count - 1] = (targetTransform) ? targetTransform.position : this.targetPosition;
		}

		//smooth paths so they end up crossing through centers of tiles//
		for (int i = 1; i < newPath.Count - 1; ++i) {
			Vector3 previous = newPath[i - 1];
			Vector3 current = newPath[i];
			Vector3 next = newPath[i + 1];


			// Each interior node becomes the average of itself and its neighbours; the left
			// neighbour has already been smoothed, so the effect carries forward along the path.
			newPath[i] = (previous + current + next);
			newPath[i] /= 3;
		}

		return true;
	}

	/// <summary>
	/// Throws InvalidOperationException when no polygon lies within the crowd's query extents;
	/// TryUpdatePOIPath catches this.
	/// </summary>
	public dtPolyRef GetPolyRefForPosition(Vector3 position) {

		DetourCrowd.dtCrowd crowd = GameController.Instance.NavigationController.Crowd;
		dtNavMeshQuery query = crowd.getNavMeshQuery();
		dtVector3 extents = crowd.getQueryExtents();
		dtQueryFilter filter = crowd.getFilter();

		dtPolyRef nearestRef = (dtPolyRef)0;
		dtVector3 nearest = new dtVector3();
		var stat = query.findNearestPoly(position.ToDtVector3(), extents, filter, ref nearestRef, ref nearest);

		if (!dtStatus.dtStatusSucceed(stat) || nearestRef == (dtPolyRef)0) {
			throw new System.InvalidOperationException("could not get poly ref for the position " + position);
		}
		return nearestRef;
	}

	/// <summary>
	/// Always returns a 256-slot array whatever the path length; numPolysInPath is not passed back.
	/// </summary>
	public dtPolyRef[] GetPath(Vector3 start, Vector3 end, dtPolyRef startPoly, dtPolyRef endPoly) {
		DetourCrowd.dtCrowd crowd = GameController.Instance.NavigationController.Crowd;
		dtNavMeshQuery query = crowd.getNavMeshQuery();
		dtQueryFilter filter = crowd.getFilter();

		dtPolyRef[] pathToReturn = new dtPolyRef[256];
		int numPolysInPath = 0;
		query.findPath(startPoly, endPoly, start.ToFloatArray(), end.ToFloatArray(), filter, pathToReturn, ref numPolysInPath, 256);

		return pathToReturn;
	}


	public Bounds CalculateBounds() {
		return sprite.CalculateBounds();
	}

	public void DestroySprite() {
		if (this == null || sprite == null) {
			return;
		}

		NGUITools.Destroy(sprite.gameObject);
		sprite = null;
		NGUITools.Destroy(directionalSprite.gameObject);
		directionalSprite = null;
		targetTransform = null;
	}

	private void FollowTarget3d(Vector3 sourcePos) {

		Vector3 deltaPos = (this.TargetPosition - sourcePos);
		float sqrMagnitude = deltaPos.sqrMagnitude;

		// Within arrow range or on screen, the directional arrow shrinks by about 1.5 scale units
		// per second.
		if (sqrMagnitude < arrowVisibilityDistance * arrowVisibilityDistance || IsPointOnScreen(this.TargetPosition)) {

			float arrowTrip = 0;
			if (directionalSprite.cachedTransform.localScale.x > 0) {
				arrowTrip = arrowInverseScaleTimeSeconds * Time.deltaTime;
				directionalSprite.cachedTransform.localScale -= new Vector3(arrowTrip, arrowTrip, arrowTrip);
			}
			else {
				directionalSprite.cachedTransform.localScale = Vector3.zero;
			}

			//early out//
			if (sqrMagnitude >= visibilityDistance * visibilityDistance && arrowTrip > 0) {
				UpdateFollow(sourcePos);
				return;
			}
		}

		// Near the target the icon shrinks, and stops being repositioned once its scale reaches
		// zero.
		if (sqrMagnitude < visibilityDistance * visibilityDistance) {
			if (sprite.cachedTransform.localScale.x > 0) {
				float trip = inverseScaleTimeSeconds * Time.deltaTime;
				sprite.cachedTransform.localScale -= new Vector3(trip, trip, trip);

				UpdateFollow(sourcePos);
			}
			else {	
				sprite.cachedTransform.localScale = Vector3.zero;
			}

			return;
		}

		UpdateFollow(sourcePos);

		// Scale grows by about 1.5 per second and is clamped to 1, e.g. from 0 to 1 in 0.66 s.
		if (sprite.cachedTransform.localScale.x < 1.0f) {
			float trip = inverseScaleTimeSeconds * Time.deltaTime;
			sprite.cachedTransform.localScale += new Vector3(trip, trip, trip);

			if (sprite.cachedTransform.localScale.x > 1.0f) {
				sprite.cachedTransform.localScale = Vector3.one;
			}
		}

		if (directionalSprite.cachedTransform.localScale.x < 1.0f) {
			float arrowTrip = arrowInverseScaleTimeSeconds * Time.deltaTime;
			directionalSprite.cachedTransform.localScale += new Vector3(arrowTrip, arrowTrip, arrowTrip);

			if (directionalSprite.cachedTransform.localScale.x > 1.0f) {
				directionalSprite.cachedTransform.localScale = Vector3.one;
			}
		}

	}

	private bool onscreenLastFrame = false;
	/// <summary>
	/// On-screen points pass through unchanged. Off-screen points are projected onto a circle
	/// around a centre shrunk by a 100 px margin, then clamped so the sprite stays inside.
	/// </summary>
	private Vector3 ClampToScreen (Vector3 screenSpacePoint) {
		int width = Screen.width, height = Screen.height;

		if (screenSpacePoint.x > 0 && screenSpacePoint.x < width && screenSpacePoint.y > 0 && screenSpacePoint.y < height) {
			return screenSpacePoint;
		}

		width -= 100;
		height -= 100;

		Vector3 center = new Vector3(width * 0.5f, height * 0.5f, screenSpacePoint.z);

		// Uses the smaller half-dimension plus 10 px as the radius, e.g. 1920x1080 gives 490 + 10
		// = 500.
		float radius = (height > width) ? center.y : center.x;
		radius += 10;

		float spriteSize = sprite.width * 0.5f;

		Vector3 direction = (screenSpacePoint - center);
		direction.Normalize();

		Vector3 clamped = direction * radius + center;

		clamped.x = Mathf.Clamp(clamped.x, spriteSize + 100, width - spriteSize);
		clamped.y = Mathf.Clamp(clamped.y, spriteSize + 100, height - spriteSize);

		return clamped;
	}


	private void UpdateFollow(Vector3 sourcePos) {

		Vector3 targetPos = this.TargetPosition;

		bool onScreen = IsPointOnScreen(targetPos);

		Vector3 screenPointInRelationToObject = ClampToScreen(mainCam.WorldToScreenPoint(targetPos));

		// Converts screen pixels to panel units, then re-centres so the panel origin is the
		// middle.
		screenPointInRelationToObject.x *= xRatio;
		screenPointInRelationToObject.y *= yRatio;
		screenPointInRelationToObject.x -= halfPanelWidth;
		screenPointInRelationToObject.y -= halfPanelHeight;

		// Subtracting 90 degrees points the arrow's up axis toward the target.
		float angle = Mathf.Atan2(screenPointInRelationToObject.y, screenPointInRelationToObject.x) * Mathf.Rad2Deg - 90;

		// A positive dot means the target is behind the camera, where WorldToScreenPoint mirrors
		// the point, so it is flipped back and the arrow turned 180 degrees.
		float dot = Vector3.Dot(mainCamTransform.forward, mainCamTransform.position - targetPos);
		if (dot > 0)
		{
			screenPointInRelationToObject.x *= -1;
			screenPointInRelationToObject.y *= -1;
			angle += 180;
		}

		// Faster easing on screen so the icon sticks to visible targets; slower off screen to
		// soften edge jumps.
		float rate = onScreen ? 5f : 2f;
		currentScreenLoc = Vector3.Slerp (currentScreenLoc, screenPointInRelationToObject, Time.deltaTime * rate);

		directionalSprite.cachedTransform.localRotation = Quaternion.Euler(0, 0, angle);


		directionalSprite.cachedTransform.localPosition = this.currentScreenLoc;
		sprite.cachedTransform.localPosition = this.currentScreenLoc;
	}

	/// call before push to circular buffer//
	public void Update(bool enableSprite, Vector3 playerComponentPosition) {

		var hud = GameController.Instance.UIManager.HUD;

		// Sprites show only in dungeon HUD mode, whatever the caller asks.
		enableSprite = enableSprite && hud.mode == HUD.Mode.Dungeon;
		if (sprite.enabled != enableSprite)
		{
			sprite.enabled = enableSprite;
		}
		if (directionalSprite.enabled != enableSprite)
		{
			directionalSprite.enabled = enableSprite;
		}

		if (poiType == POIType.Ping) {

			// Paths are computed only for enabled pings whose target is off screen.
			if (!IsTargetOnScreen() && enableSprite) {

				List<Vector3> newPath;
				var hasNewPath = this.TryUpdatePOIPath(playerComponentPosition, out newPath);
				if (hasNewPath) {
					this.pathToTarget = newPath;
				}

				Vector3? newCrumbNullable = GetBreadcrumb(this.pathToTarget, playerComponentPosition);
				if (!newCrumbNullable.HasValue) {
					//bad path? fallback to target position rather than path//
					this.nextCrumb = (targetTransform != null) ? targetTransform.position : this.targetPosition;
				}
				else {

					if (!nextCrumb.HasValue) {
						this.nextCrumb = newCrumbNullable;
					}

					// On the first off-screen frame after being on screen, the smoothed position
					// snaps to the new crumb so it does not slide across the screen.
					if (this.onscreenLastFrame) {
						this.smoothedTargetPosition = newCrumbNullable.Value;
					}

					this.nextCrumb = Vector3.Slerp(this.nextCrumb.Value, newCrumbNullable.Value, 3f * Time.deltaTime);
				}

				this.onscreenLastFrame = false;
			}
			else {
				this.onscreenLastFrame = true;
				var targetPosition = (targetTransform != null) ? targetTransform.position : this.targetPosition;


				// On screen the crumb becomes the path's end, which TryUpdatePOIPath set to the
				// target.
				this.nextCrumb = pathToTarget.Count > 0 ? this.pathToTarget[this.pathToTarget.Count - 1] : targetPosition;

				this.smoothedTargetPosition = this.nextCrumb.Value;
			}
		}

		SmoothTargetPosition();

		if (enableSprite) {
			FollowTarget3d(playerComponentPosition);
		}
	}

	//target position should be updated but smoothly traverse to the actual target position to make up for//
	//poor path networks on the server-side//
	private void SmoothTargetPosition() {

		// Object targets are read live from their transform, so no smoothing is needed.
		if (targetTransform != null) {
			return;
		}

		Vector3 targetPos = poiType == POIType.Ping && nextCrumb != null ? nextCrumb.Value : targetPosition;
		// Pings ease more slowly (2) than other POIs (7) to hide jumps between path crumbs.
		float speed = poiType == POIType.Ping ? 2f : 7f; 

		smoothedTargetPosition = Vector3.Slerp(smoothedTargetPosition, targetPos, speed * Time.deltaTime);
	}

	public static IdiotArrow ForPoint(
		int iconGuid, int arrowIconGuid, POIType type, Vector3 point) {
		return Spawn(iconGuid, arrowIconGuid, type, null, point);
	}
	public static IdiotArrow ForObject(
		int iconGuid, int arrowIconGuid, POIType type, Transform target) {
		return Spawn(iconGuid, arrowIconGuid, type, target, default(Vector3));
	}

	private static IdiotArrow Spawn (
		int iconGuid, int arrowIconGuid, POIType type, Transform target, Vector3 targetPosition) {
		var hud = GameController.Instance.UIManager.HUD;
		if (hud == null) {
			Debug.LogError("creating POI before HUD is instantiated?");
			return null;
		}

		string spriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(iconGuid);
		string arrowSpriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(arrowIconGuid);

		UIAtlas atlas = GameController.Instance.UIManager.IconFactory.atlas;

		GameObject newSpriteParent = new GameObject("POI");

		GameObject poiParent = hud.PoiParent;
		UIPanel poiParentPanel = hud.PoiParent.GetComponent<UIPanel>();

		Util.AddExistingChild(poiParent, newSpriteParent);

		// The first sprite is the directional arrow, drawn behind the icon at half its
		// pixel-perfect size and pivoted at its bottom so it rotates around the icon.
		UISprite sprite = NGUITools.AddSprite(newSpriteParent, atlas, arrowSpriteName);
		sprite.MakePixelPerfect();
		sprite.depth = -1;

		if (sprite != null)
		{
			sprite.height = (int)(sprite.height * 0.5f);
			sprite.width =( int)(sprite.width * 0.5f);
			sprite.pivot = UIWidget.Pivot.Bottom;
		}

		UISprite spritePOI = NGUITools.AddSprite(newSpriteParent, GameController.Instance.UIManager.IconFactory.atlas, spriteName);
		spritePOI.MakePixelPerfect();
		spritePOI.width /= 2;
		spritePOI.height /= 2;

		iTween.PunchScale(spritePOI.gameObject, new Vector3(2f, 2f, 2f), 1.5f);




		// Object initialisers run after the constructor, so panel ratios are ready before any
		// fields are used.
		return new IdiotArrow(poiParentPanel) {
			sprite = spritePOI,
			poiType = type,
			directionalSprite = sprite,
			targetTransform = target,
			targetPosition = targetPosition,
			smoothedTargetPosition = targetPosition,
		};
	}

	IdiotArrow(UIPanel panel) {

		// Needs Camera.main to exist when the arrow is spawned.
		this.xRatio = panel.width / Screen.width;
		this.yRatio = panel.height / Screen.height;

		this.halfPanelWidth = panel.width * 0.50f;
		this.halfPanelHeight = panel.height * 0.50f;

		this.mainCam = Camera.main;
		this.mainCamTransform = mainCam.transform;

		this.pathToTarget = new List<Vector3>();
		this.newPathToTarget = new List<Vector3>();
	}
}
