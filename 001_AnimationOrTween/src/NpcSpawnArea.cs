/*
 * Base spawn area: exports its position, rotation and explicit weight as serialization data and
 * draws its bounds. Subclasses override CreateSerializationData and DoDrawBounds to add their
 * shape.
 */
using UnityEngine;
using Photon.MmoDemo.Common;

[AddComponentMenu("Placeable Entities/Npc Spawn Area")]
public class NpcSpawnArea : MonoBehaviour
{
	[SerializeField]
	public float explicitWeight = 0;

	public void DrawBounds( bool selected = true )
	{
		Color oldColor = Gizmos.color;
		// The current colour is swapped for GetFadedColor(0.5f) only while DoDrawBounds runs, then
		// restored.
		Gizmos.color = Gizmos.color.GetFadedColor (0.5f);

		this.DoDrawBounds ();

		Gizmos.color = oldColor;
	}

	public virtual Photon.MmoDemo.Common.NpcSpawnArea CreateSerializationData ()
	{
		return new Photon.MmoDemo.Common.NpcSpawnArea
		{
			Origin = transform.position.ToSerializableVector3(),
			Rotation = transform.rotation.ToSerializableQuaternion(),
			ExplicitWeight = explicitWeight,
		}
			;
	}

	protected virtual void DoDrawBounds ()
	{


		Vector3 p = transform.position;
		// The default shape is a cross through the position, 4 units long along world Z and X.
		Gizmos.DrawLine (new Vector3 (p.x, p.y, p.z - 2), new Vector3 (p.x, p.y, p.z + 2));
		Gizmos.DrawLine (new Vector3 (p.x - 2, p.y, p.z), new Vector3 (p.x + 2, p.y, p.z));
	}
}
