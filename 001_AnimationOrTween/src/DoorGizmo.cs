/*
 * When selected, draws a wire bar and sphere in the object's local space.
 */
using UnityEngine;

public class DoorGizmo : MonoBehaviour {

    void OnDrawGizmosSelected () {
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube(new Vector3(0, 1, 0), new Vector3(4, .25f, .25f));
		Gizmos.DrawWireSphere(new Vector3(0, 1, .5f), .25f); 
		Gizmos.matrix = Matrix4x4.identity;

	}
}
