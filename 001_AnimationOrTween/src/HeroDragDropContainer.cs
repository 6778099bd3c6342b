/*
 * A drop slot that tracks at most one HeroDropItem. Populating or replacing reparents the item
 * here and raises OnItemChanged; replacing first sends the previous item to returnContainer. The
 * clear methods only forget the item, one with notification and one without.
 */
using UnityEngine;
using Photon.MmoDemo.Common;

public class HeroDragDropContainer : UIDragDropContainer {
	[SerializeField]
	UIDragDropContainer returnContainer;
	[SerializeField]
	DeckSlot			slotId;
	[SerializeField]
	public UIGrid		grid;
	[SerializeField]
	TweenScale 			onHoverScaleTween;
	
	HeroDropItem containedItem;
	
	public DeckSlot SlotId {
		get { return slotId; }
	}
	
	public HeroDropItem ContainedItem {
		get { return containedItem; }
	}
	public event System.Action OnItemChanged;
	
	void Awake()
	{
		// Starts in the un-hovered scale.
		OnHover(false);
	}
	
	public void OnHover(bool isOver)
	{
		if(onHoverScaleTween == null)
			return;
		
		if(isOver)
		{
			onHoverScaleTween.PlayForward();
		}
		else
		{
			onHoverScaleTween.PlayReverse();
		}
	}
	
	public string GetContainedItemInstanceId()
	{
		if(containedItem == null)
		{
			// Returns an empty string when the slot is empty, so callers can compare ids without a
			// null check.
			return string.Empty;
		}
		return containedItem.HeroInstanceId;
	}
	
	public void PopulateWithItem(HeroDropItem item)
	{
		if(containedItem != null)
		{
			Debug.LogWarning("Possible error state: slot " + name + " already has a contained item " + containedItem.name, this);
		}
		
		item.SetParent(this);
		containedItem = item;
		
		if(OnItemChanged != null)
		{
			OnItemChanged();
		}
	}
	
	public void ReplaceContainedItem(HeroDropItem item)
	{
		ReturnContainedItemToReturnContainer();
		
		item.SetParent(this);
		containedItem = item;
		
		if(OnItemChanged != null)
		{
			OnItemChanged();
		}
	}
	
	public void ReturnContainedItemToReturnContainer()
	{
		if(containedItem == null)
		{
			return;
		}
		// No OnItemChanged here; ReplaceContainedItem raises it once, after the new item is in
		// place.
		containedItem.SetParent(returnContainer);
		containedItem = null;
	}
	
	public void  ClearContainedItem()
	{
		containedItem = null;
		
		if(OnItemChanged != null)
		{
			OnItemChanged();
		}
	}
	
	public void  ClearContainedItemWithoutCallback()
	{
		containedItem = null;
	}	
}
