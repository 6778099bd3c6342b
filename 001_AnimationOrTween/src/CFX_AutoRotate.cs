/*
 * Spins the object every frame at rotation degrees per second, in Self or World space.
 */
using UnityEngine;

public class CFX_AutoRotate : MonoBehaviour {
    public Vector3 rotation;
    public Space space = Space.Self;

    Transform cachedTransform;

    void Awake() {
        cachedTransform = transform;
    }

    void Update() {
        // Scaling by deltaTime keeps speed frame-rate independent: (0,90,0) turns 90 degrees per
        // second.
        cachedTransform.Rotate(rotation * Time.deltaTime, space);
    }
}
