using UnityEngine;

/// <summary>
/// Base for per-platform input readers; pressDownTime is null while no press is in progress, and
/// GetInputPressTime relies on it being set.
/// </summary>
public abstract class InputHandler
{
	protected Vector3? inputPosition; // Normally only gathers position is the main mouse is pressed, but set here to allow nulling
	protected float? pressDownTime = null;
	protected bool pressedInGUI = false;
	protected bool firedInputDownAction = false;
	protected readonly InputController inputController;

	public InputHandler( InputController inputController )
	{
		this.inputController = inputController;
	}

	public abstract void Update();

	protected float GetInputPressTime()
	{
		if( pressDownTime.HasValue )
		{
			return Time.time - pressDownTime.Value;
		}
		else
		{
			Debug.LogWarning( "Calling GetInputPressTime() but this.PressDownTime has no value?" );
			return 0;
		}
	}
}
