/*
 * Swaps a renderer's material to match an item's affinity: InitializeWithItem subscribes to the
 * item's affinity observable, and each change re-reads the value and calls SwapToAffinity, which
 * picks one of five serialized materials. RemoveItemObservers must be called with the same item to
 * unsubscribe.
 */
using UnityEngine;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public class AffinityMaterialSwapper : MonoBehaviour
{
	[SerializeField]
	private Renderer materialReplacementRenderer;

	[SerializeField]
	private Material greenMaterial;
	
	[SerializeField]
	private Material redMaterial;
	
	[SerializeField]
	private Material blueMaterial;
	
	[SerializeField]
	private Material purpleMaterial;
	
	[SerializeField]
	private Material yellowMaterial;

	
	/// <summary>
	/// Returns null for any affinity without a case, including None.
	/// </summary>
	private Material GetMaterialForAffinity(Affinity affinity)
	{
		switch (affinity) 
		{
		case Affinity.Dark:
			return purpleMaterial;
		case Affinity.Nature:
			return greenMaterial;
		case Affinity.Fire:
			return redMaterial;
		case Affinity.Light:
			return yellowMaterial;
		case Affinity.Water:
			return blueMaterial;
		default:
			return null;
		}
	}
	
	public void InitializeWithItem(Item item)
	{
		item.AffinityType.AddObserver(OnAffinityChanged);
	}
	
	public void RemoveItemObservers(Item item)
	{
		item.AffinityType.RemoveObserver(OnAffinityChanged);
	}
	
	void OnAffinityChanged(Item item)
	{
		var updatedAffinity = item.AffinityType.Value;
		this.SwapToAffinity(updatedAffinity);
	}
	
	public void SwapToAffinity(Affinity affinity)
	{
		// None leaves the current material untouched without logging.
		if (affinity == Affinity.None)
		{
			return;
		}
		// The warnings pass this component as context so the log entry points at the object.
		if (materialReplacementRenderer == null)
		{
			Debug.LogWarning("AffinityMaterialSwapper can\'t replace materials on " + this.name + " when no renderer is set", this);
			return;
		}
		
		var material = this.GetMaterialForAffinity(affinity);
		if (material == null)
		{
			Debug.LogWarning("AffinityMaterialSwapper on " + this.name + " has null material for affinity " + affinity, this);
			return;
		}
		
		materialReplacementRenderer.material = material;
	}
}
