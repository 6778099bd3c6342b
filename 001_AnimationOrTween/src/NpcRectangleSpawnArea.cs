/*
 * Rectangular spawn area: exports origin, rotation, weight, width and height as a
 * RectangleNpcSpawnArea, and outlines the rectangle around its position on the ground plane.
 */
using UnityEngine;
using Photon.MmoDemo.Common;

[AddComponentMenu("Placeable Entities/Npc Rectangle Circle Spawn Area")]
public class NpcRectangleSpawnArea : NpcSpawnArea 
{
	[SerializeField]
	public float width = 2;

	[SerializeField]
	public float height = 2;

	protected override void DoDrawBounds ()
	{
		Vector3 p = this.transform.position;
		// Corners sit at ±width/2 and ±height/2, so the default 2 by 2 gives ±1.
		Vector2 halfSize = new Vector2(this.width*0.5f, this.height*0.5f);
		
		//Forward lines
		Gizmos.DrawLine (p + RotatePoint(new Vector2 (-halfSize.x, halfSize.y)), p + RotatePoint(new Vector2 (halfSize.x, halfSize.y)));
		Gizmos.DrawLine (p + RotatePoint(new Vector2 (-halfSize.x, -halfSize.y)), p + RotatePoint(new Vector2 (halfSize.x, -halfSize.y)));

		//Finish Diag
		Gizmos.DrawLine (p + RotatePoint(new Vector2 (halfSize.x, -halfSize.y)), p + RotatePoint(new Vector2 (halfSize.x, halfSize.y)));
		Gizmos.DrawLine (p + RotatePoint(new Vector2 (-halfSize.x, -halfSize.y)), p + RotatePoint(new Vector2 (-halfSize.x, halfSize.y)));
	}

	public override Photon.MmoDemo.Common.NpcSpawnArea CreateSerializationData ()
	{
		return new RectangleNpcSpawnArea
		{
			Origin = transform.position.ToSerializableVector3(),
			Rotation = transform.rotation.ToSerializableQuaternion(),
			ExplicitWeight = explicitWeight,
			Width = width,
			Height = height,
		}
			;
	}

	private Vector3 RotatePoint(Vector2 point)
	{
		// Rebuilds the point from its length and an angle measured from +X, minus the yaw
		// (eulerAngles.y); pitch and roll are ignored. Vector2.Angle is unsigned, so the sign of y
		// chooses between the angle and 360 minus it. At yaw 0, (1, 1) gives 315°, which becomes
		// (1, 0, -1).
		float angle;
		if (point.y < 0) {
			angle = Mathf.Deg2Rad * (Vector2.Angle(new Vector2(1, 0), point) - transform.rotation.eulerAngles.y);
		}
		else {
			angle = Mathf.Deg2Rad * (360 - Vector2.Angle(new Vector2(1, 0), point) - transform.rotation.eulerAngles.y);
		}
		float magnitude = point.magnitude;
		return new Vector3(Mathf.Cos(angle) * magnitude, 0, Mathf.Sin(angle) * magnitude);
	}
}
