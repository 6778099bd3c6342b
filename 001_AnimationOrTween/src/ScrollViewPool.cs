using System.Collections.Generic;
using System;
using UnityEngine;


/// <summary>
/// A class for simulating scrollable contents on a UIScrollView. This should
/// be used with a UIGrid or UITable parent (to manage vertical layout).
/// 
/// The UIScrollView's movement property should be set to
/// cover the potential scrolling value (up to the number of items available to
/// the list). Downscrolling will result in items being added to the beginning of
/// the list.
/// </summary>

public class ScrollViewPool : MonoBehaviour
{
	private UIScrollView mScroll;
	private UIGrid mGrid;
	private Vector3 gridCellSize; // used to "fake" uigrid re-list-ing
	private UITable mTable;

	private enum Direction
	{
		RightDown,
		LeftUp
	}

	public int ListCount { get; private set; }
	private int PoolCount { get { return itemPool == null ? 0 : itemPool.Count; } }
	public bool IsValid { get { return enabled && itemPool != null; } }

	private Transform cachedTransform;
	private bool dirty;
	private List<GameObject> itemPool;
	private int startIndex;
	public Action<GameObject, int> onInitializeItem;
	private float oldPosition;

	public Transform GetChild(int index) {
		return itemPool[index - startIndex].transform;
	}
	public bool IsValidIndex(int index) {
		int i = index - startIndex;
		if (i < 0 || i >= itemPool.Count)
			return false;
		return true;
	}
	public int GetIndex(GameObject child) {
		// Returns the data index, or -1 if the object is not in the pool.
		int i = itemPool.FindIndex(child.Equals);
		if (i == -1)
			return i;
		return i + startIndex;
	}

	/// <summary>
	/// Resets the scrollview with an initial set of items.
	/// </summary>
	/// <param name="newItems">New items.</param>
	/// <param name="startIndex">The index the list should start at. This is usually simply '0'</param>
	/// <param name="listCount">The number of items in the datasource.</param>
	public void SetItems(List<GameObject> newItems, int startIndex, int listCount) {
		// dirty makes the next Update take the current position as its baseline, so a reset is not
		// read as a scroll.
		enabled = true;
		itemPool = newItems;
		this.startIndex = startIndex;
		ListCount = listCount;
		dirty = true;
	}

	/// <summary>
	/// Removes items from the list (in particular, visible list items).
	/// </summary>
	/// <param name="list">List of objects to remove.</param>
	public void RemoveItems(params GameObject[] list) {
		if (list == null || itemPool == null || itemPool.Count == 0) return;

		Vector3 firstItemPosition = itemPool [0].transform.localPosition;
		// minIndex holds the lowest pool slot that changed; everything from there on is rebound
		// and moved.
		int minIndex = PoolCount; // keep track of lowest index to update if elements are removed

		for (int i = 0, c = list.Length; i < c; i++) {
			GameObject go = list [i];
			int gi = itemPool.FindIndex(go.Equals);
			if (gi < 0) continue;
			ListCount--;
			if (gi < minIndex)
				minIndex = gi;
			itemPool.RemoveAt(gi);
			go.SetActive(false);
			// A removed object is kept for reuse at the end only while the pool is smaller than
			// the remaining list; otherwise it is destroyed.
			if (PoolCount < ListCount)
				itemPool.Add(go);
			else
				Destroy(go);
		}

		if (minIndex > PoolCount - 1)
			return;
		// The first slot keeps the old first item's position so the list does not jump; later
		// slots stack from it.
		if (minIndex == 0) { // preserve position of first element
			var go = itemPool[0];
			onInitializeItem(go, startIndex);
			go.transform.localPosition = firstItemPosition;
			minIndex = 1;
		}
		for (int i = minIndex, c = PoolCount; i < c; i++) {
			var previous = itemPool[i-1];
			var go = itemPool[i];
			
			onInitializeItem(go, startIndex + i);
			
			// A vertical grid's offset is its cell height negated, so, like the UITable y offset,
			// it moves down.
			Vector3 offset = gridCellSize;
			if (mTable != null) {
				var itemBounds = NGUIMath.CalculateRelativeWidgetBounds(previous.transform, true);
				switch (mScroll.movement) {
				case UIScrollView.Movement.Horizontal:
					offset.x = itemBounds.extents.x * 2;
					break;
				case UIScrollView.Movement.Vertical:
					offset.y = -itemBounds.extents.y * 2;
					break;
				default: // Arbitrary not yet supported
					continue;
				}
			}
			var oldPos = previous.transform.localPosition;
			
			go.transform.localPosition = oldPos + offset; // shift item by cellsize
		}
	}

	// Use this for initialization
	void Start () {
		cachedTransform = transform;
		mScroll = GetComponent<UIScrollView>();
		mGrid = GetComponentInChildren<UIGrid>();
		mTable = GetComponentInChildren<UITable>();

		// Only horizontal and vertical movement is handled; for any other setting Update does
		// nothing.
		switch (mScroll.movement) {
		case UIScrollView.Movement.Horizontal:
			if (mGrid != null)
				gridCellSize = new Vector2(mGrid.cellWidth, 0);
			break;
		case UIScrollView.Movement.Vertical:
			if (mGrid != null)
				gridCellSize = new Vector2(0, -mGrid.cellHeight);
			break;
		default:
			Debug.LogError("UIScrollView Movement " + mScroll.movement + " is not supported");
			return;
		}
	}

