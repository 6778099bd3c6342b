/*
 * When the fire key is pressed, spawns numToSpawn copies of the child object, each placed one
 * offset step further than the last.
 */
using UnityEngine;


public class ChildSpawnerForTesting : MonoBehaviour
{
	// Public member data
	public string fireKey = "g";
	public GameObject child;
	public Vector3 offset;
	public int numToSpawn = 5;
	
	// Private member data
	private int childCount = 0;
	
	// Functions
	
	void Update()
	{
		if(Input.GetKeyDown(fireKey))
		{
			for(int i=0; i < numToSpawn; i++)
			{
				SpawnChild();
			}
		}
	}
	
	public void SpawnChild()
	{
		childCount++;
		GameObject childInstance = Instantiate(child) as GameObject;
		// childCount keeps growing across presses, so with offset (1,0,0) the first press places
		// copies at +1 to +5 and the next press at +6 to +10.
		childInstance.transform.position = child.transform.position + (offset*childCount);
	}
}
