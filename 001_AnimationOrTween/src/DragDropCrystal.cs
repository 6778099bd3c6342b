/*
 * Drags a crystal sprite out of its grid item and tries to drop it into a
 * DragDropCrystalContainer, using NGUI's UIDragDropItem hooks. On start it records the grid item's
 * id, the local position and the sprite depth, lifts the sprite and plays a sound. While moving,
 * it tracks the container under the pointer so that only one container shows hover. On release it
 * offers the id to the container under the drop surface. The crystal always snaps back to its
 * recorded position and depth; a successful drop clears Draggable and is reported through
 * OnDropped.
 */
using System;
using Photon.MmoDemo.Common;
using UnityEngine;

public class DragDropCrystal : UIDragDropItem
{
    public event Action<DragDropCrystal> OnDragStart;

    public event Action<bool> OnDropped;

    public bool Draggable = true;

    [SerializeField]
    private AudioClip onPickedUpSoundEffect;

    [SerializeField]
    private AudioClip onSlottedSoundEffect;

    [SerializeField]
    private UISprite crystalSprite;

    private int originalWidgetDepth;

    private Vector3 originalPosition;

    private int itemId;

    private DragDropCrystalContainer lastHovered;

    protected override void OnDragDropStart()
    {
        // Returning before base.OnDragDropStart means no drag state is set up for this item.
        if (!Draggable)
        {
            return;
        }

        var item = gameObject.GetComponentInParent<SummonHeroesGridItem>();
        if (item == null) {
            Debug.LogError("Could Not find SummonHeroesGridItem");
            return;
        }

        // Release puts the item back under mParent and restores this local position.
        this.originalPosition = gameObject.transform.localPosition;

        base.OnDragDropStart();
        this.itemId = item.ItemDef.Id;
        this.originalWidgetDepth = this.crystalSprite.depth;
        // A fixed depth of 100 draws the sprite above widgets with lower depth while it is
        // dragged; release restores the saved depth.
        this.crystalSprite.depth = 100;
        AudioController.PlayUiClip(this.onPickedUpSoundEffect);

        if (this.OnDragStart != null) {
            this.OnDragStart(this);
        }
    }

    protected override void OnDragDropMove(Vector3 delta)
    {
        if (!Draggable)
        {
            return;
        }

        this.mTrans.localPosition += delta;

        if (UICamera.hoveredObject != null) {
            var container = NGUITools.FindInParents<DragDropCrystalContainer>(UICamera.hoveredObject.transform);
            // Entering a new container un-hovers the previous one first; staying over the same
            // container does nothing.
            if ((container != null) && (this.lastHovered != container)) {
                if (this.lastHovered != null) {
                    this.lastHovered.OnCrystalHover(false);
                }
                container.OnCrystalHover(true);
                this.lastHovered = container;
            } else if ((container == null) && (this.lastHovered != null)) {
                this.lastHovered.OnCrystalHover(false);
                this.lastHovered = null;
            }
        } else if (this.lastHovered != null) {
            this.lastHovered.OnCrystalHover(false);
            this.lastHovered = null;
        }
    }
    
    protected override void OnDragDropRelease(GameObject surface)
    {
        // This override does not call the base release handling, so it resets the touch id and
        // re-enables the collider itself.
        this.mTouchID = int.MinValue;
        if (this.mCollider != null) {
            this.mCollider.enabled = true;
        }

        var crystalContainer = (surface != null) ? NGUITools.FindInParents<DragDropCrystalContainer>(surface) : null;
        bool putCrystalInContainer = false;
        // The container refuses the crystal when drops are disabled or the slot is already
        // occupied; the crystal then only returns to its start.
        if ((crystalContainer != null) && crystalContainer.ReceiveCrystal(this.itemId)){
            AudioController.PlayUiClip(this.onSlottedSoundEffect);
            Draggable = false;
            putCrystalInContainer = true;
        }

        this.mTrans.parent = this.mParent;
        this.mTrans.localPosition = this.originalPosition;

        // Tells the widgets under this object that their parent changed, after the reparenting
        // above.
        NGUITools.MarkParentAsChanged(this.gameObject);

        this.crystalSprite.depth = this.originalWidgetDepth;

        if (this.OnDropped != null) {
            this.OnDropped(putCrystalInContainer);
        }
    }

    public void ShowCrystal(bool show)
    {
        // Hiding is done through alpha alone, so the object and its collider stay active.
        this.crystalSprite.alpha = show ? 1f : 0f;
    }
}
