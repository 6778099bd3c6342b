/*
 * Shows one crystal in the summon grid and tracks it through a drag into a slot. Init sets the
 * sprite and listens for drops; a drop into a new container hides the crystal and waits for the
 * parent panel to confirm, which deactivates the item, or cancel, which shows it again and re-arms
 * drop handling.
 */
using UnityEngine;
using System;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public class SummonHeroesGridItem : MonoBehaviour
{
	[SerializeField]
	private UISprite sprite;
	
	[SerializeField]
	private DragDropCrystal dragDropComponent;

	private SummonHeroesPanel Parent { get; set; }
	public InventoryItemDefinition ItemDef { get; private set; }
	
    public void Init(SummonHeroesPanel parentPanel, InventoryItemDefinition crystalDefinition)
	{
		if (crystalDefinition == null)
		{
			throw new ArgumentNullException("crystalDefinition");
		}
		Parent = parentPanel;
		ItemDef = crystalDefinition;
		sprite.spriteName = Util.GetSpriteNameForItemDef(ItemDef);
		var crystalClick = gameObject.GetComponentInChildren<CrystalClickForInfo>();
		if (crystalClick != null)
		{
			crystalClick.SetCrystalDef(ItemDef);
		}
		dragDropComponent.OnDropped += OnDropped;
	}
	
	/// <summary>
	/// A disabled item is grayed and cannot be dragged.
	/// </summary>
	public void SetEnabled(bool enable)
	{
		sprite.color = enable ? Color.white : Color.gray;
		dragDropComponent.enabled = enable;
	}
	
	/// <summary>
	/// Drop handling is off while a confirm or cancel is pending, so a second drop cannot subscribe
	/// twice.
	/// </summary>
	private void OnDropped(bool newContainer)
	{
		if (newContainer)
		{
			dragDropComponent.OnDropped -= OnDropped;
			
			dragDropComponent.ShowCrystal(false);
			Parent.OnConfirmCrystalSlotted += OnConfirmCrystalSlotted;
			Parent.OnCancelCrystalSlotted += OnCancelCrystalSlotted;
		}
	}
	
	void OnConfirmCrystalSlotted()
	{
		Parent.OnConfirmCrystalSlotted -= OnConfirmCrystalSlotted;
		Parent.OnCancelCrystalSlotted -= OnCancelCrystalSlotted;
		NGUITools.SetActive(gameObject, false);
	}
	
	void OnCancelCrystalSlotted()
	{
		Parent.OnConfirmCrystalSlotted -= OnConfirmCrystalSlotted;
		Parent.OnCancelCrystalSlotted -= OnCancelCrystalSlotted;
		dragDropComponent.ShowCrystal(true);
		dragDropComponent.OnDropped += OnDropped;
	}
}
