// Replaces NGUI: UIDragDropItem, an object the player can drag (by UICamera's OnDragStart, OnDrag and OnDragEnd events) out of its grid or table and drop onto a UIDragDropContainer.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    /// <summary>Read by the game's items; nothing here drags a copy, so the item itself moves.</summary>
    public bool cloneOnDrag = false;

    // The game's items (HeroDropItem, DragDropCrystal) read and set these under these names.
    protected Transform mTrans;
    /// <summary>Where the item came from (and goes back to if dropped on no container).</summary>
    protected Transform mParent;
    protected Collider mCollider;
    protected UIRoot mRoot;
    protected UIGrid mGrid;
    protected UITable mTable;
    /// <summary>The touch dragging this item (int.MinValue when none).</summary>
    protected int mTouchID = int.MinValue;
    protected UIDragScrollView mDragScrollView;

    /// <summary>The transform is known from creation: items are placed in their slots before their first frame.</summary>
    protected virtual void Awake()
    {
        mTrans = transform;
    }

    /// <summary>Takes the collider and the scroll view forwarder that a drag switches off while it lasts.</summary>
    protected virtual void Start()
    {
        mCollider = collider;
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    /// <summary>A drag begins, unless another touch is dragging the item already.</summary>
    protected virtual void OnDragStart()
    {
        if (enabled && mTouchID == int.MinValue)
        {
            OnDragDropStart();
        }
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (DraggedByThisTouch())
        {
            OnDragDropMove(delta);
        }
    }

    protected virtual void OnDragEnd()
    {
        if (DraggedByThisTouch())
        {
            OnDragDropRelease(UICamera.hoveredObject);
        }
    }

    bool DraggedByThisTouch()
    {
        return enabled && mTouchID == UICamera.currentTouchID;
    }

    /// <summary>Lifts the item out of its parent onto the drag root; the grid or table it left closes up.</summary>
    protected virtual void OnDragDropStart()
    {
        mTouchID = UICamera.currentTouchID;
        mParent = mTrans.parent;
        ShowDragging(true);
        if (UIDragDropRoot.root != null)
        {
            mTrans.parent = UIDragDropRoot.root;
        }
        LayOutAgain(mParent);
    }

    protected virtual void OnDragDropMove(Vector3 delta)
    {
        mTrans.localPosition += delta;
    }

    /// <summary>Puts the item into the container under the touch, or back where it came from.</summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        mTouchID = int.MinValue;
        UIDragDropContainer container = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
        if (container != null)
        {
            mParent = container.reparentTarget != null ? container.reparentTarget : container.transform;
        }
        mTrans.parent = mParent;
        ShowDragging(false);
        LayOutAgain(mParent);
    }

    /// <summary>While dragged, the item takes no touches itself and does not scroll its view.</summary>
    void ShowDragging(bool dragging)
    {
        if (mCollider != null)
        {
            mCollider.enabled = !dragging;
        }
        if (mDragScrollView != null)
        {
            mDragScrollView.enabled = !dragging;
        }
    }

    /// <summary>The grid or table holding the place lays its children out again.</summary>
    void LayOutAgain(Transform place)
    {
        mGrid = NGUITools.FindInParents<UIGrid>(place);
        mTable = NGUITools.FindInParents<UITable>(place);
        if (mGrid != null)
        {
            mGrid.repositionNow = true;
        }
        if (mTable != null)
        {
            mTable.repositionNow = true;
        }
    }
}
