/*
 * Temporary obstacle with a load-active flag, a width and a height. Its gizmos show an upright
 * rectangle in the object's local XY plane: always as an outline, and as a thin filled slab when
 * selected.
 */
using UnityEngine;
using Photon.MmoDemo.Common;

[AddComponentMenu("Dungeon Scripting/Temporary Obstacle")]
public class PlaceableTempObstacle : PlaceableEntity
{
    public bool activeOnLoad = false;
    public float width = 2;
    public float height = 2;

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red.GetFadedColor (0.5f);
        
        float halfWidth = width * 0.5f;
        float halfHeight = height * 0.5f;
        // Corners sit at ±width/2 on local X and ±height/2 on local Y. p1 and p2 are opposite
        // corners, as are p3 and p4.
        Vector3 p1 = transform.position + transform.rotation * new Vector3(-halfWidth, -halfHeight, 0);
        Vector3 p2 = transform.position + transform.rotation * new Vector3(halfWidth, halfHeight, 0);
        Vector3 p3 = transform.position + transform.rotation * new Vector3(-halfWidth, halfHeight, 0);
        Vector3 p4 = transform.position + transform.rotation * new Vector3(halfWidth, -halfHeight, 0);
        
        Gizmos.DrawLine ( p3, p2 );
        Gizmos.DrawLine ( p2, p4 );
        Gizmos.DrawLine ( p4, p1 );
        Gizmos.DrawLine ( p1, p3 );
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red.GetFadedColor (0.5f);

        var lastGizmosMatrix = Gizmos.matrix;
        var newGizmosMatrix = new Matrix4x4();
        // Unit scale, so the object's own scale does not resize the slab.
        newGizmosMatrix.SetTRS(transform.position, transform.rotation, Vector3.one);
        Gizmos.matrix = newGizmosMatrix;

        Gizmos.DrawCube(Vector3.zero, new Vector3(width, height, 0.005f));

        // Restoring the matrix keeps gizmos drawn afterwards from inheriting this transform.
        Gizmos.matrix = lastGizmosMatrix;
    }
}
