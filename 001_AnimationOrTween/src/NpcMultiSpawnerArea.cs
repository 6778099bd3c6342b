/*
 * Defines one spawn region under an NpcMultiSpawner, shaped as a circle, a rectangle or a single
 * point, and GetPoint returns random positions inside it. The parent link is set lazily while
 * gizmos are drawn: when parentSpawner is null, InitParent looks up the NpcMultiSpawner on the
 * parent object and registers this area with it. The parent's colour and flags then decide what is
 * drawn. GetPoint and DrawRect share RotatePoint, so sampled points and the outline use the same
 * mapping.
 */
using System;
using UnityEngine;

[AddComponentMenu("Placeable Entities/NpcMultiSpawnerArea")]
public class NpcMultiSpawnerArea : MonoBehaviour
{
    public enum SpawnerAreaType
    {
        CIRCLE,
        RECTANGLE,
        POINT
    }

    [SerializeField] SpawnerAreaType areaType;
    [SerializeField] float weight = 1.0f;
    [SerializeField] Vector2 size = Vector2.one;
    
    /// <summary>
    /// Not serialized. Whenever it is null, the next gizmo callback runs InitParent again.
    /// </summary>
    private NpcMultiSpawner parentSpawner;

    private Vector3 demoSpawnPoint;
    private static float pointSize = 2f;

    void Awake()
    {
        int preventStripping = (int)weight;
        preventStripping++;
    }

    private void InitParent()
    {
        // Only the immediate parent object is searched.
        parentSpawner = transform.parent.gameObject.GetComponent<NpcMultiSpawner>();
        if( parentSpawner != null )
        {
            parentSpawner.InitChildArea( this );
        }
        else
        {
            Debug.LogError( "Spawner Area isnt a child of a NpcMultiSpawner!" );
        }   
    }

    void OnDrawGizmos()
    {
        if (parentSpawner == null)  
        {
            InitParent();
        }

        if (!parentSpawner.showBoundsAlways)
        {
            return;
        }
           
        DrawBounds( false );
    }

    void OnDrawGizmosSelected()
    {
         if (parentSpawner == null)  
        {
            InitParent();
        }

        // Highlighted bounds are drawn here only when OnDrawGizmos skipped them. A selected area
        // therefore gets one outline: dimmed when showBoundsAlways is on, full colour when it is
        // off.
        if (!parentSpawner.showBoundsAlways)
        {
            DrawBounds( true );
        }    

        DrawDemoPoint();   
    }

    private void DrawBounds( bool highlight )
    {
        if( highlight )            
        {
             Gizmos.color = parentSpawner.debugColor;
        }
        else
        {
             Gizmos.color = parentSpawner.debugColor * new Color( 0.75f, 0.75f, 0.75f, 1 );
        }

        switch( areaType )
        {
            case SpawnerAreaType.CIRCLE:
                // The circle uses size.x as its radius; size.y is ignored.
                Gizmos.DrawWireSphere( transform.position, size.x );
                break;
            case SpawnerAreaType.RECTANGLE:
                DrawRect();
                break;
            case SpawnerAreaType.POINT:
                DrawPoint( transform.position );
                break;
        }
    }

    private void DrawDemoPoint()
    {
        Gizmos.color = Color.blue;

        if( parentSpawner.showDemoPoints )
        {
            // A fresh random point is taken on every repaint, so the blue marker moves each time
            // the scene view redraws.
            demoSpawnPoint = GetPoint();
            DrawPoint( demoSpawnPoint );
        }
    }

    private void DrawRect()
    {
        //Based off rectangle spawn code
        Vector3 p = transform.position;
        Vector2 halfSize = new Vector2( size.x * 0.5f, size.y * 0.5f );
        
        //Forward lines
        Gizmos.DrawLine( p + RotatePoint( new Vector2( -halfSize.x, halfSize.y ) ), p + RotatePoint( new Vector2( halfSize.x, halfSize.y ) ) );
        Gizmos.DrawLine( p + RotatePoint( new Vector2( -halfSize.x, -halfSize.y ) ), p + RotatePoint( new Vector2( halfSize.x, -halfSize.y ) ) );

        //Finish Diag
        Gizmos.DrawLine( p + RotatePoint( new Vector2( halfSize.x, -halfSize.y ) ), p + RotatePoint( new Vector2( halfSize.x, halfSize.y ) ) );
        Gizmos.DrawLine( p + RotatePoint( new Vector2( -halfSize.x, -halfSize.y ) ), p + RotatePoint( new Vector2( -halfSize.x, halfSize.y ) ) );
    }

    private void DrawPoint( Vector3 p )
    {
        Gizmos.DrawLine( new Vector3( p.x, p.y, p.z - pointSize ), new Vector3( p.x, p.y, p.z + pointSize ) );
        Gizmos.DrawLine( new Vector3( p.x - pointSize, p.y, p.z ), new Vector3( p.x + pointSize, p.y, p.z ) );
    }

	public Vector3 GetPoint()
    {
        switch( areaType )
        {
            case SpawnerAreaType.CIRCLE:
                // Radius and angle are each drawn uniformly, giving an offset in the XZ plane out
                // to size.x, with rotation not applied. For example, radius 2 and angle π/2 give
                // an offset of about (0, 0, 2).
                float radius = UnityEngine.Random.Range( 0.0f, size.x );
                float orientation = UnityEngine.Random.Range( 0.0f, 2.0f * Mathf.PI );
            
                return transform.position + new Vector3( Mathf.Cos( orientation ) * radius, 0, Mathf.Sin( orientation ) * radius );  
            case SpawnerAreaType.RECTANGLE:
                // Each axis is drawn from 0 to its size and then shifted by half. For size (4, 2)
                // this gives x in [-2, 2] and local z in [-1, 1] before rotation.
                return transform.position + RotatePoint( new Vector2( UnityEngine.Random.Range( 0.0f, size.x ) - size.x * 0.5f, UnityEngine.Random.Range( 0.0f, size.y ) - size.y * 0.5f )  );
            case SpawnerAreaType.POINT:
                return transform.position;
        }
            // Reached only for an areaType outside the three cases; Vector2.zero converts to the
            // world origin.
            return Vector2.zero;
    }
    
    private Vector3 RotatePoint( Vector2 point )
    {
        // Maps the 2D point onto local XZ (its y becomes z) and then applies the full transform
        // rotation.
        return transform.rotation * new Vector3( point.x, 0, point.y );
    }
}
