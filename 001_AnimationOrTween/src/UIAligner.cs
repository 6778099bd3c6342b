/*
 * Places the listed objects in order, starting at the first object's position or at this object's,
 * each shifted by offset from the previous one. It runs on every gizmo draw in edit mode.
 */
using UnityEngine;

public class UIAligner : MonoBehaviour 
{	
	[SerializeField]
	private GameObject[] objects;
	[SerializeField]
	private Vector3 offset;
	[SerializeField]
	private bool alignFromFirst;
	
	public void Align()
	{
		if(objects == null || objects.Length <= 0)
		{
			return;
		}
		
		int i = 0;
		Vector3 firstPos;
		if(alignFromFirst)
		{
			firstPos = objects[0].transform.position;
		}
		else
		{
			firstPos= this.transform.position;
		}
		
		foreach(GameObject child in this.objects)
		{
			child.transform.position = firstPos;
		    
			firstPos += offset;
			
			i++;
		}
	}
	
	void OnDrawGizmos()
	{
		//Only in edit mode
		if(!Application.isPlaying)
		{
			Align();
		}
	}
}
