/*
 * Outlines the actor under the mouse. While CanHighlight is true, Update asks InputController for
 * the actor at the mouse position each frame and, when it changes, hides the old HoverOutliner and
 * shows the one on the new actor. Awake disables the component, so Update does not run until other
 * code enables it.
 */
using UnityEngine;

public class CursorController : MonoBehaviour
{
	private bool canHighlight;

	public bool CanHighlight
	{
		get
		{
			return this.canHighlight;
		}
		set
		{
			this.canHighlight = value;
			// Setting either value clears any current outline.
			this.ResetHoverItem();
		}
	}

	private Actor HoverActor
	{
		get;
		set;
	}

	private HoverOutliner HoverOutliner
	{
		get;
		set;
	}

	private bool IsHighlightingItem
	{
		get;
		set;
	}

	private void Awake()
	{
		base.enabled = false;
	}

	private void Update()
	{
		if (!this.CanHighlight)
		{
			return;
		}
		// A destroyed hovered actor compares equal to null, so its leftover hover state is cleared
		// here.
		if (this.HoverActor == null && this.IsHighlightingItem)
		{
			this.ResetHoverItem();
		}
		Actor actorAtPosition = InputController.GetActorAtPosition(Input.mousePosition);
		if (actorAtPosition != this.HoverActor)
		{
			this.SetNewHoverActor(actorAtPosition);
		}
	}

	private void SetNewHoverActor(Actor newHoverActor)
	{
		this.ResetHoverItem();
		this.HoverActor = newHoverActor;
		if (this.HoverActor == null)
		{
			return;
		}
		// Marked as highlighting even when the actor turns out to have no outliner.
		this.IsHighlightingItem = true;
		this.HoverOutliner = this.HoverActor.GetComponentInChildren<HoverOutliner>();
		if (this.HoverOutliner == null)
		{
			Debug.LogWarning("Trying to hover over an item without a hover component, is this a temp object?  Fix this!", this.HoverActor);
			return;
		}
		this.HoverOutliner.Visible = true;
	}

	private void ResetHoverItem()
	{
		if (this.HoverOutliner != null)
		{
			this.HoverOutliner.Visible = false;
		}
		this.HoverActor = null;
		this.HoverOutliner = null;
		this.IsHighlightingItem = false;
	}
}
