/*
 * Draws a colored editor gizmo sphere at this point, scaled by its world x scale.
 */
using UnityEngine;

public class MapPlacementPoint : MonoBehaviour
{
    public Color ppColor = Color.green;
    const int radius = 10;

    void OnDrawGizmos()
    {
        Gizmos.color = ppColor;
        Gizmos.DrawSphere(transform.position, radius * transform.lossyScale.x);
    }
}
