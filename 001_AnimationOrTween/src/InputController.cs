/*
 * Turns raw player input into the position-carrying callbacks on this class. The constructor picks
 * one InputHandler for the platform, Update forwards each frame to it unless paused, and the
 * handler raises the click, press and joystick actions that other code subscribes to. Two static
 * settings for the dynamic joystick are kept in PlayerPrefs and pushed to the HUD joystick panel
 * whenever they change. Static helpers raycast from a screen position to find a UI hit, an actor
 * or a ground point.
 */
using UnityEngine;
using System;
using Photon.MmoDemo.Client;
using Detour.DetourCrowd;

public class InputController
{
	private const string UseDynamicJoystickPrefsKey = "dynamicJoystick";
	private const string ShowJoystickVisualsPrefsKey = "joystickVisible";
	private const int UseDynamicJoystickDefaultValue = 1;
	private const int ShowDynamicJoystickDefaultValue = 1;
	/// <summary>
	/// Seconds a press may last and still count as a click. MouseInputHandler treats a release
	/// after 0.12 s as a click and one after 0.3 s as an ended press.
	/// </summary>
	public const float ClickTimeThreshold = 0.15f;

	public enum JoystickStatus
	{
		CONNECTED,
		DISCONNECTED
	}

	public Action<Vector3> InputClickedAction { get; set; }
	public Action<Vector3> InputPressBeganAction { get; set; }
	public Action<Vector3> InputPressUpdateAction { get; set; }
	public Action<Vector3> InputPressEndedAction { get; set; }

	public Action<Vector3> JoystickMovedAction;
	public Action<Vector3> JoystickMoveBeganAction { get; set; }
	public Action<Vector3> JoystickMoveUpdateAction { get; set; }
	public Action JoystickMoveEndedAction { get; set; }

	public Action<Vector3> TouchBegan { get; set; }
	public Action<Vector3> TouchEnded { get; set; }
	public Action<Vector3> TouchHeld { get; set; }

	public Action SetPausedAction { get; set; }
	public Action<bool> SetVisibleAction { get; set; }
	public Action<JoystickStatus> JoystickStatusChanged { get; set; }
	public bool Paused { get; private set; }
	public Action<float> JoystickRadiusSet;
	public Action<float> JoystickRangeSet;

	private static bool isDynamicJoystickEnabled;
	/// <summary>
	/// Every assignment stores 1 or 0 in PlayerPrefs and refreshes the joystick panel, including
	/// the assignment made in the constructor.
	/// </summary>
	public static bool IsDynamicJoystickEnabled
	{
		get
		{
			return isDynamicJoystickEnabled;
		}

		set
		{
			isDynamicJoystickEnabled = value;
			PlayerPrefs.SetInt( UseDynamicJoystickPrefsKey, value ? 1 : 0 );
			UpdateJoystickVisuals();
		}
	}

	/// <summary>
	/// Falls back to enabled when nothing has been saved. Any stored value other than 1 reads as
	/// false.
	/// </summary>
	private static bool GetDynamicJoystickSavedValue
	{
		get
		{
			return PlayerPrefs.GetInt( UseDynamicJoystickPrefsKey, UseDynamicJoystickDefaultValue ) == 1;
		}
	}

	public static bool AreDynamicJoystickVisualsEnabled
	{
		get
		{
			return PlayerPrefs.GetInt( ShowJoystickVisualsPrefsKey, ShowDynamicJoystickDefaultValue ) == 1;
		}
		set
		{
			PlayerPrefs.SetInt( ShowJoystickVisualsPrefsKey, value ? 1 : 0 );
			UpdateJoystickVisuals();
		}
	}

	private readonly GameController gameController;

	private InputHandler InputHandler { get; set; }

	public InputController( GameController gameController )
	{
		this.gameController = gameController;
		// Routes the saved value through the setter, which writes it back and updates the HUD if
		// one exists yet.
		IsDynamicJoystickEnabled = GetDynamicJoystickSavedValue;

		Rect deadZone = new Rect( 0, 0, 1f, 1f );

		// Mobile platforms get the touch joystick, the editor gets keyboard plus mouse, and any
		// other build gets the mouse-only handler.
		if( InputController.UseOnScreenJoystick() )
		{
			InputHandler = new TouchInputHandler( this, deadZone );
			Debug.Log( "Input type chosen: Touch Screen Joystick (TouchInputHandler)" );
		}
		else if( Application.isEditor )
		{
			InputHandler = new DebugJoystickInputHandler( this, deadZone );
			Debug.Log( "Input type chosen: Keyboard WASD + Mouse (DebugJoystickInputHandler)" );
		}
		else
		{
			InputHandler = new MouseInputHandler( this );
			Debug.Log( "Input type chosen: Mouse (MouseInputHandler)" );
		}
	}

	private static void UpdateJoystickVisuals()
	{
		// The static setters can run before the game controller or its UI exist, and in that case
		// the panel is left as it is.
		if( GameController.Instance != null
			&& GameController.Instance.UIManager != null
			&& GameController.Instance.UIManager.HUD != null )
		{
			// Visuals show unless the dynamic joystick is on with visuals turned off. Dynamic off
			// gives true, dynamic on with visuals on gives true, and dynamic on with visuals off
			// gives false.
			GameController.Instance.UIManager.HUD.JoystickPanel.SetVisualsEnabled( !IsDynamicJoystickEnabled || InputController.AreDynamicJoystickVisualsEnabled );
		}
	}

