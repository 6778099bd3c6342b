/*
 * Draws an editor-only plus-shaped gizmo at the object's position in mainColor, each arm reaching
 * size world units.
 */
using UnityEngine;

public class SafeNode : MonoBehaviour
{
	public float size = 0.5f;
	public Color mainColor = Color.white;
	
	//Editor draw
	void OnDrawGizmos()
	{
		//Get the position
		Vector3 pos = this.gameObject.transform.position;
	
		Gizmos.color = mainColor;	
		
		//Draw the +
		Gizmos.DrawLine(new Vector3(pos.x,pos.y - size,pos.z), new Vector3(pos.x,pos.y + size,pos.z)); 
		Gizmos.DrawLine(new Vector3(pos.x - size,pos.y,pos.z), new Vector3(pos.x + size,pos.y,pos.z)); 
	}
}
