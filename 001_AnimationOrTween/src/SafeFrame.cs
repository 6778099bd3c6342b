/*
 * Draws an editor-only rectangle gizmo for a frame of size times sizeMultiplier cells, with
 * spacing between cells. The X and Y anchors place it relative to the object's position.
 * GetFullSize reports the frame's size on each axis as size times multiplier plus multiplier times
 * spacing.
 */
using UnityEngine;

public class SafeFrame : MonoBehaviour
{
	public Vector2 size = new Vector2(960, 640);
	
	public Vector2 sizeMultiplier = new Vector2(1,1);
	
	public SafeFrameAnchorX anchorX;
	public SafeFrameAnchorY anchorY;
	
	public float spacing;
	
	public Color mainColor = Color.white;
	
	private float xoffset;
	private float yoffset;
	void Awake()
	{
	}
	
	/// <summary>
	/// Example: size 960x640, multiplier 2x1 and spacing 10 give 1940x650.
	/// </summary>
	public Vector2 GetFullSize()
	{
		return new Vector2(this.size.x * sizeMultiplier.x + sizeMultiplier.x * spacing, size.y * sizeMultiplier.y + sizeMultiplier.y * spacing);
	}
	
	//Editor draw
	void OnDrawGizmos()
	{
		// Half extents count spacing only between cells. A multiplier of 2 with spacing 10 gives a
		// half width of 960 + 5 = 965.
		float halfWidth = this.size.x * sizeMultiplier.x * 0.5f +(sizeMultiplier.x - 1) * spacing * 0.5f;
		float halfHeight = this.size.y * sizeMultiplier.y * 0.5f + (sizeMultiplier.y - 1) * spacing * 0.5f;
	
		
		// Left shifts the box right by half its width so its left edge sits on the object, and
		// Right does the reverse. Top shifts it down so its top edge sits on the object, and
		// Bottom does the reverse.
		switch(anchorX)
		{
		case SafeFrameAnchorX.Left: xoffset = halfWidth;
				break;
		case SafeFrameAnchorX.Centered: xoffset = 0;	
				break;
		case SafeFrameAnchorX.Right: xoffset = -halfWidth;
				break;
		}
		
		switch(anchorY)
		{
		case SafeFrameAnchorY.Top: yoffset = -halfHeight;
			break;
		case SafeFrameAnchorY.Centered: yoffset = 0;	
			break;
		case SafeFrameAnchorY.Bottom: yoffset = halfHeight;
			break;
		}
		
		//Get the position
		Vector3 pos = this.gameObject.transform.position;
		
		//Calculate the verts
		float left = -halfWidth + pos.x + xoffset;
		float right = halfWidth + pos.x + xoffset;
		
		float bottom = -halfHeight + pos.y + yoffset;
		float top = halfHeight + pos.y + yoffset;
		
		Gizmos.color = mainColor;	
		
		//vertical - 1
		Gizmos.DrawLine(new Vector3(left,bottom,pos.z), new Vector3(left,top,pos.z)); 
		//horizontal - 1
		Gizmos.DrawLine(new Vector3(left,bottom,pos.z), new Vector3(right,bottom,pos.z)); 
		//vertical - 2
		Gizmos.DrawLine(new Vector3(right,bottom,pos.z), new Vector3(right,top,pos.z)); 
		//horizontal - 2
		Gizmos.DrawLine(new Vector3(left,top,pos.z), new Vector3(right,top,pos.z));  
	}
}
