/*
 * Arranges a grid's children like its UIGrid base, but it derives maxPerLine from the attached
 * UIWidget's size and offsets the cells so that filled lines are centered in the widget. Init also
 * caches that widget. Reposition, when playing before init, only flags mReposition. Otherwise it
 * places each child directly or through a SpringPosition, constrains the grid to the panel and
 * fires onReposition.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/Interaction/Grid Plus")]
public class UIGridPlus : global::UIGrid
{
	protected UIWidget mWidget;

	protected override void Init ()
	{
		base.Init ();

		mWidget = GetComponent<UIWidget>();
	}

	/// <summary>
	/// Position the grid's contents, centered within the widget.
	/// </summary>

	[ContextMenu("Execute")]
	public override void Reposition ()
	{
		if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this))
		{
			mReposition = true;
			return;
		}
		
		if (!mInitDone) Init();
		
		int x = 0;
		int y = 0;
		
		if (arrangement == Arrangement.Horizontal)
		{
			// Example: width 250 and cellWidth 60 give 4 per line, 240 used, so x starts at
			// round(0.5 * 10) = 5. A widget narrower than one cell gives 0, and then the wrap
			// check below never wraps.
			this.maxPerLine = Mathf.FloorToInt(mWidget.width / cellWidth);
			var totalWidth = this.maxPerLine * cellWidth;
		    x = Mathf.RoundToInt((0.5f * (mWidget.width - totalWidth)));
		}
		else
		{
            this.maxPerLine = Mathf.FloorToInt(mWidget.height / cellHeight);
            var totalHeight = this.maxPerLine * cellHeight;
            // Negated because successive rows run down in negative y.
            y = -Mathf.RoundToInt((0.5f * (mWidget.height - totalHeight)));
		}
		
		mReposition = false;
		
		// Cache the transform
		Transform myTrans = transform;
		
		// Arrange all child objects
		int col = 0;
		int row = 0;

		if (sorted)
		{
			List<Transform> list = new List<Transform>();

			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform t = myTrans.GetChild(i);
				if (t && (!hideInactive || NGUITools.GetActive(t.gameObject)))
					list.Add(t);
			}
			
			Sort(list);
			
			for (int i = 0, imax = list.Count; i < imax; ++i)
			{
				Transform t = list[i];
				if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;
				
				float depth = t.localPosition.z;
				// Horizontal fills along x, then moves down a row; vertical swaps the roles so col
				// steps down y. Each child keeps its own z.
				Vector3 pos = (arrangement == Arrangement.Horizontal) ?
					new Vector3(cellWidth * col + x, -cellHeight * row + y, depth) :
					new Vector3(cellWidth * row + x, -cellHeight * col + y, depth);

				if (animateSmoothly && Application.isPlaying)
				{
					// Animated placement springs toward pos and lets the moving child update its
					// scroll view, instead of jumping there.
					SpringPosition.Begin(t.gameObject, pos, 15f).updateScrollView = true;
				}
				else t.localPosition = pos;

				if (++col >= maxPerLine && maxPerLine > 0)
				{
					col = 0;
					++row;
				}
			}
		}
		else
		{
			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform t = myTrans.GetChild(i);
				if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;

				float depth = t.localPosition.z;
				Vector3 pos = (arrangement == Arrangement.Horizontal) ?
					new Vector3(cellWidth * col + x, -cellHeight * row + y, depth) :
					new Vector3(cellWidth * row + x, -cellHeight * col + y, depth);

				if (animateSmoothly && Application.isPlaying)
				{
					SpringPosition.Begin(t.gameObject, pos, 15f).updateScrollView = true;
				}
				else t.localPosition = pos;
				
				// Next column
				if (++col >= maxPerLine && maxPerLine > 0)
				{
					col = 0;
					++row;
				}
			}
		}
		
		// Apply constraints
		if (keepWithinPanel && mPanel != null) mPanel.ConstrainTargetToBounds(myTrans, true);
		
		// Notify the listener
		if (onReposition != null) onReposition();
	}
}