	void Update() {
		float currentPosition = 0;
		float sign = 1;

		switch (mScroll.movement) {
		case UIScrollView.Movement.Horizontal:
			currentPosition = cachedTransform.position.x;
			break;
		case UIScrollView.Movement.Vertical:
			currentPosition = cachedTransform.position.y;
			// Vertical position is negated so that scrolling down, like scrolling right, gives a
			// negative change.
			sign = -1;
			break;
		default:
			return;
		}

		if (dirty) {
			dirty = false;
			oldPosition = currentPosition;
		} else if (oldPosition != currentPosition) {
			float deltaTravel = (currentPosition - oldPosition) * sign;
			if (deltaTravel < 0) {
				UpdateItems(Direction.RightDown);
			} else if (deltaTravel > 0) {
				UpdateItems(Direction.LeftUp);
			}
			oldPosition = currentPosition;
		}
	}
	
	private void UpdateItems(Direction dir) {
		int maxPoolIndex = PoolCount - 1;
		// moving up and the start index is already 0: do nothing (cannot go up beyond 0)
		// moving down and the ending index is the end of the list: do nothing
		if ((startIndex == 0 && dir == Direction.LeftUp) || (dir == Direction.RightDown && (startIndex + PoolCount >= ListCount))) {
			return;
		}
		
		Vector3 offset = gridCellSize;
		
		if (dir == Direction.RightDown) { // right or down
			// An item is moved only while the edge item is still in view, so at most one item
			// moves per frame.
			if (IsWithinScrollBounds(maxPoolIndex)) {
				GameObject last = itemPool[maxPoolIndex];
				GameObject go = itemPool[0];
				
				itemPool.RemoveAt (0);
				itemPool.Add (go);
				
				startIndex++;
				// startIndex is already incremented, so the recycled item gets the new last data
				// index.
				onInitializeItem (go, startIndex + maxPoolIndex);
				
				if (mTable != null) {
					var itemBounds = NGUIMath.CalculateRelativeWidgetBounds(last.transform, true);
					switch (mScroll.movement) {
					case UIScrollView.Movement.Horizontal:
						offset.x = itemBounds.extents.x * 2;
						break;
					case UIScrollView.Movement.Vertical:
						offset.y = -itemBounds.extents.y * 2;
						break;
					default: // Arbitrary not yet supported
						return;
					}
				}
				
				var oldPos = last.transform.localPosition;
				
				go.transform.localPosition = oldPos + offset; // shift item by cellsize
			}
		} else { // left or up
			if (IsWithinScrollBounds(0)) {
				GameObject first = itemPool[0];
				GameObject go = itemPool[maxPoolIndex];
				itemPool.RemoveAt(maxPoolIndex);
				itemPool.Insert(0, go);
				
				startIndex--;
				onInitializeItem (go, startIndex);
				
				if (mTable != null) {
					// Going up, the offset is measured on the recycled item itself, since it is
					// placed above the current first item.
					var itemBounds = NGUIMath.CalculateRelativeWidgetBounds(go.transform, true);
					switch (mScroll.movement) {
					case UIScrollView.Movement.Horizontal:
						offset.x = itemBounds.extents.x * 2;
						break;
					case UIScrollView.Movement.Vertical:
						offset.y = -itemBounds.extents.y * 2;
						break;
					default: // Arbitrary not yet supported
						return;
					}
				}
				
				var oldPos = first.transform.localPosition;
				
				go.transform.localPosition = oldPos - offset; // shift item by -cellsize
			}
		}
	}
	
	// indicates if a particular item index is inside the scrollview bounds
	// may not be accurate if using a UITable as its parent (non-uniform cell sizes)
	private bool IsWithinScrollBounds(int index) {
		GameObject ob = itemPool[index];
		if(ob == null) return false;

		var t = ob.transform;
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(t, true);
		// The indices pick opposite corners of the panel rectangle. For vertical movement, min.y
		// is the top and max.y the bottom, which is why the comparisons are reversed.
		Vector3 min = mScroll.panel.worldCorners[1];
		Vector3 max = mScroll.panel.worldCorners[3];

		Vector3 itemMin = bounds.min;
		Vector3 itemMax = bounds.max;

		switch (mScroll.movement) {
		case UIScrollView.Movement.Horizontal:
			return (itemMin.x > min.x && itemMin.x < max.x)
				|| (itemMax.x > min.x && itemMax.x < max.x);
		case UIScrollView.Movement.Vertical:
			return (itemMin.y < min.y && itemMin.y > max.y)
				|| (itemMax.y < min.y && itemMax.y > max.y);
		default:
			return false; // consider Unrestricted on all counts
		}
	}
}
