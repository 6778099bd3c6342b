/*
 * Shows a credits list in a scroll view that can scroll itself. Enabling subscribes to press and
 * drag-end events, logs a credits visit and starts Initialize. Initialize hides the list children
 * for one frame, resizes the filler widgets to the panel, shows the children, resets the scroll
 * position and tries to start auto-scrolling. Auto-scroll runs only when enableAutoScroll is set.
 * A press stops it, and finishing a drag restarts it after the start delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CreditsPanel : NGPanel
{
	[SerializeField] private float autoScrollStartDelay = 0.75f; // wait before scrolling
	[SerializeField] private float autoScrollSpeed = 5.0f; // units/sec
	[SerializeField] private UITable creditsGrid;
	[SerializeField] private UIScrollView draggablePanel;
	[SerializeField] private bool enableAutoScroll = false;
	/// <summary>
	/// Each filler is resized to the full panel width and height by AdjustFillers.
	/// </summary>
	[SerializeField] private List<UIWidget> fillers;

	#region MonoBehaviour overrides
	private void OnEnable()
	{
		draggablePanel.onPress += ScrollViewPressed;
		draggablePanel.onDragFinished += DragFinished;
		// Coroutines here are started by name, so StopCoroutine with the same string can halt
		// them.
		StartCoroutine("Initialize");
		Analytics.LogEvent(AnalyticsEvents.VisitCreditsPage);
	}

	private void OnDisable()
	{
		draggablePanel.onPress -= ScrollViewPressed;
		draggablePanel.onDragFinished -= DragFinished;
	}
	#endregion

	#region View Events
	public void OnBackClicked()
	{
		ClosePanel();
	}

	public void OnResetClicked()
	{
		draggablePanel.ResetPosition();
		BeginAutoScroll();
	}
	#endregion

	#region Private
	private IEnumerator Initialize()
	{
		NGUITools.SetActiveChildren(creditsGrid.gameObject, false);

		// The children stay hidden for one frame before the fillers are sized.
		yield return null;

		AdjustFillers();

		NGUITools.SetActiveChildren(creditsGrid.gameObject, true);

		OnResetClicked();
	}

	private void DragFinished()
	{
		BeginAutoScroll();
	}

	private void ScrollViewPressed()
	{
		StopCoroutine("AutoScroll");
	}

	private void BeginAutoScroll()
	{
		if (!enableAutoScroll)
		{
			return;
		}

		// Any running scroll is stopped first, so at most one AutoScroll runs at a time.
		StopCoroutine("AutoScroll");
		StartCoroutine("AutoScroll", autoScrollStartDelay);
	}

	private IEnumerator AutoScroll(float startDelay)
	{
		yield return new WaitForSeconds(startDelay);
		yield return null;
		// The scroll limit is the content height minus the panel height, clamped at 0. With
		// content 1200 high and a panel 800 high the limit is 400; content shorter than the panel
		// gives 0, so no scrolling happens.
		float endScrollHeight = Mathf.Max(0, NGUIMath.CalculateRelativeWidgetBounds(creditsGrid.transform).size.y - draggablePanel.panel.height);

		Transform panelTrans = draggablePanel.transform;
		// Each frame moves the view up by speed × deltaTime, for example 5 × 0.02 = 0.1. The loop
		// ends when the next step would reach the limit or when auto-scroll is switched off.
		while (enableAutoScroll && 
			(panelTrans.localPosition.y + (autoScrollSpeed * Time.deltaTime) < endScrollHeight))
		{
			draggablePanel.MoveRelative(Vector3.up * autoScrollSpeed * Time.deltaTime);
			yield return null;
		}
	}

	private void AdjustFillers()
	{
		if (fillers == null)
		{
			return;
		}

		var adjustDimension = new System.Action<UIWidget>(widget =>
		{
			// The casts to int drop the fraction, so a width of 800.7 becomes 800.
			widget.SetDimensions((int)draggablePanel.panel.width, (int)draggablePanel.panel.height);
			if (widget.hasBoxCollider)
			{
				widget.ResizeCollider();
			}
		});
		fillers.ForEach(x => { adjustDimension(x); });
	}
	#endregion
}
