/*
 * Builds and shows a drop-down list of buttons when this widget is clicked, one item per entry in
 * buttonDefs, and runs the chosen entry's onTrigger delegates when the list closes. OnClick
 * creates a "Drop-down List" child holding a background sprite and item prefabs. It sizes the
 * background from the first item's bounds and the padding, optionally tweens it in, and clamps its
 * position to the camera view. Pressing an item stores its definition through OnItemPress.
 * OnSelect(false) then fades or destroys the child, executes the stored triggers with the static
 * current set to this list, and clears the state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIButtonPopupList : UIWidgetContainer
{
	#region Fields
	/// <summary>
	/// Duration in seconds of every open and close tween here, and also the delay before the list
	/// object is destroyed on an animated close.
	/// </summary>
	private const float animSpeed = 0.15f;
	
	/// <summary>
	/// Set to this list only while a selected definition's onTrigger delegates run, so they can
	/// tell which list fired them; it is reset to null right after.
	/// </summary>
	public static UIButtonPopupList current;
	public UIAtlas atlas;
	public UIButtonPopupItem buttonPopupItemPrefab;
	public string backgroundSprite;
	/// <summary>
	/// Every entry gets an item, inactive ones included; active only decides whether the list opens
	/// at all.
	/// </summary>
	public List<ButtonPopupDef> buttonDefs = new List<ButtonPopupDef>();
	public List<GameObject> createdItems = new List<GameObject>();
	/// <summary>
	/// padding.x insets items from the background's left border; padding.y is the gap above the
	/// first item and below each item.
	/// </summary>
	public Vector2 padding = new Vector3(4f, 4f);
	public Color backgroundColor = Color.white;
	public bool isAnimated = true;
	/// <summary>
	/// When true, the list extends toward negative x from its origin instead of positive x.
	/// </summary>
	public bool rightPivot;
	public bool bringForwardDepthEnabled;

	private UIPanel mPanel;
	/// <summary>
	/// Root of the open list: non-null exactly while the list is open, and the object destroyed on
	/// close.
	/// </summary>
	private GameObject mChild;
	private UISprite mBackground;
	private float mBgBorder;
	/// <summary>
	/// Definition of the item pressed during the current opening; it runs only when the list
	/// closes.
	/// </summary>
	private ButtonPopupDef selectedDef;
	#endregion
	
	#region Properties
	public Transform listParent { get; set; }
	
	/// <summary>
	/// Whether the popup list is currently open.
	/// </summary>
	
	public bool isOpen { get { return mChild != null; } }
	#endregion
	
	#region Demo events
	/// <summary>
	/// Pressing only records the item's definition; the action waits for OnSelect(false).
	/// </summary>
	private void OnItemPress(GameObject go, bool isPressed)
	{
		if (isPressed)
		{
			UIEventListener evt = go.GetComponent<UIEventListener>();

			if (evt != null)
			{
				this.selectedDef = evt.parameter as ButtonPopupDef;
			}
		}
	}
	#endregion //event handlers

	#region Protected members

	/// <summary>
	/// Opens the popup list when the button is clicked.
	/// </summary>

	void OnClick ()
	{
		// Any of these, including a list that is already open, closes instead of opening, so a
		// second click dismisses an open list.
		if (!enabled || !NGUITools.GetActive(gameObject) || mChild != null || atlas == null || buttonDefs.Count <= 0)
		{
			OnSelect(false);
			return;
		}
		
		// Closing without pressing an item must run nothing, so any earlier choice is dropped.
		this.selectedDef = null;
		
		this.createdItems.Clear();
		
		bool isEmpty = true;
		
		for (int i = 0; i < buttonDefs.Count; i++)
		{
			if (buttonDefs[i].active) 
			{
				isEmpty = false;
				break;
			}
		}
		 
		if (isEmpty)
		{
			OnSelect(false);	
			return;
		}

		// The panel is looked up once and cached; without one the list is not opened.
		if (mPanel == null)
		{
			mPanel = UIPanel.Find(transform);
			if (mPanel == null) return;
		}

		this.handleEvents = true;

		// Where the popup list will be positioned
		Transform myTrans = transform;
		Transform listTrans = (listParent != null) ? listParent : myTrans;
		// Bounds of this button in listTrans space; min places the list first and center places it
		// at the end.
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(listTrans, myTrans);
	
		// Create the root object for the list
		mChild = new GameObject("Drop-down List");
		mChild.layer = gameObject.layer;

		Transform t = mChild.transform;
		t.parent = listTrans;
		t.localPosition = bounds.min;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;

		// Add a sprite for the background
		mBackground = NGUITools.AddSprite(mChild, atlas, backgroundSprite);
		mBackground.pivot = UIWidget.Pivot.TopLeft;

		if (this.bringForwardDepthEnabled)
		{
			NGUITools.BringForward(mBackground.gameObject);
		}
		else 
		{
			mBackground.depth = NGUITools.CalculateNextDepth(mPanel.gameObject);
		}

		mBackground.color = this.backgroundColor;
		
		Vector4 bgBorder = mBackground.border;
		mBgBorder = bgBorder.y;
		// Raising the background by its top border keeps the first item, at y = -padding.y, inside
		// the border.
		mBackground.cachedTransform.localPosition = new Vector3(0f, bgBorder.y, 0f);


		// List all items
		float minWidth = 0;
		float y = -padding.y;

		bool first = true;
		Bounds itemBounds = new Bounds();
		
		for (int i = 0, imax = buttonDefs.Count; i < imax; i++)
		{
			ButtonPopupDef def = buttonDefs[i];
			
			// Add an item for each definition
			GameObject go = NGUITools.AddChild(mChild, buttonPopupItemPrefab.gameObject);
			
			NGUITools.BringForward(go);

			if (first)
			{
				first = false;
				// Only the first item is measured; all later items are laid out as if they were
				// the same size.
				itemBounds = NGUIMath.CalculateRelativeWidgetBounds(mChild.transform, go.transform);
			}

			go.transform.localPosition = new Vector3(bgBorder.x + padding.x, y, -1f);
			
			// Example: item height 30 and padding.y 4 put the first three items at y -4, -38 and
			// -72.
			y -= itemBounds.extents.y * 2;
			y -= padding.y;
			
			if (rightPivot)
			{
				minWidth = Mathf.Min(minWidth, itemBounds.min.x);
			}
			else 
			{
				minWidth = Mathf.Max(minWidth, itemBounds.max.x);
			} 


			UIButtonPopupItem item = go.GetComponent<UIButtonPopupItem>();
			item.buttonLabel.text = PriroRex.String(def.label.Trim());
			
			UIEventListener listener = UIEventListener.Get(go);
			listener.onPress = this.OnItemPress; 
			listener.parameter = def;
			
			createdItems.Add(go);
		}

		// Example: item extent 100 with border 5 and padding 4 gives a width of 100 + 18 = 118.
		// With a right pivot, min.x -100 gives |-100 - 18| = 118, and the background shifts left
		// by 100.
		if (rightPivot)
		{
			mBackground.cachedTransform.localPosition = new Vector3(minWidth, bgBorder.y, 0);
			
			minWidth -= (bgBorder.x + padding.x) * 2f;
			minWidth = Mathf.Abs(minWidth);
		}
		else 
		{
			minWidth += (bgBorder.x + padding.x) * 2f;
		}
		
		// Example: with two items as above and border 5, y ends at -72, becomes -77, and the
		// height is 77 + 5 = 82.
		y -= bgBorder.y;
		
		mBackground.width = Mathf.RoundToInt(minWidth);
		mBackground.height = Mathf.RoundToInt(-y + bgBorder.y);
		
		if (this.isAnimated)
		{
			this.AnimateColor(mBackground);
			this.AnimateScale(mBackground, mChild);
		}

		// With the numbers above, the origin moves to the button's center x and to 0.5 * (77 - 5)
		// = 36 units above its center y.
		t.localPosition = new Vector3(bounds.center.x, bounds.center.y + ((0.5f * (-y - bgBorder.y))), bounds.min.z);
		
		// Top-right corner of the NGUI camera view in world space; the list position is clamped to
		// plus or minus that corner less the list's full size.
		var maxFrustrum = GameController.Instance.UIManager.nguiCamera.camera.ViewportToWorldPoint(new Vector3(1f,1f,0f));
		var popBounds = NGUIMath.CalculateAbsoluteWidgetBounds(mBackground.transform);
		var maxX = maxFrustrum.x - popBounds.extents.x * 2f;
		var maxY = maxFrustrum.y - popBounds.extents.y * 2f;
		var pos = t.position;
		pos.x = Mathf.Clamp(pos.x, -maxX, maxX);
		pos.y = Mathf.Clamp(pos.y, -maxY, maxY);
		t.position = pos;
	}

	/// <summary>
	/// Automatically disable the navigation script when showing this popup list.
	/// </summary>

	private bool handleEvents
	{
		get
		{
			UIButtonKeys nav = GetComponent<UIButtonKeys>();
			return (nav == null || !nav.enabled);
		}
		set 
		{
			UIButtonKeys nav = GetComponent<UIButtonKeys>();
			if (nav != null) nav.enabled = !value;
		}
	}

	/// <summary>
	/// Acts only for a false call while the list is open; anything else does nothing.
	/// </summary>
	void OnSelect (bool isSelected)
	{
		if (!isSelected && mChild != null)
		{
			this.createdItems.Clear();

			// Disable collider events
			this.handleEvents = false;
			
			if (this.isAnimated)
			{
				UIWidget[] widgets = mChild.GetComponentsInChildren<UIWidget>();
				
				for (int i = 0, imax = widgets.Length; i < imax; ++i)
				{
					UIWidget w = widgets[i];
					Color c = w.color;
					c.a = 0f;
					TweenColor tc = TweenColor.Begin(w.gameObject, animSpeed, c);
					tc.method = UITweener.Method.EaseOut;
				}
				
				Collider[] cols = mChild.GetComponentsInChildren<Collider>();

				for (int i = 0, imax = cols.Length; i < imax; ++i) cols[i].enabled = false;

				// Fading every widget and disabling every collider keeps the list visible but
				// unpressable until this delayed destroy.
				Destroy(mChild, animSpeed);
			}
			else Destroy(mChild);

			if (this.selectedDef != null)
			{
				current = this;
					
				EventDelegate.Execute(this.selectedDef.onTrigger);

				current = null;
			}

			this.selectedDef = null;

			mBackground = null;
			// isOpen turns false here, even while a delayed destroy is still pending.
			mChild = null;
		}
	}

	/// <summary>
	/// Animate the drop-down list's opacity.
	/// </summary>

	void AnimateColor (UIWidget widget)
	{
		Color c = widget.color;
		widget.color = new Color(c.r, c.g, c.b, 0f);
		TweenColor tc = TweenColor.Begin(widget.gameObject, animSpeed, c);
		tc.method = UITweener.Method.EaseOut;
	}

	/// <summary>
	/// Animate the drop-down list's position.
	/// </summary>

	void AnimatePosition (UIWidget widget, Vector3 lerpPosition)
	{
		Vector3 lp = widget.cachedTransform.localPosition;
		Vector3 start = new Vector3(lerpPosition.x, lp.y, lp.z);
		widget.cachedTransform.localPosition = start;
		GameObject go = widget.gameObject;
		TweenPosition tp = TweenPosition.Begin(go, animSpeed, lp);
		tp.method = UITweener.Method.EaseOut;
	}

	/// <summary>
	/// Animate the drop-down list's scale.
	/// </summary>

	void AnimateScale (UIWidget widget, GameObject go)
	{
		float bottom = mBgBorder * 2f;

		// Example: border 5 and width 118 start the x scale at 10 / 118, about 0.085, then tween
		// it to 1; the y scale stays 1.
		go.transform.localScale = new Vector3(bottom / widget.width, 1f, 1f);
		TweenScale ts = TweenScale.Begin(go, animSpeed, Vector3.one);
		ts.method = UITweener.Method.EaseOut;
	}
	
	#endregion
	
	#region Serialized ButtonPopupDef
	[Serializable]
	public class ButtonPopupDef
	{
		public string label;
		public List<EventDelegate> onTrigger = new List<EventDelegate>();
		public bool active = true;
	}
	#endregion //serialized ButtonPopupDef
}
