/*
 * Plays one iTween transition on this object and its child widgets: move, scale, z rotation, color
 * or alpha. It runs when OnShow or OnHide is called with the matching trigger. Execute saves the
 * starting state once, sets the start value, starts a named tween and disables child UIAnchors.
 * OnTransitionComplete re-enables them, sends the optional message callback and runs the queued
 * Callback entries. Cancel, which also runs on disable, marks that queue dirty so the entries are
 * dropped instead.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UITransition : MonoBehaviour 
{
	#region Fields
	public TransitionType type;
	public TransitionTrigger trigger;
	/// <summary>
	/// When true, the run starts from the state saved at the first Execute instead of from,
	/// rotFromZ, colorFrom or alphaFrom.
	/// </summary>
	public bool fromCurrent = false;
	/// <summary>
	/// When true, the target field is overwritten with the saved original, so later runs keep that
	/// target even if the flag is cleared.
	/// </summary>
	public bool toCurrent = false;
	public Color colorFrom = Color.white;
	public Color colorTo = Color.white;
	/// <summary>
	/// x and y of the local position for Move or of the local scale for Scale; z always comes from
	/// the transform.
	/// </summary>
	public Vector2 from;
	public Vector2 to;
	public float rotFromZ = 0;
	public float rotToZ = 0;
	public float alphaFrom = 0;
	public float alphaTo = 0;
	public iTween.EaseType easeType = iTween.EaseType.linear;
	public float time = 1;
	
	private string tweenName = string.Empty;	

	private Vector2 originalPos;
	private Vector2 originalScale;

	private float originalRotZ;
	private Color originalColor;
	private float originalAlpha;
	/// <summary>
	/// The originals are captured only once, at the first Execute, so fromCurrent and toCurrent
	/// always refer back to that first state.
	/// </summary>
	private bool originalVarsSet = false;
	
	/// <summary>
	/// True from Execute until OnTransitionComplete; only then do Cancel and OnDestroy stop the
	/// named tween.
	/// </summary>
	private bool executing = false;

	/// <summary>
	/// Filled on first use and never refreshed, so widgets added later are not colored.
	/// </summary>
	private List<UIWidget> widgetList;
	#endregion
	
	#region Callbacks
	public GameObject callbackTarget;
	public string callbackFunction;
	/// <summary>
	/// Callbacks with NGUI replace the syntax sugar SendMessage style legacy NGUI callbacks; and don't even need to have that
	/// specific type sig. This whole thing can be added/removed if syntax sugar not needed.
	/// </summary>
	public List<Callback> callbackList;
	/// <summary>
	/// When set, queued callbacks are skipped at completion, and the next AddCallback clears them
	/// first.
	/// </summary>
	public bool callbackListDirty;
	#endregion
	
	#region Properties
	private string TweenName 
	{
			get {
				// Example: an object named Panel with Move and OnShow gets "Panel_Move_OnShow".
				// The name is built once and does not follow later type or trigger changes.
				if (tweenName == string.Empty)
					tweenName = gameObject.name + "_" + type.ToString() + "_" + trigger.ToString();
				return tweenName;
			}
	}
	#endregion
	#region Public methods
			public class Callback
			{
				public GameObject target;
				public Action<GameObject> function;
				
				public Callback()
				{}
			}
		
			public void AddCallback(GameObject target, Action<GameObject> function)
			{
				var c = new Callback() {target = target, function = function };
				this.AddCallback(c);
			}

			public void AddCallback(Callback c)
			{
				if (callbackList == null)
					callbackList = new List<Callback>();
				// A list left dirty by Cancel is emptied first, so callbacks from a cancelled run
				// never fire on the next one.
				if (callbackListDirty)
				{
					callbackList.Clear();
					callbackListDirty = false;
				}
				
				callbackList.Add(c);
			}

		    public void OnShow()
		    {
		        if (this.trigger == TransitionTrigger.OnShow) Execute();
		    }
		
		    public void OnHide()
		    {
		        if (this.trigger == TransitionTrigger.OnHide) Execute();
		    }

            void OnDisable()
            {
                    Cancel();
            }
		
		    public void Cancel()
		    {
		        if (executing)
		        {
                    iTween.StopByName(tweenName);
                }
					// The list is marked dirty whenever it exists, even when no tween is running.
					if (callbackList != null)
					{
							callbackListDirty = true;
					}
		    }

            void OnDestroy()
            {
                if (executing)
                {
                    iTween.StopByName(tweenName);
                }
            }
		#endregion
		
		#region Private methods
		/// <summary>
		/// Gets the current color out of the widget list.
		/// </summary>
		/// <returns></returns>
		private Color GetCurrentColor()
		{
				if (this.widgetList == null) CacheWidgets();
				
		        // The first widget stands for the whole hierarchy; with no widgets this gives
		        // white, and alpha 1 below.
		        if (this.widgetList != null && this.widgetList.Count > 0) return this.widgetList[0].color;
		            
		        return Color.white;
		}

		/// <summary>
		/// Gets the current alpha out of the widget list.
		/// </summary>
		/// <returns></returns>
		private float GetCurrentAlpha()
		{
				if (this.widgetList == null) CacheWidgets();
				
		        if (this.widgetList != null && this.widgetList.Count > 0) return this.widgetList[0].color.a;
		            
		        return 1f;
		}
		
		private void CacheWidgets()
		{
				// Includes a widget on this object itself and, by default, only active children.
				this.widgetList = transform.GetComponentsInChildren<UIWidget>().ToList();
		}

		/// <summary>
		/// Called with each interpolated color through the onupdate message, and directly by
		/// Execute to set the start color.
		/// </summary>
		private void UpdateColor(Color c)
		{
				if (this.widgetList == null) CacheWidgets();
				
				foreach (var w in this.widgetList)
				{
						w.color = c;
				}
		}

		private void UpdateAlpha(float a)
		{
				if (this.widgetList == null) CacheWidgets();
				
				foreach (var w in this.widgetList)
				{
						// Only alpha changes, so each widget keeps its own RGB.
						var c = w.color;
						c.a = a;
						w.color = c;
				}
		}

        void OnTransitionComplete()
        {
            executing = false;
            // Anchors come back before any callback runs. The message callback below fires even
            // when the list is dirty, and DontRequireReceiver avoids an error when no method
            // matches.
            EnableAnchors(true);
            // execute callback if not null
            if (callbackTarget != null && callbackFunction != string.Empty)
                    callbackTarget.SendMessage(callbackFunction, SendMessageOptions.DontRequireReceiver);

			if (callbackList != null)
			{
					if (!callbackListDirty)
					{
							foreach (var c in callbackList)
							{
									c.function(c.target);
							}
					}
					
					// The list is emptied either way, so each queued Callback fires at most once.
					callbackList.Clear();
					callbackListDirty = false;
			}
        }

        void EnableAnchors(bool enable)
        {
            UIAnchor[] anchors = transform.GetComponentsInChildren<UIAnchor>();
            if (anchors.Length > 0)
            {
                foreach (UIAnchor a in anchors)
                {
                    a.enabled = enable;
                }
            }
        }

		/// <summary>
		/// Save the original position, scale, rotation, color, and alpha for revert purposes
		/// </summary>
		private void SaveOriginalVars()
		{
		        // Only x and y are kept; Move and Scale take z from the current transform.
		        originalPos = new Vector2(transform.localPosition.x, transform.localPosition.y);
		        originalScale = new Vector2(transform.localScale.x, transform.localScale.y);
		        originalRotZ = transform.localEulerAngles.z;
		        originalColor = GetCurrentColor();
		        originalAlpha = GetCurrentAlpha();
		        originalVarsSet = true;
		}
		#endregion

        #region Animation
        public void Execute()
        {
            // prevent firing hierarchy events, take control
            EnableAnchors(false);

            Hashtable args = new Hashtable();

            args.Add("name", TweenName);

            args.Add("time", time);
            args.Add("easetype", easeType);
            args.Add("oncompletetarget", gameObject);
            args.Add("oncomplete", "OnTransitionComplete");

            if (!originalVarsSet)
                SaveOriginalVars();
            switch (type)
            {
                case TransitionType.Move:
                    if (toCurrent)
                        to = originalPos;

                    if (!fromCurrent)
                    {
                        transform.localPosition = new Vector3(from.x, from.y, transform.localPosition.z);
                    }
                    else
                    {
                        transform.localPosition = new Vector3(originalPos.x, originalPos.y, transform.localPosition.z);
                    }
                    args.Add("islocal", true);
                    args.Add("x", to.x);
                    args.Add("y", to.y);
                    // Passing the current z keeps depth unchanged while x and y tween.
                    args.Add("z", transform.localPosition.z);
                    iTween.MoveTo(gameObject, args);
                    break;
                case TransitionType.Scale:
                    if (toCurrent)
                        to = originalScale;

                    if (!fromCurrent)
                    {
                        transform.localScale = new Vector3(from.x, from.y, transform.localScale.z);
                    }
                    else
                    {
                        transform.localScale = new Vector3(originalScale.x, originalScale.y, transform.localScale.z);
                    }
                    args.Add("islocal", true);
                    args.Add("x", to.x);
                    args.Add("y", to.y);
                    args.Add("z", transform.localScale.z);
                    iTween.ScaleTo(gameObject, args);
                    break;
                case TransitionType.Rotation:
                    if (toCurrent)
                        rotToZ = originalRotZ;

                    if (!fromCurrent)
                    {
                        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, rotFromZ);
                    }
                    else
                    {
                        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, originalRotZ);
                    }
                    args.Add("islocal", true);
                    // Only the z target is passed, because the transition rotates about z alone.
                    args.Add("z", rotToZ);
                    iTween.RotateTo(gameObject, args);
                    break;
                case TransitionType.Color:
                    if (toCurrent)
                        colorTo = originalColor;

                    if (!fromCurrent)
                    {
                        UpdateColor(colorFrom);
                    }
                    else
                    {
                        // The widgets are not reset here; iTween's updates begin from the saved
                        // color even if the widgets have changed since.
                        colorFrom = originalColor;
                    }
                    args.Add("from", colorFrom);
                    args.Add("to", colorTo);
                    args.Add("onupdatetarget", gameObject);
                    // iTween sends each interpolated Color to UpdateColor by message; the alpha
                    // case below does the same with a float.
                    args.Add("onupdate", "UpdateColor");
                    iTween.ValueTo(gameObject, args);
                    break;
                case TransitionType.Alpha:
                    if (toCurrent)
                        alphaTo = originalAlpha;

                    if (!fromCurrent)
                    {
                        UpdateAlpha(alphaFrom);
                    }
                    else
                    {
                        alphaFrom = originalAlpha;
                    }
                    args.Add("from", alphaFrom);
                    args.Add("to", alphaTo);
                    args.Add("onupdatetarget", gameObject);
                    args.Add("onupdate", "UpdateAlpha");
                    iTween.ValueTo(gameObject, args);
                    break;
            }

		    // Marks the run active until OnTransitionComplete clears it.
		    executing = true;
        }
    #endregion
	
	/// <summary>
	/// OnShow and OnHide compare against this value; the enum itself triggers nothing.
	/// </summary>
	public enum TransitionTrigger
	{
		OnShow,
		OnHide
	}
	
	public enum TransitionType
	{
		Move,
		Scale,
		Rotation,
		Color,
		Alpha
	}
}
