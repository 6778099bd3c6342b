/*
 * Turns the left mouse button state into InputController's click and press callbacks, one frame at
 * a time. A press held past ClickTimeThreshold raises PressBegan once and then PressUpdate each
 * frame. Releasing raises either Clicked or PressEnded. Presses that start over the UI raise
 * nothing.
 */
using UnityEngine;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public sealed class MouseInputHandler : InputHandler
{
	public MouseInputHandler( InputController inputController )
		: base( inputController )
	{
		// Pausing clears the press timer and drops any press in progress, so the next frame waits
		// for a fresh button-down.
		inputController.SetPausedAction += SetPaused;
	}

	private void SetPaused()
	{
		this.pressDownTime = null;
	}

	public override void Update()
	{
		this.inputPosition = null;
		if( this.pressDownTime == null )
		{
			if( Input.GetMouseButtonDown( 0 ) ) // Press Began
			{
				this.firedInputDownAction = false;
				this.pressDownTime = Time.time;
				// This is decided once at press start, so dragging off the UI still raises nothing
				// for this press.
				this.pressedInGUI = this.inputController.DidPressInGUI( Input.mousePosition );
			}
		}
		else // Press Hold / Up
		{
			float pressedTime = this.GetInputPressTime();

			this.inputPosition = Input.mousePosition;

			// A missed up event also ends the press, because the press stops as soon as the button
			// is no longer held.
			if( Input.GetMouseButtonUp( 0 ) || !Input.GetMouseButton( 0 ) )
			{
				if( !this.pressedInGUI )
				{
					if( pressedTime <= InputController.ClickTimeThreshold && this.inputController.InputClickedAction != null )
					{
						this.inputController.InputClickedAction( this.inputPosition.Value );
					}
					else if( this.inputController.InputPressEndedAction != null )
					{
						this.inputController.InputPressEndedAction( this.inputPosition.Value );
					}
				}
				this.pressDownTime = null;
			}
			else
			{
				if( !this.pressedInGUI && pressedTime > InputController.ClickTimeThreshold )
				{
					if( !this.firedInputDownAction )
					{
						this.firedInputDownAction = true;
						if( this.inputController.InputPressBeganAction != null )
						{
							this.inputController.InputPressBeganAction( this.inputPosition.Value );
						}
					}
					else
					{
						if( this.inputController.InputPressUpdateAction != null )
						{
							this.inputController.InputPressUpdateAction( this.inputPosition.Value );
						}
					}
				}
			}
		}
	}
}
