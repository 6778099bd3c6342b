/*
 * Circular spawn area: exports origin, rotation, weight and radius as a CircleNpcSpawnArea, and
 * draws a wire sphere of that radius.
 */
using UnityEngine;
using Photon.MmoDemo.Common;

[AddComponentMenu("Placeable Entities/Npc Circle Spawn Area")]
public class NpcCircleSpawnArea : NpcSpawnArea
{
	[SerializeField]
	public float radius = 2;

	public override Photon.MmoDemo.Common.NpcSpawnArea CreateSerializationData ()
	{
		return new CircleNpcSpawnArea
		{
			Origin = transform.position.ToSerializableVector3(),
			Rotation = transform.rotation.ToSerializableQuaternion(),
			ExplicitWeight = explicitWeight,
			Radius = radius,
		}
			;
	}
	
	protected override void DoDrawBounds() {
		// Drawn in whatever colour DrawBounds set just before this call.
		Gizmos.DrawWireSphere(this.transform.position, radius);
	}
}
