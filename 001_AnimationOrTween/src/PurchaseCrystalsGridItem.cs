/*
 * One selectable crystal cell in the purchase grid. Init binds it to a definition and its sprite,
 * and OnClick highlights the cell and reports the click to its owning panel, which clears the
 * previous highlight.
 */
using System;
using Photon.MmoDemo.Common;
using UnityEngine;

public class PurchaseCrystalsGridItem : MonoBehaviour
{
	[SerializeField]
	private UISprite sprite;
	[SerializeField]
	private GameObject highlightBackground;

	private PurchaseCrystalsPanel parent;
	private InventoryItemDefinition crystalDef;

    public void Init( PurchaseCrystalsPanel parentPanel, InventoryItemDefinition crystalDef )
    {
		// A null definition is rejected here. A null parent panel is allowed, and OnClick then
		// only highlights the cell.
		if (crystalDef == null)
		{
			throw new ArgumentNullException("crystalDef");
		}

        this.parent = parentPanel;
		this.crystalDef = crystalDef;
		this.sprite.spriteName = Util.GetSpriteNameForItemDef(this.crystalDef);
	}

	public void Highlight(bool highlight)
	{
		NGUITools.SetActive(highlightBackground, highlight);
	}

    public void OnClick()
    {
		this.Highlight(true);

        if( parent != null )
        {
            parent.OnCrystalClicked( this, crystalDef );
        }
    }
}
