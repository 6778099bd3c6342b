using UnityEngine;

using Detour;

/// <summary>
/// The nav-mesh half of IdiotArrow: the point a path polygon contributes to the arrow's path.
/// </summary>
public sealed partial class IdiotArrow
{
	/// <summary>
	/// Fails for the empty slots (ref 0) of the array GetPath returns. For a polygon it gives the
	/// nav-mesh point nearest the tracked target when that point lies in the polygon, and fails
	/// for the other polygons, whose points the Detour query does not expose.
	/// </summary>
	private bool GetCenterPointInPoly(dtPolyRef polyRef, out dtVector3 midpoint) {
		midpoint = new dtVector3(0f, 0f, 0f);
		if (polyRef == (dtPolyRef)0) {
			return false;
		}

		DetourCrowd.dtCrowd crowd = GameController.Instance.NavigationController.Crowd;
		dtNavMeshQuery query = crowd.getNavMeshQuery();
		Vector3 target = (targetTransform != null) ? targetTransform.position : this.targetPosition;

		dtPolyRef nearestRef = (dtPolyRef)0;
		dtStatus stat = query.findNearestPoly(target.ToDtVector3(), crowd.getQueryExtents(), crowd.getFilter(), ref nearestRef, ref midpoint);
		return dtStatus.dtStatusSucceed(stat) && nearestRef == polyRef;
	}
}
