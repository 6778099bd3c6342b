// Replaces NGUI: UIDragDropItem, an object the player can drag (by UICamera's OnDragStart, OnDrag and OnDragEnd events) out of its grid or table and drop onto a UIDragDropContainer.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    /// <summary>Drag a copy and leave the original in place.</summary>
    public bool cloneOnDrag = false;

    protected Transform mTrans;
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

    protected virtual void Start()
    {
        mTrans = transform;
        mCollider = collider;
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    protected virtual void OnDragStart()
    {
        if (!enabled || mTouchID != int.MinValue)
        {
            return;
        }
        if (mTrans == null)
        {
            Start();
        }
        if (cloneOnDrag)
        {
            GameObject clone = NGUITools.AddChild(mTrans.parent.gameObject, gameObject);
            clone.transform.localPosition = mTrans.localPosition;
            clone.transform.localRotation = mTrans.localRotation;
            clone.transform.localScale = mTrans.localScale;
            UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
            item.Start();
            item.OnDragDropStart();
        }
        else
        {
            OnDragDropStart();
        }
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (enabled && mTouchID == UICamera.currentTouchID)
        {
            OnDragDropMove(new Vector3(delta.x, delta.y, 0f));
        }
    }

    protected virtual void OnDragEnd()
    {
        if (enabled && mTouchID == UICamera.currentTouchID)
        {
            OnDragDropRelease(UICamera.hoveredObject);
        }
    }

    /// <summary>Lifts the item out of its parent onto the drag root.</summary>
    protected virtual void OnDragDropStart()
    {
        if (mDragScrollView != null)
        {
            mDragScrollView.enabled = false;
        }
        if (mCollider != null)
        {
            mCollider.enabled = false;
        }
        mTouchID = UICamera.currentTouchID;
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);
        if (UIDragDropRoot.root != null)
        {
            mTrans.parent = UIDragDropRoot.root;
        }
        Vector3 pos = mTrans.localPosition;
        pos.z = 0f;
        mTrans.localPosition = pos;
        NGUITools.MarkParentAsChanged(gameObject);
        if (mTable != null)
        {
            mTable.repositionNow = true;
        }
        if (mGrid != null)
        {
            mGrid.repositionNow = true;
        }
    }

    protected virtual void OnDragDropMove(Vector3 delta)
    {
        mTrans.localPosition += delta;
    }

    /// <summary>
    /// Drops the item into the container under it, or back where it came from; a clone is
    /// destroyed.
    /// </summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (cloneOnDrag)
        {
            NGUITools.Destroy(gameObject);
            return;
        }
        mTouchID = int.MinValue;
        if (mCollider != null)
        {
            mCollider.enabled = true;
        }
        UIDragDropContainer container = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
        if (container != null)
        {
            mTrans.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
            Vector3 pos = mTrans.localPosition;
            pos.z = 0f;
            mTrans.localPosition = pos;
        }
        else
        {
            mTrans.parent = mParent;
        }
        mParent = mTrans.parent;
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);
        if (mDragScrollView != null)
        {
            mDragScrollView.enabled = true;
        }
        NGUITools.MarkParentAsChanged(gameObject);
        if (mTable != null)
        {
            mTable.repositionNow = true;
        }
        if (mGrid != null)
        {
            mGrid.repositionNow = true;
        }
    }
}
