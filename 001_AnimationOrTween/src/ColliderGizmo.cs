/*
 * Draws translucent scene-view shapes that match the object's box or sphere collider, brighter
 * when selected, and enableDrawing can switch them off.
 */
using UnityEngine;

public class ColliderGizmo : MonoBehaviour {

	[HideInInspector]
	public BoxCollider box;
	
	[HideInInspector]
	public SphereCollider sphere;

	public bool enableDrawing = true;
	public Color color = new Color(0.2f, 1f, 0.2f, 0.5f);
    
    void OnDrawGizmos () {
        DrawGizmos(false);
    }

    void OnDrawGizmosSelected() {
        DrawGizmos(true);
	}

	void DrawGizmos (bool isSelected) {

		if (!enableDrawing) {
			return;
		}

		// With no collider attached, both cached references are dropped so no stale shape is
		// drawn.
		if (collider == null) {
			box = null;
			sphere = null;
			return;
		}

		if (box == null && collider is BoxCollider) {
			box = GetComponent<BoxCollider>();
		}

		if (sphere == null && collider is SphereCollider) {
			sphere = GetComponent<SphereCollider>();
		}

		Gizmos.color = ColorUtil.GetFadedColor(color, isSelected ? 0.5f : 0.25f);
		// The matrix lets the collider's center and size be drawn in the object's own space; it is
		// reset afterwards so later gizmos are unaffected.
		Gizmos.matrix = transform.localToWorldMatrix;

		if (box != null) {
			Gizmos.DrawCube(box.center, box.size);
		}

		if (sphere != null) {
			Gizmos.DrawSphere(sphere.center, sphere.radius);
		}

		Gizmos.matrix = Matrix4x4.identity;
	}
}
