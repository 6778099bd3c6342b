/*
 * Base for interactable scene components; OnInteraction does nothing unless overridden.
 */
using UnityEngine;

class Interactable : MonoBehaviour
{
	public virtual void OnInteraction()
	{
	}
}