	public static bool UseOnScreenJoystick()
	{
		return Util.IsMobilePlatform();
	}

	public void SetPaused( bool paused )
	{
		Paused = paused;

		// Pausing ends any joystick move first so listeners stop the motion. Unpausing skips this
		// step but still raises SetPausedAction below.
		if( Paused )
		{
			if( JoystickMoveEndedAction != null )
			{
				JoystickMoveEndedAction();
			}
		}

		if( SetPausedAction != null )
		{
			SetPausedAction();
		}
	}

	public void Update()
	{
		// While paused the handler is not updated, so no input callbacks fire.
		if( Paused )
		{
			return;
		}

		InputHandler.Update();
	}

	/// <summary>
	/// Checks if the click passed hit the UI based on its screen position.
	/// </summary>
	/// <param name="pos"></param>
	/// <returns></returns>
	public bool DidPressInGUI( Vector3 pos )
	{
		if( gameController == null || gameController.UIManager == null )
		{
			return false;
		}

		if( GameController.Instance.UIManager != null)
		{
			var uiCam = (GameController.Instance.UIManager).GetComponentInChildren<Camera>();
			if (uiCam != null)
			{
				Ray ray = uiCam.ScreenPointToRay(pos);
				RaycastHit hit;

				// int.MinValue sets only the top bit, so the ray tests only colliders on layer 31,
				// and any hit there counts as a GUI press.
				if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, int.MinValue))
				{
					return true;
				}
			}
		}

		return false;
	}

	public static Actor GetActorAtPosition( Vector3 pos )
	{
		if( Camera.main == null )
		{
			return null;
		}

		Actor hitActor = null;
		Ray ray = Camera.main.ScreenPointToRay( pos );
		// The mask 1 << 8 limits hits to layer 8, and each hit collider's parent must carry the
		// Actor component.
		RaycastHit[] hits = Physics.RaycastAll( ray.origin, ray.direction, Mathf.Infinity, 1 << 8 );

		float closestDist = float.MaxValue;
		bool prioritizingFriendlies = false;

		if( hits.Length > 0 )
		{
			foreach( RaycastHit hit in hits )
			{
				var go = hit.collider.gameObject;
				var goParent = go.transform.parent != null ? go.transform.parent.gameObject : null;

				if( goParent == null )
				{
					continue;
				}

				var hitParentActor = goParent.GetComponent<Actor>();
				if( hitParentActor == null )
				{
					Debug.LogWarning( "[InputController] Skipping since parent has no actor (are you sure it should be on the Actor layer?) - " + goParent.gameObject.name, goParent );
					continue;
				}

				// The first usable hit becomes the candidate and sets which friendliness is being
				// favoured.
				if( hitActor == null )
				{
					hitActor = hitParentActor;
					prioritizingFriendlies = hitParentActor.Item.Friendly;
					closestDist = Vector3.SqrMagnitude( Camera.main.transform.position - hitActor.transform.position );
					continue;
				}

				// A non-friendly actor replaces a friendly candidate regardless of distance, and
				// once a non-friendly one is held, friendly hits are ignored. Example: friendly A
				// at squared distance 4, then hostile B at 9, gives B.
				if( prioritizingFriendlies && !hitParentActor.Item.Friendly )
				{
					prioritizingFriendlies = false;
					hitActor = hitParentActor;
					closestDist = Vector3.SqrMagnitude( Camera.main.transform.position - hitActor.transform.position );
					continue;
				}
				// Compare friendliness, and if equal, compare distance

				if( prioritizingFriendlies == hitParentActor.Item.Friendly )
				{
					// With equal friendliness the nearer one wins. Squared distance from the
					// camera is compared, so no square root is needed.
					float thisHitDist = Vector3.SqrMagnitude( Camera.main.transform.position - go.transform.position );
					if( thisHitDist < closestDist )
					{
						hitActor = hitParentActor;
						closestDist = thisHitDist;
					}
				}
			}
		}

		// hitActor being null here isn't abnormal. This function will be called whenever the user has clicked on an
		// area of the screen that isn't actors.

		return hitActor;
	}

	/// <summary>
	/// Gets the ground point that is at the pos parameter. Hit will be true if we actually hit the terrain.
	/// If no collision happened, the method returns a default Vector3.zero
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="didHit"></param>
	/// <returns></returns>
	public static Vector3 GetGroundClickPos( Vector3 pos, out bool didHit )
	{
		Vector3 hitPos = Vector3.zero;
		didHit = false;
		if( Camera.main == null )
		{
			return hitPos;
		}
		Ray ray = Camera.main.ScreenPointToRay( pos );
		RaycastHit hitInfo;
		// Only layer 9 is tested. On a miss the caller gets Vector3.zero with didHit false, so
		// didHit must be checked before the point is used.
		if( Physics.Raycast( ray.origin, ray.direction, out hitInfo, Mathf.Infinity, 1 << 9 )
			&& hitInfo.collider != null )
		{
			didHit = true;
			hitPos = hitInfo.point;
		}
		return hitPos;
	}
}
