/*
 * Placeable throwable item with a definition id and a random flag. Its gizmos draw a small blue
 * marker, faded when unselected, plus a solid sphere when selected.
 */
using UnityEngine;
using Exit_Games.Logging;
using Photon.MmoDemo.Common;

public class PlaceableThrowableItem : PlaceableEntity
{
    [HideInInspector]public int throwableDefId;
    [HideInInspector]public bool isRandom = true;

    void OnDrawGizmos()
    {
        DrawGizmos(false);
    }
    
    void OnDrawGizmosSelected()
    {
        DrawGizmos(true);
    }

    private void DrawGizmos(bool isSelected)
    {
        var gizmoColor = isSelected ? new Color(0.25f, 0.25f, 1f) : new Color(0.25f, 0.25f, 1f).GetFadedColor(0.5f);
        Gizmos.color = gizmoColor;
        DrawBounds( isSelected );
    }

    public void DrawBounds( bool selected = true )
    {
        Color oldColor = Gizmos.color;
		DoDrawBounds ();
        // The 0.5-radius sphere is raised by 0.5, so its bottom touches the position.
        if(selected)
            Gizmos.DrawSphere( new Vector3( transform.position.x, transform.position.y + 0.5f, transform.position.z ), 0.5f );
		Gizmos.color = oldColor;
	}

    protected virtual void DoDrawBounds ()
	{
		// Arms of 1 unit run along world X and Z, plus a 1-unit upright line.
		Vector3 p = transform.position;
		Gizmos.DrawLine (new Vector3 (p.x, p.y, p.z - 1), new Vector3 (p.x, p.y, p.z + 1));
		Gizmos.DrawLine (new Vector3 (p.x - 1, p.y, p.z), new Vector3 (p.x + 1, p.y, p.z));
		Gizmos.DrawLine (new Vector3 (p.x, p.y, p.z), new Vector3 (p.x, p.y + 1, p.z));
	}
}
