/*
 * Instantiates the assigned prefab once at start, then removes this component.
 */
using UnityEngine;

public class InstantiateOnStart : MonoBehaviour {
	
	[SerializeField]
	private GameObject objectToInstantiate;
	
	void Start () 
	{	
		if(objectToInstantiate != null)
		{
			Instantiate(objectToInstantiate);
		}
		
		Destroy(this);
	}
}
