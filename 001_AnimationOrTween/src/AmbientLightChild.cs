/*
 * On Start, asks LightingController, if one exists, to light this object.
 */
using UnityEngine;

public class AmbientLightChild : MonoBehaviour
{
	private void Start()
	{
		if(!LightingController.HasInstance)
		{
			return;
		}
		
		LightingController.Instance.LightMe(gameObject, false);
	}
}
