// Part of the NGUI stand-in: what SpringPanel and SpringPosition share, a glide of the object's local position to a target that closes a share of the gap each frame.
using UnityEngine;

public abstract class Spring : MonoBehaviour
{
    /// <summary>How hard the springs the UI starts itself pull (keeping contents in view, placing grid cells).</summary>
    public const float DefaultStrength = 10f;

    public Vector3 target = Vector3.zero;
    float strength = DefaultStrength;

    /// <summary>Takes the object from where it is to the next position of its glide.</summary>
    protected abstract void Move(Vector3 from, Vector3 to);

    protected virtual void Update()
    {
        Vector3 from = transform.localPosition;
        Vector3 gap = target - from;
        // The share closed grows with the strength and the frame's time; within half a unit the glide ends on the target.
        Vector3 to = gap.sqrMagnitude <= 0.25f ? target : from + gap * (1f - (float)System.Math.Exp(-strength * Time.deltaTime));
        Move(from, to);
        enabled = to != target;
    }

    /// <summary>Sends the object gliding to the position, or turns the glide under way toward it.</summary>
    protected static T Glide<T>(GameObject go, Vector3 pos, float strength) where T : Spring
    {
        T spring = go.GetComponent<T>();
        if (spring == null)
        {
            spring = go.AddComponent<T>();
        }
        spring.target = pos;
        spring.strength = strength;
        spring.enabled = true;
        return spring;
    }
}
